/*
 * Base class for task parsers: subclasses fill _task from their source and then call CreateSpider,
 * which builds and wires a Spider from it. The base ParseTask overloads return a null spider and
 * SaveTask does nothing. Helpers are created lazily and kept in fields, so one parser reuses them
 * across calls.
 */
using System;

namespace SpiderLib
{
    //class TaskParser
    public class TaskParser
    {
        private SpiderFactory _spiderFactory;//蜘蛛工厂
        protected Spider _spider;//蜘蛛
        private SpiderWorkerFactory _spiderWorkerFactory;//蜘蛛耕耘机工厂
        private SpiderWorker[] _spiderWorkers;//蜘蛛耕耘机
        private LinkManagerFactory _lmFactory;//链接管理器工厂
        protected LinkManager _linkManager;//链接管理器
        private PPSPFactory _ppspFactory;//页面处理设置工厂
        private PageProSettingParser _ppsp;//页面处理设置参数
        protected PageProcessor _pageProcessor;//页面处理器
        protected TimeManager _timeManager;//时间管理者

        protected string _taskStr;//任务的文件路径或者网络地址
        protected SpiderRecorder _spiderRecorder;//记录工具
        protected Task _task;//任务
        protected FileWorker _fileWorker;//文件管理器
        protected DBManager _dbWorker;//数据库管理器
        protected SpiderType _spiderType;//蜘蛛类型

        //constructor TaskParser()
        public TaskParser()
        {
        }

        //property task
        public Task task
        {
            get { return _task; }
        }

        //function ParseTask(Task task,out Spider spider)
        public virtual void ParseTask(Task task, out Spider spider)
        {
            spider = null;
        }

        //function ParseTask(string taskStr,out Spider spider)
        public virtual void ParseTask(string taskStr,out Spider spider)
        {
            spider = null;
        }

        //function SaveTask
        public virtual void SaveTask(Task task)
        {
        }

        //function CreateSpider(out Spider spider)
        protected void CreateSpider(out Spider spider)
        {
            if (_spiderFactory == null)
                _spiderFactory = new SpiderFactory();
            // The subclasses here never assign _spiderType, so it keeps SpiderType.online, the
            // enum's default. The factory returns a shared singleton, so every parse reconfigures
            // the same Spider.
            _spider = _spiderFactory.CreateSpider(_spiderType);

            // Only -1 is caught here; other negative counts reach the worker factory, which
            // throws, and 0 yields no workers.
            if (_task.threadNum == -1)
            {
                throw new Exception("SpiderLib.TaskParser::CreateSpider:线程数为负");
            }
            _spiderWorkers = SpiderWorkerFactory.CreateSpiderWorkers(_task.threadNum, WorkerType.normalWorker);
            _spider.ImportSpiderWorkers(_spiderWorkers); 

            if (_lmFactory == null)
                _lmFactory = new LinkManagerFactory();
            // Without start URLs, the link manager from a previous call on this parser, or null,
            // is imported.
            if (_task.startUrls != null)
                _linkManager = _lmFactory.CreateLinkManager(LinkManagerType.normal, _task.startUrls);
            _spider.ImportLinkManager(_linkManager); 

            if (_spiderRecorder == null)
                _spiderRecorder = new SpiderRecorder();
            // File logging is always switched on, and database logging off.
            _spiderRecorder.open = true;
            _spiderRecorder.useDb = false;
            _spider.ImportSpiderRecorder(_spiderRecorder); 

            // Without page settings, the processor created by an earlier call, or null, is bound.
            if (_task.pageProSetting != null)
            {
                _pageProcessor = new PageProcessor();
                _pageProcessor.ImportPageProSetting(_task.pageProSetting);
            }
            _spider.ImportPageProcessor(_pageProcessor);

            spider = _spider;
        }

        //function CreateSpider(Task task,out Spider spider)
        protected void CreateSpider(Task task,out Spider spider)
        {
            _task = task;
            CreateSpider(out spider);
        }
    }
}
