namespace SpiderLib
{
    //class ArticlePageParser
    public class ArticlePageParser : PageParser
    {
        //constructor ArticlePageParser()
        public ArticlePageParser()
        {
        }
    }
}
