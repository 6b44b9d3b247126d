namespace SpiderLib
{
    //class TimeManager
    public class TimeManager
    {
        //constructor TimeManager()
        public TimeManager()
        { 
        }
    }
}
