namespace SpiderLib
{
    //class SpecialSpiderWorker
    public class SpecialSpiderWorker : SpiderWorker
    {
        //构造函数
        //constructor SpecialSpiderWorker
        public SpecialSpiderWorker()
        {
        }
    }
}
