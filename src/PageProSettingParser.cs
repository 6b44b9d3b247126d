namespace SpiderLib
{
    //class PageProSettingParser
    public class PageProSettingParser
    {
        //constructor PageProSettingParser()
        public PageProSettingParser()
        {
        }
    }
}
