namespace SpiderLib
{
    //class UpdateParser
    public class UpdateParser : PageParser
    {
        //constructor UpdateParser()
        public UpdateParser()
        {
        }
    }
}
