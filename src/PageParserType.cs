/*
 * Parser kinds that PageParserFactory maps one-to-one to PageParser subclasses.
 */
namespace SpiderLib
{
    //enum PageParserType
    public enum PageParserType
    {
        url,
        source,
        ele,
        text,
        adv,
        article
    };
}
