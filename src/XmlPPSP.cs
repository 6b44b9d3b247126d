namespace SpiderLib
{
    //class XmlPPSP
    public class XmlPPSP : PageProSettingParser
    {
        //constructor XmlPPSP()
        public XmlPPSP()
        {
        }
    }
}
