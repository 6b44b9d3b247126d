/*
 * Thread-shared queue of URLs waiting to be crawled, each tagged with its depth level, handing
 * every URL out at most once until Clear. All members lock on the instance. WaitLink and the
 * paused setter also use Monitor signalling on it, so worker threads can block until links arrive,
 * the crawl ends or a pause is lifted.
 */
using System.Collections;
using System.Threading;

namespace SpiderLib
{
    //class LinkManager
    public class LinkManager
    {
        private Queue _links = new Queue();//待抓取的链接
        /// <summary>
        /// Used only as a set of every URL ever queued; importing a URL again skips it even after
        /// it has been handed out.
        /// </summary>
        private Hashtable _knownUrls = new Hashtable();//已经交出过的url
        private Reporter _reporter;//报告器
        /// <summary>
        /// Counts links handed out by WaitLink and not yet returned; GetLink does not change it.
        /// </summary>
        private int _busyWorkers;//正在处理链接的耕耘机个数
        private bool _paused;//暂停时不交出链接

        //constructor LinkManager()
        public LinkManager()
        {
        }

        //constructor LinkManager(Reporter reporter)
        public LinkManager(Reporter reporter)
        {
            _reporter = reporter;
        }

        //function ImportUrls
        public void ImportUrls(ArrayList urls)
        {
            ImportLinks(urls, 0);
        }

        //function ImportLinks
        public void ImportLinks(ArrayList urls, int level)
        {
            lock (this)
            {
                foreach (string url in urls)
                {
                    if (_knownUrls.Contains(url))
                        continue;
                    _knownUrls.Add(url, null);
                    LinkEle link = new LinkEle();
                    link.link = url;
                    link.level = level;
                    _links.Enqueue(link);
                }
            }
        }

        //function GetLink
        public LinkEle GetLink()
        {
            lock (this)
            {
                if (_links.Count == 0)
                    return null;
                return (LinkEle)_links.Dequeue();
            }
        }

        //function WaitLink
        //交还处理完的链接finished，取下一个链接；别的耕耘机还在处理链接时等待它们带来的新链接
        public LinkEle WaitLink(LinkEle finished)
        {
            lock (this)
            {
                if (finished != null)
                {
                    _busyWorkers--;
                    Monitor.PulseAll(this);
                }
                // Waits while other workers may still add links, or while paused. Example with two
                // workers and one link: A takes it (busy 1) and B waits. A imports new links and
                // returns its link, busy drops to 0, PulseAll wakes B, and both take links.
                while ((_links.Count == 0 && _busyWorkers > 0) || _paused)
                    Monitor.Wait(this);
                // An empty queue with no busy workers means the crawl is finished, and every
                // caller gets null.
                if (_links.Count == 0)
                    return null;
                _busyWorkers++;
                return (LinkEle)_links.Dequeue();
            }
        }

        //property paused
        //暂停时WaitLink不交出链接，直到恢复
        public bool paused
        {
            set
            {
                lock (this)
                {
                    _paused = value;
                    Monitor.PulseAll(this);
                }
            }
        }

        //function Clear
        public void Clear()
        {
            lock (this)
            {
                _links.Clear();
                _knownUrls.Clear();
                // Resetting the busy count lets waiters see a finished crawl once the queue is
                // empty.
                _busyWorkers = 0;
            }
        }
    }
}
