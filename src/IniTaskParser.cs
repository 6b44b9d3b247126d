/*
 * Reads and writes a task as a line-based text file and turns the parsed task into a configured
 * Spider. ReadTask fills the shared _task from the file at the given path, then ParseTask hands it
 * to the base class's CreateSpider. SaveTask writes a Task back in the same layout to
 * targetPos\sys\taskSetting.ini. Keys and values are split at the first '-', except FilterAdv: and
 * SaveStr: lines, which use a colon prefix; start URLs sit one per line between startPos-Begin and
 * startPos-End. A file written by SaveTask uses the same key names ReadTask looks for.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace SpiderLib
{
    //class IniTaskParser
    public class IniTaskParser : TaskParser
    {
        //构造函数
        //constructor IniTaskParser()
        public IniTaskParser()
        {
        }

        //私有函数

        //function ReadTask
        private void ReadTask(string taskStr)
        {
            _taskStr = taskStr;
            // An existing _task is reused, so fields absent from the file keep whatever a previous
            // parse or ParseTask(Task) left there.
            if (_task == null)
                _task = new Task();
            StreamReader sr;
            // A missing file throws before the reader is assigned and before the try block, so the
            // finally below never runs with an unassigned reader.
            if (File.Exists(_taskStr))
            {
                sr = new StreamReader(_taskStr, Encoding.Default);
            }
            else
            {
                throw new Exception("SpiderLib.IniTaskParser::Parse:任务文件不存在");
            }
           
            try
            {
                string str = sr.ReadLine();
                while (str != null)
                {
                    // Splitting at the first '-' only keeps dashes inside values: "taskNote-a-b"
                    // gives key "taskNote" and value "a-b". A line with no dash yields a
                    // one-element array.
                    string[] strArray = str.Split(new char[] { '-' }, 2);
                    if (strArray[0] == "taskName")
                    {
                        _task.taskName = strArray[1];
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "savePos")
                    {
                        _task.targetPos = strArray[1];
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "threadNum")
                    {
                        // Base-10 conversion; a non-numeric value such as "four" throws and is
                        // rewrapped by the catch below.
                        _task.threadNum = Convert.ToInt32(strArray[1], 10);
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "searchType")
                    {
                        // Case-insensitive name match, so "INSTATION" and "instation" both give
                        // SearchType.instation; an unknown name throws.
                        _task.searchType = (SearchType)Enum.Parse(_task.searchType.GetType(), strArray[1],true);
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "dbInfo")
                    {
                        // Expects server,database,user,password in that order, the order SaveTask
                        // writes; fewer than four parts throws an index error.
                        string[] dbStrArray = strArray[1].Split(',');
                        _task.dbInfo = new DBInformation(dbStrArray[0], dbStrArray[1], dbStrArray[2], dbStrArray[3]);
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "offline")
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any case, which matches
                        // what bool.ToString writes.
                        _task.offline = Convert.ToBoolean(strArray[1]);
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "searchDepth")
                    {
                        _task.searchDepth = Convert.ToInt32(strArray[1], 10);
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "taskNote")
                    {
                        _task.note = strArray[1];
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "pageProSetting" && strArray[1] == "Begin")
                    {
                        // Starts a fresh PageProSetting; the matching pageProSetting-End line
                        // falls through to the final else and is skipped.
                        _task.pageProSetting = new PageProSetting();
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "textProSetting" && strArray[1] == "Begin")
                    {
                        // Assumes a pageProSetting-Begin line came earlier, because it writes into
                        // _task.pageProSetting.
                        _task.pageProSetting.textProSetting = new TextProSetting();
                        str = sr.ReadLine();
                    }
                    else if (str.StartsWith("FilterAdv:"))
                    {
                        // The value is everything after the prefix, so "FilterAdv:True" gives
                        // true; a textProSetting-Begin line must come before it.
                        _task.pageProSetting.textProSetting.filterAdv = Convert.ToBoolean(str.Substring("FilterAdv:".Length));
                        str = sr.ReadLine();
                    }
                    else if (str.StartsWith("SaveStr:"))
                    {
                        // The full remainder is kept, dashes and colons included, because this
                        // line is matched by prefix rather than by the dash split.
                        _task.pageProSetting.textProSetting.saveStr = str.Substring("SaveStr:".Length);
                        str = sr.ReadLine();
                    }
                    else if (strArray[0] == "startPos" && strArray[1] == "Begin")
                    {
                        // Raw lines are taken as URLs until startPos-End or end of file; no dash
                        // split applies inside this block, so URLs containing '-' stay whole.
                        string tempStr = sr.ReadLine();
                        ArrayList tempArray = new ArrayList();
                        while (tempStr != null && tempStr != "startPos-End")
                        {
                            tempArray.Add(tempStr);
                            tempStr = sr.ReadLine();
                        }
                        // Replaces any earlier start list rather than appending to it.
                        _task.startUrls = tempArray;
                        str = sr.ReadLine();
                    }
                    else
                    {
                        // Unknown keys, blank lines and -End markers are read past without effect.
                        str = sr.ReadLine();
                    }
                }


            }
            catch (Exception ex)
            {
                // Every read or conversion failure surfaces as one Exception that carries only the
                // original message text.
                throw new Exception("SpiderLib.IniTaskParser::Parse()"+ex.Message);
            }
            finally
            {
                // The reader is closed on both the success path and the failure path.
                sr.Close();
            }
        }        
         
        //public function ParseTask(string taskStr,out Spider spider)
        public override void ParseTask(string taskStr, out Spider spider)
        {
            // Order matters: CreateSpider reads _task, which ReadTask must fill first.
            ReadTask(taskStr);
            CreateSpider(out spider);
        }

        //public function ParseTask(Task task,out Spider spider)
        public override void ParseTask(Task task,out Spider spider)
        {
            // The caller's Task object itself becomes _task, so a later ReadTask on this parser
            // writes into that same object.
            _task = task;
            CreateSpider(out spider);
        }

        //public function SaveTask
        public override void SaveTask(Task task)
        { 
            // Created lazily and kept in the protected field, so repeated saves reuse one
            // FileWorker.
            if(_fileWorker == null)
                _fileWorker = new FileWorker();
            // CreateDir does nothing when the directory exists, so saving again into the same
            // targetPos is allowed.
            _fileWorker.CreateDir(task.targetPos);
            string sysPath = Path.Combine(task.targetPos, "sys");
            if (!Directory.Exists(sysPath))
            {
                _fileWorker.CreateDir(sysPath);
            }
            String taskFilePath = Path.Combine(sysPath, "taskSetting.ini");
            // An existing task file is deleted first, so each save starts from an empty file.
            if(File.Exists(taskFilePath))
            {
                File.Delete(taskFilePath);
            }
            StreamWriter wld = null;
            try
            {
                wld = new StreamWriter(taskFilePath, false,Encoding.Default);
                wld.WriteLine("taskName-" + task.taskName);
                wld.WriteLine("offline-" + task.offline.ToString());
                wld.WriteLine("searchDepth-" + task.searchDepth.ToString());
                wld.WriteLine("searchType-" + task.searchType.ToString());
                wld.WriteLine("savePos-" + task.targetPos);
                wld.WriteLine("threadNum-" + task.threadNum.ToString());
                wld.WriteLine("taskNote-" + task.note);
                // The dbInfo line is left out when there are no database settings.
                if (task.dbInfo != null)
                    wld.WriteLine("dbInfo-" + task.dbInfo.serverName + "," + task.dbInfo.dbName + "," + task.dbInfo.userName + "," + task.dbInfo.passWord);

                wld.WriteLine("startPos-Begin");
                // A null start list stops the save with an exception that the catch below rewraps.
                if (task.startUrls == null)
                {
                    throw new Exception("SpiderLib.IniTaskParser::CreateTask():无起始链接");
                }
                else
                {
                    // Each entry is cast to string, one URL per line.
                    for(int i= 0;i<task.startUrls.Count;i++)
                        wld.WriteLine((string)task.startUrls[i]);
                }
                wld.WriteLine("startPos-End");
                // Sections are written as nested Begin/End pairs matching the branches ReadTask
                // recognises; textProSetting is only written inside pageProSetting.
                if (task.pageProSetting != null)
                {
                    wld.WriteLine("pageProSetting-Begin");
                    if (task.pageProSetting.textProSetting != null)
                    { 
                        wld.WriteLine("textProSetting-Begin");
                        wld.WriteLine("FilterAdv:"+task.pageProSetting.textProSetting.filterAdv.ToString());
                        wld.WriteLine("SaveStr:"+task.pageProSetting.textProSetting.saveStr);
                        wld.WriteLine("textProSetting-End");
                    }

                    wld.WriteLine("pageProSetting-End");

                }
                
            }
            catch (Exception ex)
            {
                // Any failure while writing is rewrapped with this method's prefix and the
                // original message.
                throw new Exception("SpiderLib.IniTaskParser::CreateTask():"+ex.Message);
            }
            finally
            {
                // The writer can still be null if its constructor threw, hence the check before
                // closing.
                if (wld != null)
                    wld.Close();
            }
        }        
    }
}
