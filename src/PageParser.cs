namespace SpiderLib
{
    //class PageParser
    public class PageParser
    {

        //constructor PageParser()
        public PageParser()
        {
        }

        //公有方法

        //function Parse
        public void Parse()
        { 
        }
    }
}
