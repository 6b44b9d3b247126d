/*
 * Settings for saving a page's raw source. saveStr has no setter and is assigned through
 * SetSaveStr; PageProcessor reads its file: or db: prefix to pick where the source goes.
 */
namespace SpiderLib
{
    //class SourceProSetting
    public class SourceProSetting
    {
        private string _saveStr;//保存原代码的串
        private bool _changeToNative;//是否将相对路径转换为绝对路径

        //constructor SourceProSetting()
        public SourceProSetting()
        {
        }

        //property saveStr;
        public string saveStr
        {
            get { return _saveStr; }
        }

        //property changeToNative;
        public bool changeToNative
        {
            get { return _changeToNative; }
            set { _changeToNative = value; }
        }

        //function SetSaveStr
        public void SetSaveStr(string str)
        {
            _saveStr = str;
        }
    }
}
