/*
 * Selects which LinkManager subclass LinkManagerFactory builds.
 */
namespace SpiderLib
{
    //enum LinkManagerType
    public enum LinkManagerType
    {
        normal,
        buffer
    };
}
