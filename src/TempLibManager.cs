namespace SpiderLib
{
    //class TempLibManager
    public class TempLibManager
    {

        //constructor TempLibManager()
        public TempLibManager()
        {
        }
    }
}
