/*
 * Creates one PageParser subclass for each PageParserType value and throws for any other value,
 * such as an out-of-range cast. UpdateParser has no PageParserType value, so this factory never
 * creates one.
 */
using System;

namespace SpiderLib
{
    //class PageParserFactory
    public class PageParserFactory
    {
        //constructor PageParserFactory()
        public PageParserFactory()
        {
        }

        //function CreatePageParser
        public PageParser CreatePageParser(PageParserType ppType)
        {
            switch (ppType)
            {
                case PageParserType.adv:
                    return new AdvParser();
                case PageParserType.article:
                    return new ArticlePageParser();
                case PageParserType.ele:
                    return new EleParser();
                case PageParserType.source:
                    return new SourceParser();
                case PageParserType.text:
                    return new TextParser();
                case PageParserType.url:
                    return new UrlParser();
                default:
                    throw new Exception("SpiderLib.PageProcessor::CreatePageParser():无合法PageParser类型");
            }
        }
    }
}
