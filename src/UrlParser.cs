namespace SpiderLib
{
    //class UrlParser
    public class UrlParser : PageParser
    {
        //constructor UrlParser()
        public UrlParser()
        {
        }
    }
}
