namespace SpiderLib
{
    //class UrlProSetting
    public class UrlProSetting
    {
        //constructor UrlProSetting()
        public UrlProSetting()
        {
        }
    }
}
