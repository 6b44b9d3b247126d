namespace SpiderLib
{
    //class DbTaskParser
    public class DbTaskParser : TaskParser
    {
        //public DbTaskParser()
        public DbTaskParser()
        {
        }
    }
}
