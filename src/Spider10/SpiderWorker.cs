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

        //constructor SpiderWorker()
        public SpiderWorker()
        {
        }

        //function Run
        public void Run()
        {
        }

        //function LoadTask
        public void LoadTask(string url)
        {
            _currentUrl = url;
            ExecuteTask();
        }

        private void ExecuteTask()
        {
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
