/*
 * Returns the shared singleton for the requested spider type, so repeated calls give the same
 * object; an unknown type yields null.
 */
namespace SpiderLib
{
    //class SpiderFactory
    public class SpiderFactory
    {
        //constructor SpiderFactory()
        public SpiderFactory()
        { 
        }

        //function CreateSpider
        public Spider CreateSpider(SpiderType spiderType)
        {
            switch (spiderType)
            {
                case SpiderType.offline:
                    return OfflineSpider.Instance();
                case SpiderType.online:
                    return OnlineSpider.Instance();
                default:
                    return null;
            }
        }
    }
}
