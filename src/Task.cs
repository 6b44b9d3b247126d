/*
 * Data carrier for one crawl task: name, save location, start URLs, thread count, depth, search
 * scope, page-processing and database settings. Task parsers fill it from a file or a stored
 * record. TaskParser.CreateSpider reads threadNum, startUrls and pageProSetting from it, and
 * IniTaskParser.SaveTask writes it back out. All properties are plain get/set pairs with no
 * validation.
 */
using System.Collections;

namespace SpiderLib
{
    //class Task
    public class Task
    {
        private string _taskName;//任务名称
        /// <summary>
        /// SaveTask creates this directory and a sys subfolder under it holding taskSetting.ini.
        /// </summary>
        private string _targetPos;//保存位置
        private string _note;//备注
        private string _taskFolderName;//任务文件夹名字

        /// <summary>
        /// Must be non-null for SaveTask, which throws otherwise; the entries are URL strings.
        /// </summary>
        private ArrayList _startUrls;//起始链接
        private ArrayList _finishedUrls;//已经完成的链接

        private bool _offline;//是否线下工作
        private PageProSetting _pageProSetting;//页面设置
        /// <summary>
        /// CreateSpider rejects -1, and any other negative value makes the worker factory throw.
        /// </summary>
        private int _threadNum;//线程数
        private int _searchDepth;//最大搜索深度
        /// <summary>
        /// IniTaskParser parses it by name, ignoring case.
        /// </summary>
        private SearchType _searchType;//搜索类型
        private TaskType _taskType;//任务类型
        /// <summary>
        /// Only written to the ini file when it is non-null.
        /// </summary>
        private DBInformation _dbInfo;//数据库信息

        //constructor Task()
        public Task()
        {
        }

        public string taskFolderName
        { set { _taskFolderName = value; }
            get { return _taskFolderName; }}

        public DBInformation dbInfo
        { 
            get { return _dbInfo; }
            set{ _dbInfo = value; }
        }

        public string taskName
        { 
            get{ return _taskName; }
            set{ _taskName= value; }
        }

        /// <summary>
        /// 文件下载位置
        /// </summary>
        public string targetPos
        {
            get { return _targetPos; }
            set { _targetPos = value; }
        }

        /// <summary>
        /// 任务备注
        /// </summary>
        public string note
        {
            get { return _note; }
            set { _note = value; }
        }

        public ArrayList startUrls
        {
            get { return _startUrls; }
            set { _startUrls = value; }
        }

        /// <summary>
        /// 已经完成的任务链接
        /// </summary>
        public ArrayList finishedUrls
        {
            get { return _finishedUrls; }
            set { _finishedUrls = value; }
        }

        /// <summary>
        /// 在线工作标志
        /// </summary>
        public bool offline
        {
            get { return _offline; }
            set { _offline = value; }
        }

        /// <summary>
        /// 页面处理设置
        /// </summary>
        public PageProSetting pageProSetting
        {
            get { return _pageProSetting; }
            set { _pageProSetting = value; }
        }

        /// <summary>
        /// 线程数
        /// </summary>
        public int threadNum
        {
            get { return _threadNum; }
            set { _threadNum = value; }
        }
        
        /// <summary>
        /// 最大搜索深度
        /// </summary>
        public int searchDepth
        {
            get { return _searchDepth; }
            set { _searchDepth = value; }
        }

        /// <summary>
        /// 搜索类型
        /// </summary>
        public SearchType searchType
        {
            get { return _searchType; }
            set { _searchType = value; }
        }

        public TaskType taskType
        {
            get { return _taskType; }
            set { _taskType = value; }
        }
    }
}
