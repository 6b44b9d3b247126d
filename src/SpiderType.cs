/*
 * Which singleton SpiderFactory returns: the online or the offline spider.
 */
namespace SpiderLib
{
    //enum SpiderType
    public enum SpiderType
    {
        online,
        offline
    };
}
