namespace SpiderLib
{
    //class NormalSpiderWorker
    public class NormalSpiderWorker : SpiderWorker
    {
        //constructor NormalSpiderWorker()
        public NormalSpiderWorker()
        {
        }
    }
}
