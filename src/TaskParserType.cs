/*
 * Task source format; TaskParserFactory and PPSPFactory both switch on it.
 */
namespace SpiderLib
{
    //enum TaskParserType
    public enum TaskParserType
    {
        ini,
        xml,
        db
    };
}
