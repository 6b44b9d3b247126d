namespace SpiderLib
{
    //class AdvParser
    public class AdvParser : PageParser
    {
        //constructor AdvParser()
        public AdvParser()
        {
        }
    }
}
