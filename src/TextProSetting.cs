/*
 * Text-handling options: whether to filter ads and where to save. IniTaskParser reads and writes
 * them as FilterAdv: and SaveStr: lines.
 */
namespace SpiderLib
{
    //class TextProSetting
    public class TextProSetting
    {
        private bool _filterAdv;//是否过滤广告
        private string _saveStr;//保存位置

        //constractor TextProSetting()
        public TextProSetting()
        {
        }

        //property saveStr
        public string saveStr
        {
            get { return _saveStr; }
            set { _saveStr = value; }
        }

        //property filterAdv
        public bool filterAdv
        {
            get { return _filterAdv; }
            set { _filterAdv = value; }
        }
    }
}
