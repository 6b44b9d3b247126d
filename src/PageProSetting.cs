/*
 * Options for processing a downloaded page, grouped into settings objects for source code, URLs
 * and text. PageProcessor saves source only when sourceProSetting is set. IniTaskParser creates
 * this object and its textProSetting from the Begin lines of a task file.
 */
namespace SpiderLib
{
    //class PageProSetting
    public class PageProSetting
    {
        //constructor PageProSetting()
        public PageProSetting()
        {
        }

        private bool _useMshtml;//是否使用mshtml解析
        private bool _fetchElement;//是否截取元素

        //private
        private bool _autoLogin;//自动登陆
        private string _loginStr;//登陆表示串
        private SourceProSetting _sourceProSetting;
        private UrlProSetting _urlProSetting;
        private TextProSetting _textProSetting;
        private EleAttribute _eleAttribute;//元素表示属性

        //property useMshtml
        public bool useMshtml
        {
            get { return _useMshtml; }
            set { _useMshtml = value; }
        }

        //property textProSetting
        public TextProSetting textProSetting
        {
            // Filled from, and written to, the textProSetting section of the ini task file.
            get { return _textProSetting; }
            set { _textProSetting = value; }
        }

        //property urlProSetting
        public UrlProSetting urlProSetting
        {
            get { return _urlProSetting; }
            set { _urlProSetting = value; }
        }

        //property sourceProSetting
        public SourceProSetting sourceProSetting
        {
            // When this is null, PageProcessor.ProcessPage saves nothing.
            get { return _sourceProSetting; }
            set { _sourceProSetting = value; }
        }

        //property FetchElement;
        public bool FetchElement
        {
            set { _fetchElement = value; }
            get { return _fetchElement; }
        }
    }

}
