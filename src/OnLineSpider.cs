/*
 * Single shared online spider; Instance builds it on the first call and returns the same object
 * after that.
 */
namespace SpiderLib
{
    //class OnlineSpider
    public class OnlineSpider : Spider
    {
        private static OnlineSpider instance;//OnlineSpider唯一实例

        //constructor OnlineSpider()
        private OnlineSpider()
        {
        }

        //静态成员函数 Instance
        public static OnlineSpider Instance()
        {
            if (instance == null)
                instance = new OnlineSpider();
            return instance;
        }
    }
}
