/*
 * Small file helpers used to create task folders and to save page text.
 */
using System;
using System.Text;
using System.IO;

namespace SpiderLib
{
    //class FileWorker
    public class FileWorker
    {
        //constructor FileWorker()
        public FileWorker()
        { 
        }

        //function CreateDir
        public void CreateDir(string path)
        {
            // An existing directory is left as it is, so callers may call this repeatedly for the
            // same path.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        //function SaveFile
        public void SaveFile(string fileName, string text)
        {
            // Never overwrites: an existing file throws before any writer is opened.
            if (File.Exists(fileName))
            {
                throw new Exception("SpiderLib.FileWorker::SaveFile():文件已存在");
            }
            StreamWriter wld = new StreamWriter(fileName, false, Encoding.Default);
            try
            {
                wld.Write(text);
            }
            catch (Exception)
            {
                // Write failures are rewrapped with a fixed message, while errors from opening the
                // writer propagate unchanged.
                throw new Exception("SpiderLib.FileWorker::SaveFile():文件无法保存");
            }
            finally
            {
                wld.Close();
            }

        }
    }
}
