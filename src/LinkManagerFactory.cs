/*
 * Builds a link manager seeded with the start URLs at level 0. Normal and buffer both seed the
 * same way here; an unknown type returns null.
 */
using System.Collections;

namespace SpiderLib
{
    //class LinkManagerFactory
    public class LinkManagerFactory
    {
        //constructor LinkManagerFactory()
        public LinkManagerFactory()
        { 
        }

        //CreateLinkManager
        public LinkManager CreateLinkManager(LinkManagerType lmType, ArrayList startList)
        {
            switch (lmType)
            {
                case LinkManagerType.normal:
                    return new NormalLinkManager(startList);
                case LinkManagerType.buffer:
                    return new BufferLinkManager(startList);
                default:
                    return null;
            }
        }
    }
}
