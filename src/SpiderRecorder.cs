/*
 * Appends timestamped lines to errorLog.txt or workingLog.txt while open is true, and does nothing
 * otherwise.
 */
using System;
using System.IO;
using System.Text;

namespace SpiderLib
{
    //class SpiderRecorder
    public class SpiderRecorder
    {
        private bool _open;//记录工作是否开启
        private bool _useDb;//记录工作是否需要使用数据库存储
        private DBManager _dbWorker;//记录工作使用的数据库工作器
        private FileWorker _fileWorker;//日志记录工作文件操作器

        //constructor SpiderRecorder()
        public SpiderRecorder()
        {
        }

        //property open
        public bool open
        {
            get { return _open; }
            set { _open = value; }
        } 

        //property useDb
        public bool useDb
        {
            get { return _useDb; }
            set { _useDb = value; }
        }

        //function WriteErrorLog
        public void WriteErrorLog(string errorInfo)
        {
            WriteLog("errorLog.txt", errorInfo);
        }

        //function WriteWorkingLog
        public void WriteWorkingLog(string workingInfo)
        {
            WriteLog("workingLog.txt", workingInfo);
        }

        private void WriteLog(string fileName, string info)
        {
            if (!_open)
                return;
            // Spider and workers may log at the same time, so appends are serialised on the
            // instance. Relative file names resolve against the process's current directory, and
            // each line is the local time, a space, the text and a newline.
            lock (this)
            {
                File.AppendAllText(fileName, DateTime.Now.ToString() + " " + info + Environment.NewLine, Encoding.Default);
            }
        }
    }
}
