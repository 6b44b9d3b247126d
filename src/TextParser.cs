namespace SpiderLib
{
    //class TextParser
    public class TextParser : PageParser
    {

        //constructor TextParser()
        public TextParser()
        {
        }
    }
}
