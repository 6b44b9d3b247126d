/*
 * Chooses NormalSpiderWorker or SpecialSpiderWorker in SpiderWorkerFactory.
 */
namespace SpiderLib
{
    //enum WorkerType
    public enum WorkerType
    {
        normalWorker,
        specialWorker
    } ;
}
