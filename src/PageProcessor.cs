/*
 * Saves the source code of a downloaded page according to a PageProSetting. The caller imports the
 * setting once, then for each page passes the source with GetSourceCode and calls ProcessPage;
 * SpiderWorker does this in that order. Saving only happens when the setting has a
 * sourceProSetting, whose save string chooses a file or a database target.
 */
using System;
using System.Collections.Generic;


namespace SpiderLib
{
    //delegate PageProcessEventHandler
    public delegate void PageProcessEventHandler(object sender);
    
    //class PageProcessor
    public class PageProcessor
    {
        public event PageProcessEventHandler On_PageProcessComplete;

        private PageProSetting _pageproSeting;//页面处理设置
        private PageParserFactory _pageParserFactory;//parser工厂
        private FileWorker _fileWorker;//页面保存工作器
        private string _sourceCode;//源代码

        //constructor PageProcessor()
        public PageProcessor()
        {
            if (_pageproSeting != null && _pageproSeting.sourceProSetting != null)
                _fileWorker = new FileWorker();
        }

        //属性pageproSeting
        public PageProSetting pageProSetting
        {
            get { return _pageproSeting; }
        }

        //属性sourceCode
        public string sourceCode
        {
            get { return _sourceCode; }
        }

        //function GetSourceCode
        public void GetSourceCode(string sourceCode)
        {
            _sourceCode = sourceCode;
        }

        //function ImportPageProSetting
        public void ImportPageProSetting(PageProSetting pageProSetting)
        {
            _pageproSeting = pageProSetting;
        }

        //function ProcessPage
        public void ProcessPage()
        {
            // Needs ImportPageProSetting first; without a sourceProSetting nothing is saved.
            if (_pageproSeting.sourceProSetting != null)
            {
                SourceProSetting sourceProSetting = _pageproSeting.sourceProSetting;
                if (sourceProSetting.saveStr == null)
                    throw new Exception("SpiderLib.PageProcessor::ProcessPage:未设置页面保存位置");
                if (!sourceProSetting.changeToNative)
                {
                    SavePage(sourceProSetting.saveStr);
                }
                else
                {
                    SavePage(sourceProSetting.saveStr);
                }
            }
        }

        private void SavePage(string saveStr)
        {
            string dbstr = saveStr;
            // The prefix picks the target. "file:C:\out\a.html" saves to C:\out\a.html, while
            // "db:" followed by a connection string saves a row through DBManager; any other
            // string saves nothing. SaveFile refuses existing files, so a second page with the
            // same file path throws.
            if (dbstr.StartsWith("file"))
            {
                dbstr = dbstr.Remove(0, 5);
                if (_fileWorker == null)
                    _fileWorker = new FileWorker();
                _fileWorker.SaveFile(dbstr, _sourceCode);
            }
            else if (dbstr.StartsWith("db"))
            {
                dbstr = dbstr.Remove(0, 3);
                DBManager dbManager = DBManager.Instance();
                dbManager.SaveFileInfo(dbstr, _sourceCode);
            }
        }
    }
}
