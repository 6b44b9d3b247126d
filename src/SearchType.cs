/*
 * Link-following scope: instation keeps same-host links, customize keeps links under the current
 * page's directory, and global applies neither filter.
 */
namespace SpiderLib
{
    //enum SearchType
    public enum SearchType
    {
        instation,
        global,
        customize
    };
}
