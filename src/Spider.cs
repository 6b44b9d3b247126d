/*
 * Coordinates a crawl: the caller imports workers, a link manager, a page processor, a recorder
 * and other helpers. Run then binds the processor to every worker and feeds links to idle workers
 * until the state changes, no idle worker remains or the link manager is empty. Workers report
 * being idle through their on_NoTaskLoad and on_TaskComplete events, which add them to
 * _waitingWorkerList, and Run takes them first-in first-out. Stop and Pause change _state, which
 * the dispatch loop checks before each link, and Stop also empties the link manager.
 */
using System;
using System.Collections;


namespace SpiderLib
{
    //class Spider
    public class Spider : ISpider
    {
        //构造函数
        //constructor Spider()
        public Spider()
        {
            // New spiders start in offline mode.
            _offline = true;
        }

        //公有方法       

        //function Run
        public virtual void Run()
        {
            if (_spiderWorkers == null || _linkManager == null)
                throw new Exception("SpiderLib.Spider::Run():对象没有初始化");

            _state = SpiderState.running;
            // A fresh list for each run; each worker's Run raises on_NoTaskLoad synchronously, so
            // after this loop the list holds every worker once.
            _waitingWorkerList = new ArrayList();
            for (int i = 0; i < _spiderWorkers.Length; i++)
            {
                _spiderWorkers[i].BindPageProcessor(_pageProcessor);
                _spiderWorkers[i].on_NoTaskLoad += new SpiderWorkerEventHandler(OnSpiderWorker_Idle);
                _spiderWorkers[i].on_TaskComplete += new SpiderWorkerEventHandler(OnSpiderWorker_Idle);
                _spiderWorkers[i].Run();
            }

            LinkEle link;
            // LoadTask runs on this thread, and its finally raises on_TaskComplete, which puts the
            // worker back at the end of the list. One worker can therefore keep the loop going
            // even when a download throws. This loop needs an imported SpiderRecorder.
            while (_state == SpiderState.running && _waitingWorkerList.Count > 0 && (link = _linkManager.GetLink()) != null)
            {
                SpiderWorker worker = (SpiderWorker)_waitingWorkerList[0];
                _waitingWorkerList.RemoveAt(0);
                try
                {
                    worker.LoadTask(link.link);
                    // Logged only when LoadTask returned without throwing.
                    _spiderRecorder.WriteWorkingLog(link.link);
                }
                catch (Exception ex)
                {
                    _spiderRecorder.WriteErrorLog(link.link + " " + ex.Message);
                }
            }

            // Removing a new delegate for the same instance and method detaches the handlers added
            // above, so a later Run does not add each worker twice per event.
            for (int i = 0; i < _spiderWorkers.Length; i++)
            {
                _spiderWorkers[i].on_NoTaskLoad -= new SpiderWorkerEventHandler(OnSpiderWorker_Idle);
                _spiderWorkers[i].on_TaskComplete -= new SpiderWorkerEventHandler(OnSpiderWorker_Idle);
            }
        }

        private void OnSpiderWorker_Idle(object sender)
        {
            _waitingWorkerList.Add(sender);
        }

        //function Stop
        public void Stop()
        {
            _state = SpiderState.stop;
            // Clearing also forgets the known URLs, so start links imported again are queued
            // again.
            _linkManager.Clear();
        }

        //function Pause
        public void Pause()
        {
            _state = SpiderState.pause;
        }

        //function LoadTask
        public void LoadTask(string taskStr)
        {
        }

        //function ImportStartList
        public void ImportStartList(ArrayList list)
        {
            _startList = list;
            // Needs ImportLinkManager first; the URLs enter the queue at level 0.
            _linkManager.ImportUrls(list);
        }

        //function ImportSpiderWorkers
        public void ImportSpiderWorkers(SpiderWorker[] workers)
        {
            _spiderWorkers = workers;
        }

        //function ImportLinkManager
        public void ImportLinkManager(LinkManager linkManager)
        {
            _linkManager = linkManager;
        }

        //function ImportPageProcessor
        public void ImportPageProcessor(PageProcessor pageProcessor)
        {
            _pageProcessor = pageProcessor;
        }

        //function ImportTempLibManager
        public void ImportTempLibManager(TempLibManager tempLibManager)
        {
            _tempLibManager = tempLibManager;
        }

        //function ImportSpiderRecorder
        public void ImportSpiderRecorder(SpiderRecorder spiderRecorder)
        {
            _spiderRecorder = spiderRecorder;
        }

        //function ImportDBManager
        public void ImportDBManager(DBManager dbManager)
        {
            _dbManager = dbManager;
        }

        //function ConnectDb
        protected bool ConnectDb()
        {
            return true;
        }

        //属性

        //属性startList
        public ArrayList startList
        {
            set { _startList = value; }
            get { return _startList; }
        }

        //属性state
        public SpiderState state
        {
            get { return _state; }
        }

        //属性depth
        public int searchDepth
        {
            get { return _searchDepth; }
            set { _searchDepth = value; }
        }

        //属性useDb
        public bool useDb
        {
            set { _useDb = value; }
            get { return _useDb; }
        }

        //属性offLineParsing
        public bool offLineParsing
        {
            set { _offLineParsing = value; }
            get { return _offLineParsing; }
        }

        //数据成员

        protected bool _offline;//是否线下工作
        protected bool _useDb;//是否需要使用数据库
        protected int _searchDepth;//最大搜索深度
        protected int _currentDepth;//当前搜索深度
        protected SpiderState _state;//蜘蛛状态
        protected ArrayList _startList;//起始链接表
        protected SpiderWorker[] _spiderWorkers;//蜘蛛耕耘机数组
        protected LinkManager _linkManager;//链接管理器
        protected TempLibManager _tempLibManager;//临时库管理器
        protected DBManager _dbManager;//数据库管理器
        protected PageProcessor _pageProcessor;//页面处理器
        protected SpiderRecorder _spiderRecorder;//记录器
        protected bool _offLineParsing;//是否开启线下解析模式
        /// <summary>
        /// Idle workers added by the worker events; Run creates a new list each time.
        /// </summary>
        protected ArrayList _waitingWorkerList;//等待被解析的蜘蛛链表，其值在线下蜘蛛上起作用
        protected bool _bindPageProcessor;//设置页面处理器与蜘蛛耕耘机的绑定关系
        protected int _pageProcessorNum;//页面处理器的个数
        protected PageProSetting _pageProSetting;//页面处理器处理设置
        protected PageProcessor[] _pageProcessors;//页面处理器数组
    }
}
