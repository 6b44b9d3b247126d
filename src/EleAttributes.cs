namespace SpiderLib
{
    //class EleAttributes
    public class EleAttributes
    {
        //constructor EleAttributes()
        public EleAttributes()
        {
        }
    }
}
