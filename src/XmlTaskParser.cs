namespace SpiderLib
{
    //class XmlTaskParser
    public class XmlTaskParser : TaskParser
    {
        //constructor XmlTaskParser()
        public XmlTaskParser()
        {
        }
    }
}
