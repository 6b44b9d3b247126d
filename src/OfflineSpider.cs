/*
 * Single shared offline spider: Instance creates it on first use and returns the same object
 * afterwards. Its Run starts every worker with its own idle handlers and then allocates a fresh
 * array of page processors.
 */
using System;
using System.Collections;

namespace SpiderLib
{
    //class OfflineSpider
    public class OfflineSpider : Spider
    {
        private static OfflineSpider instance;

        //constractor OfflineSpider()
        private OfflineSpider()
        {
        }

        //函数Instance
        public static OfflineSpider Instance()
        {
            if (instance == null)
                instance = new OfflineSpider();
            return instance;
        }

        //function Run
        public void Run()
        {
            ExecuteTask();
        }

        private void ExecuteTask()
        {
            // Unlike Spider.Run, this also requires a page processor to be imported.
            if (_spiderWorkers == null || _linkManager == null || _pageProcessor == null)
                throw new Exception("SpiderLib.Spider.ExecuteOfflineTask():对象没有初始化");

            // An existing waiting list is kept across runs rather than replaced.
            if(_waitingWorkerList == null)
                _waitingWorkerList = new ArrayList();

            for (int i = 0; i < _spiderWorkers.Length; i++)
            {
                _spiderWorkers[i].on_NoTaskLoad += new SpiderWorkerEventHandler(OnSpiderWorker_NoTaskLoad);
                _spiderWorkers[i].on_TaskComplete += new SpiderWorkerEventHandler(OnSpiderWorker_TaskComplete);

                // The worker's Run raises on_NoTaskLoad at once, so each started worker lands in
                // the waiting list.
                _spiderWorkers[i].Run();
            }

            _pageProcessors = new PageProcessor[_pageProcessorNum];

            for (int i = 0; i < _pageProcessorNum; i++)
            {
                _pageProcessors[i] = new PageProcessor();
            }
        }

        private void OnSpiderWorker_NoTaskLoad(object sender)
        {
            _waitingWorkerList.Add(sender);
        }

        private void OnSpiderWorker_TaskComplete(object sender)
        {
            _waitingWorkerList.Add(sender);
        }
    }
}
