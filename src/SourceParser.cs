namespace SpiderLib
{
    //class SourceParser
    public class SourceParser : PageParser
    {
        //constructor SourceParser()
        public SourceParser()
        {
        }
    }
}
