/*
 * Holds database connection settings: server, database, user and password. They are set once in
 * the constructor and only exposed through read-only properties. IniTaskParser builds one from the
 * four comma-separated parts of a dbInfo line and writes them back in the same order.
 */
namespace SpiderLib
{
    //class DBInformation
    public class DBInformation
    {
        private string _userName;
        private string _passWord;
        private string _dbName;
        private string _serverName;

        //constructor DBInformation()
        public DBInformation(string server, string db, string user, string pwd)
        {
            _serverName = server;
            _dbName = db;
            _userName = user;
            _passWord = pwd;
        }

        //属性serverName
        public string serverName
        {
            get { return _serverName; }
        }

        //属性dbName
        public string dbName
        {
            get { return _dbName; }
        }

        //属性userName
        public string userName
        {
            get { return _userName; }
        }

        //属性passWord
        public string passWord
        {
            get { return _passWord; }
        }
    }
}
