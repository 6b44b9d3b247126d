namespace SpiderLib
{
    //class DBManager
    public class DBManager
    {
        private static DBManager instance;
        //constructor DBManager()
        private DBManager()
        { 
        }

        //function Instance
        public static DBManager Instance()
        {
           if(instance == null)
               instance = new DBManager();
           return instance;
        }
        //function SaveFileInfo
        public void SaveFileInfo(string dbStr, string sourceCode)
        { 
        }
    }
}
