namespace SpiderLib
{
    //class EleAttribute
    public class EleAttribute
    {
        //constructor EleAttribute()
        public EleAttribute()
        {
        }
    }
}
