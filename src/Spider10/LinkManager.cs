using System.Collections;

namespace SpiderLib
{
    //class LinkManager
    public class LinkManager
    {
        private Queue _links = new Queue();//待抓取的链接
        private Hashtable _knownUrls = new Hashtable();//已经交出过的url
        private Reporter _reporter;//报告器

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

        //function Clear
        public void Clear()
        {
            lock (this)
            {
                _links.Clear();
                _knownUrls.Clear();
            }
        }
    }
}
