/*
 * Creates an array holding the requested number of workers, all of one type.
 */
using System;

namespace SpiderLib
{
    //class SpiderWorkerFactory
    public class SpiderWorkerFactory
    {
        //constructor SpiderWorkerFactory()
        public SpiderWorkerFactory()
        {
        }
        //function CreateSpiderWorkers
        public static SpiderWorker[] CreateSpiderWorkers(int num,WorkerType workerType)
        {
            // A negative count throws; zero gives an empty array, leaving a spider with no workers
            // to dispatch to.
            if (num < 0)
                throw new Exception("SpiderLib.SpiderWorkerFactory::CreateSpiderWorkers():SpiderWorker个数不能为负");
            SpiderWorker[] workers = new SpiderWorker[num];

            // Each worker is built with its parameterless constructor; Spider.Run later binds the
            // page processor to it.
            switch (workerType)
            {
                case WorkerType.normalWorker:
                   
                    for (int i = 0; i < num; i++)
                        workers[i] = new NormalSpiderWorker();
                    break;
                case WorkerType.specialWorker:
                   
                    for (int i = 0; i < num; i++)
                        workers[i] = new SpecialSpiderWorker();
                    break;
            }
            return workers;
        }
    }
}
