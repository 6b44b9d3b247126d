/*
 * Defines two plain property bags: SrcEle pairs a source string with an origin string, and TwinEle
 * pairs a name with an untyped value, the form in which SqlDbManager passes column values to and
 * from the database.
 */
namespace SpiderLib
{
	/// <summary>
	/// SrcEle的摘要说明。
	/// </summary>
	public class SrcEle
	{
		string _src;
		string _originSrc;
		public SrcEle()
		{
		}
		public string src
		{
			get
			{
				return _src;
			}
			set
			{
				_src = value;
			}
		}
		public string originSrc
		{
			get
			{
				return _originSrc;
			}
			set
			{
				_originSrc = value;
			}
		}
	}
    /// <summary>
    /// 基本数据单元，void*？
    /// </summary>
    public class TwinEle
    {
        string _name;
        /// <summary>
        /// Holds any boxed value or null; GetARecord stores ToString results here, while SaveData
        /// skips null and writes only char, int, string, bool or DateTime.
        /// </summary>
        object _content;
        public TwinEle(string name, object content)
        {
            _name = name;
            _content = content;
        }
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public object content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
    }
}
