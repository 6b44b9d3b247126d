/*
 * A LinkManager that queues the given start URLs at level 0 as soon as it is constructed.
 */
using System.Collections;

namespace SpiderLib
{
    //class BufferLinkManager
    public class BufferLinkManager:LinkManager
    {
        //constructor BufferLinkManager()
        public BufferLinkManager(ArrayList startList)
        {
            ImportUrls(startList);
        }
    }
}
