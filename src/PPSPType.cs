/*
 * Page-setting source format chosen in PPSPFactory: ini, xml or db.
 */
namespace SpiderLib
{
    //enum PPSPType
    public enum PPSPType
    {
        ini,
        xml,
        db
    };
}
