namespace SpiderLib
{
    //class EleParser
    public class EleParser : PageParser
    {
        //constructor EleParser()
        public EleParser()
        {
        }
    }
}
