namespace SpiderLib
{
    //class IniPPSP
    public class IniPPSP : PageProSettingParser
    {
        //constructor IniPPSP()
        public IniPPSP()
        {
        }
    }
}
