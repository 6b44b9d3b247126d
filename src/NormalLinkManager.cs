/*
 * A LinkManager that queues the given start URLs at level 0 as soon as it is constructed.
 */
using System.Collections;

namespace SpiderLib
{
    //class NormalLinkManager
    public class NormalLinkManager:LinkManager
    {
        //constructor NormalLinkManager()
        public NormalLinkManager(ArrayList startList)
        {
            ImportUrls(startList);
        }
    }
}
