namespace SpiderLib
{
    //class LinkManager
    public class LinkManager
    {
        //constructor LinkManager()
        public LinkManager()
        {
        }
    }
}
