/*
 * Spider run states; Run's dispatch loop continues only while the state is running.
 */
namespace SpiderLib
{
    //enum SpiderState
    public enum SpiderState
    {
        running,
        pause,
        stop
    };
}
