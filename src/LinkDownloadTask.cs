/*
 * Downloads single web pages on a background thread and caches each one to disk, together with the
 * link model, a link filter, a comparer and the crawl enums. An HttpDownloader's thread polls its
 * state every 50 ms. AddTask hands it a LinkEle and sets the state to running. The thread then
 * fetches the page and writes it with a short header under bufferDir. Afterwards it sets waiting
 * or error and raises downloadComplete, so a caller can assign the next link. InStationLinkFilter
 * keeps links containing a site URL, and LinkEleComparer orders links by originlink, ignoring one
 * trailing slash.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Net;
namespace SpiderLib
{
    /// <summary>
    /// The worker thread downloads only in running; waiting, notStarted and error all keep it
    /// sleeping until AddTask is called again.
    /// </summary>
    public enum TaskState
    {
        running,
        waiting,
        error,
        notStarted
    }
    /// <summary>
    /// HttpDownloader的摘要说明。
    /// </summary> 
    public class HttpDownloader
    {
        /// <summary>
        /// A relative path, so cached pages land under the process's current working directory;
        /// being static, it is shared by every downloader.
        /// </summary>
        public static string bufferDir = "temFiles";//html缓存目录

        /// <summary>
        /// Replaced by Restart, because a Thread that has finished or been aborted cannot be
        /// started again.
        /// </summary>
        private Thread _thread;
        private TaskState _state;
        /// <summary>
        /// Written by AddTask on the caller's thread and read by the worker thread; after a
        /// download it still points at the same link, so a downloadComplete handler can read
        /// curLink and source for that job.
        /// </summary>
        private LinkEle _curLink;
        private string _sourceCode;
        private string _name;
        private object _tag;

        /// <summary>
        /// Both events are raised on the worker thread with null EventArgs; downloadComplete fires
        /// after success and failure alike, so handlers check state for error.
        /// </summary>
        public event EventHandler downloadComplete;
        public event EventHandler downloadStart;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string source
        {
            get
            {
                return _sourceCode;
            }
        }
        public LinkEle curLink
        {
            get
            {
                return _curLink;
            }
        }
        public object tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        public TaskState state
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// The thread is created but not started; Start must be called once, and the loop then
        /// idles until the first AddTask because the state begins as notStarted.
        /// </summary>
        public HttpDownloader()
        {
            if (null == _thread)
                _thread = new Thread(new ThreadStart(Listen));
            _state = TaskState.notStarted;
        }
        public void Start()
        {
            _thread.Start();
        }
        /// <summary>
        /// Swaps in a fresh thread in waiting state, so after Stop the downloader can run again but
        /// stays idle until AddTask; the earlier thread object is only replaced, not touched.
        /// </summary>
        public void Restart()
        {
            _thread = new Thread(new ThreadStart(Listen));
            _thread.Priority = ThreadPriority.Normal;
            _state = TaskState.waiting;
            _thread.Start();
        }
        /// <summary>
        /// Suspends the worker wherever it is, including in the middle of a download; Resume
        /// continues the same thread object.
        /// </summary>
        public void Pause()
        {
            _thread.Suspend();
        }
        public void Resume()
        {
            _thread.Resume();
        }
        /// <summary>
        /// If the thread is inside the try block, the catch sets error and the finally still raises
        /// downloadComplete before the abort ends the thread; Restart is then needed to download
        /// again.
        /// </summary>
        public void Stop()
        {
            _thread.Abort();
        }
        /// <summary>
        /// Loops forever: sleeps until AddTask sets running, downloads and caches one page, then
        /// drops back to waiting so the next AddTask starts another round.
        /// </summary>
        private void Listen()
        {
            while (true)
            {
                // With 50 ms polling, a new task can start up to 50 ms after AddTask.
                while (_state == TaskState.waiting || _state == TaskState.notStarted || _state == TaskState.error)
                    Thread.Sleep(50);
                try
                {
                    // The page bytes are decoded with the system default code page whatever
                    // charset the server declares, and the same encoding writes the cache file.
                    if (null != downloadStart)
                        downloadStart(this, null);
                    //get and cache page
                    using (WebClient myWebClient = new WebClient())
                        _sourceCode = Encoding.Default.GetString(myWebClient.DownloadData(_curLink.originlink));
                    // 1 cache html
                    string sFile = _curLink.originlink.GetHashCode().ToString() + ".html";
                    // The file name is the hash code of the absolute URL: a hash of 12345 gives
                    // temFiles\12345.html and -12345 gives temFiles\-12345.html; an existing file
                    // is overwritten, and URLs with equal hash codes map to one file.
                    sFile = Path.Combine(bufferDir, sFile);
                    // CreateDirectory does nothing when the folder exists, so calling it on every
                    // download only makes sure it is there.
                    Directory.CreateDirectory(bufferDir);
                    using (StreamWriter sw = new StreamWriter(sFile, false, Encoding.Default))
                    {
                        // Four header lines such as url=..., title=..., level=2 and parentLink=...
                        // precede the raw HTML, so anything reading the cache has to skip them.
                        sw.WriteLine("url=" + curLink.originlink );
                        sw.WriteLine("title=" + _curLink.text);
                        sw.WriteLine("level=" + _curLink.level);
                        sw.WriteLine("parentLink=" + _curLink.parentLink);
                        sw.Write(_sourceCode);
                    }
                }
                catch (Exception)
                {
                    // Any failure here, such as a malformed URL, a network error or a file write
                    // error, leaves the worker in error, which the loop treats as idle until
                    // AddTask sets running.
                    _state = TaskState.error;
                }
                finally
                {
                    // Only a successful pass resets to waiting; error is kept so the
                    // downloadComplete handler can tell the two outcomes apart.
                    if (_state != TaskState.error)
                        _state = TaskState.waiting;
                    if (null != downloadComplete)
                        downloadComplete(this, null);
                }
            }
        }
        /// <summary>
        /// State is set after the link because the worker may begin as soon as it sees running, so
        /// _curLink must already hold the new link.
        /// </summary>
        public void AddTask(LinkEle lEle)
        {
            _curLink = lEle;
            _state = TaskState.running;
        }
    }
    /// <summary>
    /// 超链接节点类，包含连结名、连结URL和连结类型
    /// </summary>
    public class LinkEle
    {
        string _link; //原始连接，可能为相对连结，可能为绝对
        /// <summary>
        /// Used as the download URL, cache-file key and comparison key; InStationLinkFilter and
        /// LinkEleComparer rewrite it in place.
        /// </summary>
        string _originlink;//绝对连接,第一抽象，无域
        string _parentLink;//绝对连接，第二抽象，含域
        /// <summary>
        /// Depth of the link, written into the cache header; starts at 0.
        /// </summary>
        int _level = 0;
        string _text;
        public LinkEle()
        {

        }
        public string link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
            }
        }
        public string originlink
        {
            get
            {
                return _originlink;
            }
            set
            {
                _originlink = value;
            }
        }
        public string parentLink
        {
            get
            {
                return _parentLink;
            }
            set
            {
                _parentLink = value;
            }
        }
        public int level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }
        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
    }
    public enum LinkType
    {
        /// <summary>
        /// 页面连结
        /// </summary>
        pageLink,
        /// <summary>
        /// 文件连结
        /// </summary>
        fileLink

    }

    public enum LinkState
    {
        unsaved,
        saved

    }
    /// <summary>
    /// InStationLinkFilter的摘要说明。
    /// </summary>
    public class InStationLinkFilter : ILinkFilter
    {
        string _stationUrl;
        public InStationLinkFilter(string url)
        {
            _stationUrl = url;
        }
        public ArrayList FilterLink(ICollection links)
        {
            ArrayList outLinks = new ArrayList();
            int index;
            foreach (LinkEle lEle in links)
            {
                index = lEle.originlink.IndexOf(_stationUrl);
                if (index != -1)
                {
                    //以station为头
                    if (index == 0)
                        outLinks.Add(lEle);
                    else //将站点以外部分删除
                    {
                        lEle.originlink = lEle.originlink.Remove(0, index);
                        outLinks.Add(lEle);
                    }
                }
            }
            return outLinks;
        }

        public string stationUrl
        {
            get
            {
                return _stationUrl;
            }
        }
    }
    /// <summary>
    /// LinkEleComparer的摘要说明。
    /// </summary>
    public class LinkEleComparer : IComparer
    {
        public LinkEleComparer()
        {
        }
        #region IComparer 成员

        public int Compare(object x, object y)
        {
            LinkEle lEle1 = (LinkEle)x;
            LinkEle lEle2 = (LinkEle)y;
            if (lEle1.originlink.EndsWith("/"))
                lEle1.originlink = lEle1.originlink.Remove(lEle1.originlink.Length - 1, 1);
            if (lEle2.originlink.EndsWith("/"))
                lEle2.originlink = lEle2.originlink.Remove(lEle2.originlink.Length - 1, 1);
            int c = 0;
            try
            {
                c = lEle1.originlink.CompareTo(lEle2.originlink);
            }
            catch (Exception)
            {
            }
            return c;
        }

        #endregion
    }
    /// <summary>
    /// 链接过滤接口
    /// </summary>
    public interface ILinkFilter
    {
        /// <summary>
        /// Returns a new list of the links to keep; the shown implementation also rewrites the
        /// elements it keeps.
        /// </summary>
        ArrayList FilterLink(ICollection links);
    }

    /// <summary>
    /// 定义下载类型
    /// </summary>
    public enum DownloadType
    {
        WorldNavigate,
        Station,
        LinkSer
    }

    /// <summary>
    /// 定义下载顺序
    /// </summary>
    public enum DownloadOrder
    {
        /// <summary>
        /// 广度优先
        /// </summary>
        WidthFirst,

        /// <summary>
        /// 深度优先
        /// </summary>
        DepthFirst
    }

    /// <summary>
    /// 页面的状态
    /// ///error遇到错误 waiting等待解析 parsing正在处理的 parsed解析完毕
    /// </summary>
    public enum PageStatus
    {
        /// <summary>
        /// 遇到错误
        /// </summary>
        error,
        /// <summary>
        /// 等待解析
        /// </summary>
        waiting,
        /// <summary>
        /// 正在处理
        /// </summary>
        parsing,
        /// <summary>
        /// 解析完成
        /// </summary>
        parsed
    }

    /// <summary>
    /// 爬虫可能被设置的状态
    /// </summary>
    public enum SpiderStatus
    {
        /// <summary>
        /// 暂停
        /// </summary>
        pause,

        /// <summary>
        /// 停止
        /// </summary>
        stop,

        /// <summary>
        /// 运行
        /// </summary>
        run,

        /// <summary>
        /// 任务结束，未激活
        /// </summary>
        inactive
    }
}
