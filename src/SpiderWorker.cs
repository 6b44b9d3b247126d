/*
 * Downloads pages for a crawl, either one URL at a time through LoadTask or in a loop in Download
 * that pulls links from a shared LinkManager. Each page goes through HtmlPage loading, parsing and
 * file download, and its source is then handed to the bound PageProcessor, if there is one. The
 * worker signals it is ready through on_NoTaskLoad when Run is called, and through on_TaskComplete
 * after every task, whether it succeeded or not. Download needs the four-argument constructor,
 * since it uses the link manager, reporter, task information and page record.
 */
using System;
using System.Collections;

namespace SpiderLib
{
    //delegate SpiderWorkerEventHandler
    public delegate void SpiderWorkerEventHandler(object sender);
    
    //class SpiderWorker
    public class SpiderWorker
    {
        //事件

        //事件on_NoTaskLoad
        public event SpiderWorkerEventHandler on_NoTaskLoad;

        //事件on_TaskComplete
        public event SpiderWorkerEventHandler on_TaskComplete;

        private string _data;//数据载体
        private SpiderWorkerStatus _status;//蜘蛛耕耘机状态变量
        private string _currentUrl;//当前工作的url
        private string _saveFileName;//需要保存的文件名
        private string _saveName;//需要保存的名字
        private PageProcessor _pageProcessor;//页面处理器
        private HtmlPage _page;//当前下载的页面
        private TaskInformation _taskInfo;//任务信息
        private LinkManager _linkManager;//链接管理器
        private Reporter _reporter;//报告器
        private InfoRecd _infoRecd;//页面信息记录

        //constructor SpiderWorker()
        public SpiderWorker()
        {
        }

        //constructor SpiderWorker(TaskInformation taskInfo, LinkManager linkManager, Reporter reporter, InfoRecd infoRecd)
        public SpiderWorker(TaskInformation taskInfo, LinkManager linkManager, Reporter reporter, InfoRecd infoRecd)
        {
            _taskInfo = taskInfo;
            _linkManager = linkManager;
            _reporter = reporter;
            _infoRecd = infoRecd;
        }

        //function Run
        public void Run()
        {
            _status = SpiderWorkerStatus.waiting;
            if (on_NoTaskLoad != null)
                on_NoTaskLoad(this);
        }

        //function Download
        public void Download()
        {
            // Passing null on the first call returns no link, so the busy count is not
            // decremented.
            LinkEle link = _linkManager.WaitLink(null);
            while (link != null)
            {
                bool finished = true;
                try
                {
                    LoadTask(link.link);
                }
                catch (Exception)
                {
                    finished = false;
                }
                // The reporter is shared between workers, so its lists are created and appended
                // under its lock.
                lock (_reporter)
                {
                    if (_reporter.finishedLinks == null)
                        _reporter.finishedLinks = new ArrayList();
                    if (_reporter.failedLinks == null)
                        _reporter.failedLinks = new ArrayList();
                    if (finished)
                        _reporter.finishedLinks.Add(link.link);
                    else
                        _reporter.failedLinks.Add(link.link);
                }
                if (finished)
                {
                    RecordPage(link);
                    // Child links are queued one level deeper only within the depth limit. With
                    // searchDepth 2, links from a level-1 page enter at level 2, while a level-2
                    // page adds none because 3 <= 2 is false.
                    if (link.level + 1 <= _taskInfo.searchDepth)
                        _linkManager.ImportLinks(FilterLinks(), link.level + 1);
                }
                // Returning the finished link decrements the busy count and may block until new
                // links arrive; a null result ends the loop.
                link = _linkManager.WaitLink(link);
            }
        }

        private void RecordPage(LinkEle link)
        {
            // The one shared record is overwritten each time, so it only holds the latest page.
            _infoRecd.link = link;
            _infoRecd.page.url = _currentUrl;
            _infoRecd.page.title = _page.title;
            _infoRecd.page.savePos = _page.savePos;
            _infoRecd.page.fileSize = _page.fileSize.ToString();
            _infoRecd.page.lastUpdateDate = _page.lastUpdateDate;
            _infoRecd.page.lastUpdateTime = _page.lastUpdateTime;
            _infoRecd.page.dlDate = _page.dlDate;
            _infoRecd.page.dlTime = _page.dlTime;
        }

        private ArrayList FilterLinks()
        {
            ArrayList links = new ArrayList();
            foreach (LinkEle ele in _page.links)
                links.Add(ele.link);
            LinkFilter filter = new LinkFilter();
            ArrayList htmlLinks, otherLinks;
            filter.FileterLinkByType(links, out htmlLinks, out otherLinks);
            if (_taskInfo.searchType == SearchType.instation.ToString())
                filter.FilterByStation(htmlLinks, new Uri(_currentUrl).Host, out htmlLinks, out otherLinks);
            else if (_taskInfo.searchType == SearchType.customize.ToString())
                htmlLinks = filter.GetLinksFromDir(htmlLinks, _currentUrl.Substring(0, _currentUrl.LastIndexOf('/') + 1));
            return htmlLinks;
        }

        //function LoadTask
        public void LoadTask(string url)
        {
            _currentUrl = url;
            ExecuteTask();
        }

        private void ExecuteTask()
        {
            _status = SpiderWorkerStatus.running;
            try
            {
                _page = new HtmlPage(_currentUrl);
                // LoadDocument(1) or Parse returning false becomes an exception, so Download
                // counts the link as failed.
                if (!_page.LoadDocument(1) || !_page.Parse())
                    throw new Exception("SpiderLib.SpiderWorker::ExecuteTask():无法下载页面" + _currentUrl);
                _page.DownloadPage();
                _page.DownloadFiles();
                _data = _page.sourceCode;
                if (_pageProcessor != null)
                {
                    _pageProcessor.GetSourceCode(_data);
                    _pageProcessor.ProcessPage();
                }
            }
            finally
            {
                // Runs even when the task fails, so the worker is always reported idle again.
                _status = SpiderWorkerStatus.waiting;
                if (on_TaskComplete != null)
                    on_TaskComplete(this);
            }
        }

        //function SetSaveName
        public void SetSaveName(string saveName)
        {
            _saveFileName = saveName;
        }

        //属性data;
        public string data
        {
            get { return _data; }
        }

        //属性pageProcessor
        public PageProcessor pageProcessor
        {
            get { return _pageProcessor; }
        }

        //function BindPageProcessor
        public void BindPageProcessor(PageProcessor pageProcessor)
        {
            _pageProcessor = pageProcessor;
        }
    }
}
