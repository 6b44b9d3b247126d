using System.Collections;

namespace SpiderLib
{
    //interface ISpider
    public interface ISpider
    {

        //function Run
        void Run();

        //function Pause
        void Pause();

        //function Stop
        void Stop();

        //function LoadTask
        void LoadTask(string taskStr);

        //function ImportStartList
        void ImportStartList(ArrayList list);

        //function ImportSpiderWorkers
        void ImportSpiderWorkers(SpiderWorker[] workers);

        //function ImportLinkManager
        void ImportLinkManager(LinkManager linkManager);

        //function ImportPageProcessor
        void ImportPageProcessor(PageProcessor pageProcessor);

        //function ImportTempLibManager
        void ImportTempLibManager(TempLibManager tempLibManager);

        //function ImportSpiderRecorder
        void ImportSpiderRecorder(SpiderRecorder spiderRecorder);

        //function ImportDBManager
        void ImportDBManager(DBManager dbManager);
    }
}
