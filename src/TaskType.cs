/*
 * Kind of task, held on Task.taskType.
 */
namespace SpiderLib
{
    //enum TaskType
    public enum TaskType
    {
        downloader,
        agent,
    }
}
