namespace SpiderLib
{
    //class DbPPSP
    public class DbPPSP : PageProSettingParser
    {
        //constructor DbPPSP()
        public DbPPSP()
        {
        }
    }
}
