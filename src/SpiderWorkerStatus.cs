/*
 * Worker status: running during ExecuteTask, waiting before and after it.
 */
namespace SpiderLib
{
    //enum SpiderWorkerStatus
    public enum SpiderWorkerStatus
    {
        waiting,
        running
    };
}
