/*
 * Creates a new task parser for the given source format: xml, ini or db. Unlike PPSPFactory, an
 * unknown value returns null rather than throwing.
 */
namespace SpiderLib
{
    //class TaskParserFactory
    public class TaskParserFactory
    {
        //constructor TaskParserFactory()
        public TaskParserFactory()
        { 
        }

        //function CreateTaskParser
        public static TaskParser CreateTaskParser(TaskParserType tpType)
        {
            switch (tpType)
            {
                case TaskParserType.xml:
                    return new XmlTaskParser();
                case TaskParserType.ini:
                    return new IniTaskParser();
                case TaskParserType.db:
                    return new DbTaskParser();
                default:
                    return null;  
            }
        }
    }
}
