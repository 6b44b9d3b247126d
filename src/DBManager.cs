/*
 * Process-wide singleton that stores a page's source code in a database. Each SaveFileInfo call
 * opens its own SqlDbManager connection with dbStr and passes one TwinEle pairing "sourceCode"
 * with the text to SaveData for "FileInfo". It then closes the connection in finally, even when
 * saving throws.
 */
using System.Collections;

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
            SqlDbManager dbManager = new SqlDbManager();
            dbManager.OpenConnection(dbStr);
            try
            {
                ArrayList datas = new ArrayList();
                datas.Add(new TwinEle("sourceCode", sourceCode));
                dbManager.SaveData(datas, "FileInfo");
            }
            finally
            {
                dbManager.CloseConnection();
            }
        }
    }
}
