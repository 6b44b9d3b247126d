/*
 * Fetches one web page, extracts its title, visible text, href links and src resources with
 * regular expressions, and saves a local copy whose references point at local files. A caller
 * loads the source with one of the LoadDocument overloads, then calls Parse, which fills the link
 * list, src list, title, text, save path and relative-directory state that DownloadPage and
 * DownloadFiles read. Before Parse runs, those lists are null. GetSavePos maps URLs to relative
 * local paths, and ProcessURL resolves relative references against the page's base URL. Errors
 * while loading, parsing or downloading files are caught and reported as false.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Net;
using System.Security.Principal;

 
namespace SpiderLib
{
	public class HtmlPage
	{
		string _url;
		/// <summary>
		/// Starts equal to the constructor URL and is replaced by a meta-refresh target in
		/// LoadDocument(int). Links and srcs are resolved against it, while _url drives the save
		/// path.
		/// </summary>
		string _baseUrl;
		string _title;
		string _savePos;
		string _text;
		string _sourceCode;
		string _fileName;
		/// <summary>
		/// Folder part of _savePos, created before the page is written.
		/// </summary>
		string _path;
		/// <summary>
		/// String of ../ segments from GetDir, prefixed to rewritten references so they resolve
		/// from this page's folder.
		/// </summary>
		string _dir;
		string _status;
		string _currentPath;

		/// <summary>
		/// Holds LinkEle items in document order, from FetchLinks.
		/// </summary>
		System.Collections.ArrayList _links;
		/// <summary>
		/// Holds SrcEle items in document order, from FetchSrcs.
		/// </summary>
		System.Collections.ArrayList _srcs;
		System.Collections.ArrayList _originLinks;
		System.Collections.ArrayList _originSrcs;
		WebClient _wc;
		/// <summary>
		/// Scratch element; a new instance is created for each match, so list entries never share
		/// an object.
		/// </summary>
		LinkEle _linkEle;
		SrcEle _srcEle;

		/// <summary>
		/// Response metadata, filled only by LoadDocument(int); dlDate and dlTime record the local
		/// time the load finished.
		/// </summary>
		long _length;
		string _lastUpdateDate;
		string _lastUpdateTime;
		string _type;
		string _dlDate;
		string _dlTime;

		public HtmlPage()
		{
			_originLinks = new System.Collections.ArrayList();
			_originSrcs = new System.Collections.ArrayList();
			_wc = new WebClient();
		}

		public HtmlPage (string url)
		{
			_url = url;
			_baseUrl = url;
			_originLinks = new System.Collections.ArrayList();
			_originSrcs = new System.Collections.ArrayList();
			_wc = new WebClient();
		}

		~HtmlPage()
		{
			_wc.Dispose();
		}

		#region properties
		/// <summary>
		/// Setting url does not change _baseUrl, so loading still uses the constructor URL while
		/// Parse derives the save path from the new value.
		/// </summary>
		public string url 
		{
			get{ return _url;}
			set{ _url=value;}
		}

		public string baseUrl
		{
			get{ return _baseUrl;}
		}

		public string dir
		{
			get{ return _dir;}
		}

		public string title 
		{
			get{ return _title;}
			set{ _title=value;}
		}		
		
		public System.Collections.ArrayList links
		{
			get{ return _links;}
		}

		public System.Collections.ArrayList srcs
		{
			get{ return _srcs;}
		}

		public string text
		{
			get{ return _text;}
		}

		public string sourceCode
		{
			get{ return _sourceCode;}
		}

		public string fileName
		{
			get { return _fileName;}
		}

		public string status
		{
			get{ return _status;}
		}

		public string savePos
		{
			get{ return _savePos;}
			set{ _savePos = value;}
		}
		
		public long fileSize
		{
			get{ return _length;}
		}

		public string lastUpdateDate
		{
			get{ return _lastUpdateDate;}
		}

		public string lastUpdateTime
		{
			get{ return _lastUpdateTime;}
		}

		public string fileType
		{
			get{ return _type;}
		}

		public string dlDate
		{
			get{ return _dlDate;}
		}

		public string dlTime
		{
			get{ return _dlTime;}
		}

		#endregion

		#region function implement

		/// <summary>
		/// used for detect an url from meta tag 
		/// </summary>
		/// <param name="sCode"></param>
		/// <returns></returns>
		private string AutoDirectStr(string sCode)
		{
			string texttmp = sCode ;
			if( texttmp == null )
			{
				return string.Empty ;
			}
			// Dot does not cross newlines, and the greedy parts take the last url= on a line and
			// capture up to the last '>' or full-width '＞' before any '<'. For
			// content="0;url=next.htm"> the capture is next.htm followed by a quote, which
			// ProcessURL strips.
			Regex re = new Regex(@"<meta.+content=.+url=(?<url>[^<]+)(>|＞)" , RegexOptions.IgnoreCase);
			// Value is empty when nothing matches, so an empty result means no redirect.
			texttmp = re.Match( texttmp ).Groups["url"].Value ;
			if( texttmp != "" )
			{
				texttmp = ProcessURL( texttmp , _url ) ;
			}
			return texttmp ;
		}

		/// <summary>
		/// check whether a link is html link or not by simple way
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		private bool IsHtmllLink(string filename)
		{
			if( 
				filename.EndsWith(".html") || 
				filename.EndsWith(".shtml") ||
				filename.EndsWith(".htm")  || 
				filename.EndsWith(".com")  || 
				filename.EndsWith(".cgi")  ||
				filename.EndsWith(".asp")  || 
				filename.EndsWith(".aspx") ||
				filename.EndsWith(".txt")  ||
				filename.EndsWith("/")
				)
				return true ;
			else if(filename.LastIndexOf('/') > filename.LastIndexOf('.'))
				return true ;
			else if(!this.IsFileFormat(filename))
				return true;
			else
				return false ;
		}

		private string ProcessURL(string sInput , string sURL)
		{
			string input = sInput;
			string url = sURL;
			if(		
				url.EndsWith(".html") ||
				url.EndsWith(".php") ||
				url.EndsWith(".shtml") ||
				url.EndsWith(".htm")  ||
				url.EndsWith(".cgi")  ||
				url.EndsWith(".asp")  ||
				url.EndsWith(".jsp")  ||
				url.EndsWith(".aspx")
				)
				url = GetFilePath(url);

			int i = input.LastIndexOf("http://");
			if( i > 0)
				input = input.Remove(0,i) ;
			// Only relative values are joined to the base; absolute http or https values get just
			// the trimming below.
			if (input.IndexOf("http://") < 0 && input.IndexOf("https://") < 0)
				{
					if (input.StartsWith("../")) 
						{
							int n = url.LastIndexOf("/");

							// Each ../ removes three characters from the input and the last
							// segment from the base.
							do 
							{
								input = input.Remove(0, 3);
								url = url.Substring(0, n);
								n = url.LastIndexOf("/");
							}while(input.StartsWith("../"));
						}

					if( !input.StartsWith("/") && !url.EndsWith("/"))
						input = url + "/" + input;
					else if( input.StartsWith("/") && url.EndsWith("/") )
						input = url.Substring( 0 , url.Length-1 ) + input ;
					else
						input = url + input;
				}

			// The test j > 0 leaves a '>' at position 0 in place.
			int j = input.IndexOf(">");
			if( j > 0)
				input = input.Substring(0 , j) ;

			input = input.Replace( "'" , "");
			input = input.Replace( "\"" , "");
			return input;
		}

		/// <summary>
		/// Creates the folder of a relative save path, returning false on null input or any
		/// directory error; a.com/x/p.gif creates a.com/x.
		/// </summary>
		private bool CreatePath( string fileName )
		{
			if( fileName == null )
				return false ;
			string path = GetFilePath(fileName) ;
			if( path == null )
				return false ;
			else
			{
				try
				{
					if (!Directory.Exists(path))
						Directory.CreateDirectory( path ) ;
					return true ;
				}
				catch
				{
					return false ;
				}
			}
		}

		/// <summary>
		/// Strips trailing slashes, or drops the final segment when it contains a dot after the
		/// last '/'; a.com/x is returned unchanged.
		/// </summary>
		private string GetFilePath(string parentLink)
		{
			if(parentLink.EndsWith("/"))
				return parentLink.TrimEnd(new char[]{'/'}) ;
			else if(parentLink.LastIndexOf('/') > 0 && parentLink.LastIndexOf('.') > parentLink.LastIndexOf('/'))
				return parentLink.Substring(0 , parentLink.LastIndexOf('/')) ;
			else
				return parentLink;
		}

		/// <summary>
		/// Saves one resource to the relative path from GetSavePos, under the current directory. An
		/// existing file counts as done, so each path is fetched once.
		/// </summary>
		private bool DownloadFile( string url )
		{
			//get the save position from url
			string fileName = GetSavePos( url ) ;
			if( File.Exists( fileName ) )
				return true ;
			else if( !CreatePath( fileName ) )
				return false ;
			
			//download the file over http
			try
			{
				// Copies the body in 1 KB chunks until Read returns 0; any network or IO exception
				// returns false.
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create( url );
				using( HttpWebResponse res = (HttpWebResponse)req.GetResponse() )
				{
					if( req.HaveResponse )
					{
						byte[] bs = new byte[1024] ;
						int len = 0 ;
						System.IO.Stream os = res.GetResponseStream() ;
						using( System.IO.FileStream fs = new FileStream( fileName , FileMode.Create ) )
						{
							do 
							{
								len = os.Read( bs , 0 , bs.Length ) ;
								if( len > 0)
									fs.Write( bs , 0 , len ) ;
							}while(len > 0);
						}
						return true;
					}
					return false ;
				}
			}
			catch(Exception)
			{
				return false ;
			}
		}

		private string ExtNameLink( string url )
		{
			string tmpUrl = url.Trim() ;
			if(!IsHtmllLink(tmpUrl)) 
			{
				return null ;
			}
			else 
			{
				if( tmpUrl.LastIndexOf('/') > tmpUrl.LastIndexOf('.') )
				{
					if(tmpUrl.EndsWith("/"))		
						tmpUrl += "index.htm" ;			
					else	
						tmpUrl += "/index.htm" ;			
				}
				else if(
						tmpUrl.EndsWith(".html") ||
						tmpUrl.EndsWith(".php") ||
						tmpUrl.EndsWith(".shtml") ||
						tmpUrl.EndsWith(".htm")  ||
						tmpUrl.EndsWith(".cgi")  ||
						tmpUrl.EndsWith(".asp")  ||
						tmpUrl.EndsWith(".jsp")  ||
						tmpUrl.EndsWith(".aspx")
						);
				else					
					tmpUrl += "/index.htm" ;
				return tmpUrl ;
			}
		}

		/// <summary>
		/// Stores and returns the text of the first title element, or an empty string when none
		/// matches; a title containing '&lt;' does not match.
		/// </summary>
		private string FetchTitle()
		{
			if (_sourceCode == null)
				return "Null Page";

			_title =
				Regex.Match(
				_sourceCode,
				"<title>(?<title>[^<]+)</title>"
				, RegexOptions.IgnoreCase
				).Groups["title"].ToString();
			return _title;
		}

		private System.Collections.ArrayList FetchLinks()
		{
			if (_sourceCode == null)
				return null ;

			System.Collections.ArrayList linkSet = new System.Collections.ArrayList();

			string linkTxt;
			int tmpi;

			//match <a href together
			Match m = Regex.Match(
				_sourceCode,
				@"href\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))",
				RegexOptions.IgnoreCase
				);
			while(m.Success)
			{
				_linkEle = new LinkEle();
				// Group 1 is either a double-quoted value or the next run of non-space characters,
				// so single-quoted or unquoted values can carry a '>', a space or '<', which the
				// splits below cut off.
				linkTxt = m.Groups[1].ToString();
				//get rid of strings behind tags

				if (linkTxt.IndexOf(">") != -1)
					linkTxt = Convert.ToString(linkTxt.Split('>').GetValue(0));
				if (linkTxt.IndexOf(" ") != -1)
					linkTxt = Convert.ToString(linkTxt.Split(' ').GetValue(0));
				if (linkTxt.IndexOf("<") != -1)
					linkTxt = Convert.ToString(linkTxt.Split('<').GetValue(0));

				// Keeps the trimmed raw text, because DownloadPage searches the source for it.
				_linkEle.originlink = linkTxt ;
				_linkEle.link = ProcessURL(linkTxt, _baseUrl);
				linkSet.Add(_linkEle);
				m = m.NextMatch();
			}

			//store the links
			System.IO.StreamWriter sw = new StreamWriter(Stream.Null);
			for(tmpi=0;tmpi<linkSet.Count;tmpi++)
			{
				LinkEle ele = (LinkEle)linkSet[tmpi] ;
				sw.WriteLine(ele.link);
			}
			sw.Close();

			return linkSet;
		}

		private string GetSavePos( string url )
		{
			string savePos = url ;
			int i = savePos.LastIndexOf("http://");
			if( i > 0)
				savePos = savePos.Remove(0,i);
			savePos = savePos.Remove(0,7);
			string[] strtmp = new string[] {":", ";", "?"};
			foreach(string str in strtmp)
				savePos = savePos.Replace( str , "");
			savePos = RemoveDotSegments( savePos );
			while(savePos.StartsWith("/"))
				savePos = savePos.Remove(0,1);
			return savePos;
		}

		/// <summary>
		/// Backslashes become '/', and segments made only of dots and spaces are dropped rather
		/// than resolved against their parent. Empty segments are kept, so double slashes survive.
		/// </summary>
		private static string RemoveDotSegments( string path )
		{
			string[] parts = path.Replace('\\', '/').Split('/');
			System.Collections.ArrayList kept = new System.Collections.ArrayList();
			foreach(string part in parts)
				if( part.Length == 0 || part.Trim('.', ' ').Length > 0 )
					kept.Add(part);
			return string.Join("/", (string[])kept.ToArray(typeof(string)));
		}

		/// <summary>
		/// Builds one ../ per '/' in savePos, so a.com/x/index.htm gives ../../, leading from the
		/// page's folder back to the save root.
		/// </summary>
		private string GetDir()
		{
			string tmpStr = "";
			if( savePos != null)
			{
				while(_savePos.EndsWith("/"))
					_savePos.Remove(savePos.Length-1,1);
				int i = savePos.Split('/').Length - 1;				
				if( tmpStr != savePos)
					for( int j = 0 ; j < i ; j++)
						tmpStr = "../" + tmpStr;
			}
			return tmpStr;
		}

		/// <summary>
		/// Collects src values as SrcEle entries, keeping only those whose suffix IsFileFormat
		/// recognises.
		/// </summary>
		private System.Collections.ArrayList FetchSrcs()
		{
			if(_sourceCode == null)
				return null ;

			System.Collections.ArrayList srcSet = new System.Collections.ArrayList();
			string srcTxt;
			
			//match src attributes
			Match m = Regex.Match(
				_sourceCode, 
				@"src\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))", 
				RegexOptions.Singleline | RegexOptions.IgnoreCase );
			while (m.Success)
			{
				_srcEle = new SrcEle();
				srcTxt = m.Groups[1].ToString();
				//get rid of strings behind tags
				srcTxt = Convert.ToString(srcTxt.Split('?').GetValue(0));
				if(srcTxt.IndexOf(">") > 0)
					srcTxt = srcTxt.Substring(0,srcTxt.IndexOf(">"));
				// Skips matches that are not known file types. The loop ends on a file-type value
				// or when matches run out, which also ends the outer loop. Values reached by
				// skipping are not cut at '?'.
				while(!IsFileFormat(srcTxt) && m.Success)
				{
				  m = m.NextMatch() ;
				  srcTxt = m.Groups[1].ToString();
				  if(srcTxt.IndexOf(">") > 0)
						srcTxt = srcTxt.Substring(0,srcTxt.IndexOf(">"));
				}
				if( m.Success)
				{
					if (srcTxt.IndexOf(" ") != -1)
						srcTxt = Convert.ToString(srcTxt.Split(' ').GetValue(0));
					if (srcTxt.IndexOf("<") != -1)
						srcTxt = Convert.ToString(srcTxt.Split('<').GetValue(0));
					_srcEle.originSrc = srcTxt;
					srcTxt = ProcessURL(srcTxt, _baseUrl) ;
					_srcEle.src = srcTxt ;
					srcSet.Add(_srcEle);
					m = m.NextMatch();
				}
			}

			//store the srcs
			System.IO.StreamWriter sw = new StreamWriter(Stream.Null);
			for(int tmpi=0;tmpi<srcSet.Count;tmpi++)
			{
				SrcEle ele = (SrcEle)srcSet[tmpi] ;
				sw.WriteLine(ele.src);
			}
			sw.Close();
			return srcSet;
		}

		/// <summary>
		/// Case-insensitive suffix test against a fixed list of extensions. The name must be longer
		/// than the extension, so ".gif" alone is false, as is an empty string.
		/// </summary>
		private bool IsFileFormat( string sURL )
		{
			if( sURL == "")
				return false ;
			string[] fileTypes = new string[]{ ".gif", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff", ".xbm", ".fif", ".png", ".jpe", 
												  ".psd", ".psp", ".wmf",   //图片
												  ".ico", ".cur", ".ani", ".swf", ".avi", ".mov", ".mpg", ".mpeg", ".fli", ".flc",
												  ".viv", ".mpe", ".wml",".swf", ".rm", //影像
												  ".mp3", ".mp2", ".wav", ".mid", ".au", ".aif", ".pcm", ".vox", ".riff", ".snd",
												  ".midi", ".ram", ".aiff", //声音
												  ".pdf", ".doc", ".txt", ".text", ".xls" //文档
											 };
			foreach (string str in fileTypes)
				if( sURL.Length > str.Length )
				{
					string strtmp = sURL.Substring(sURL.Length-str.Length ,  str.Length ).ToLower();
					if(strtmp == str)
						return true ;
				}
			return false ;
		}

		/// <summary>
		/// Returns the text of the first body element, or an empty string when there is none,
		/// because Convert.ToString gives the empty match value.
		/// </summary>
		private string FetchText()
		{
			if (_sourceCode == null)
				return null;

			string html = Convert.ToString(Regex.Match(
				_sourceCode, 
				"<body.+?</body>" ,
				RegexOptions.Singleline | RegexOptions.IgnoreCase
				));

			//scripts are removed first,for <[^>]*> can't deal with consecutive tags
			 html = Regex.Replace( html , "<script[^>]*?>.*?</script>" , "", RegexOptions.Singleline | RegexOptions.IgnoreCase) ;

			 // Script blocks are already gone, so removing every tag here leaves only text.
			 html = Regex.Replace( html ,
				 "<[^>]*>", "") ;

			// Only the listed entities become spaces; any others stay as written.
			html = Regex.Replace(html,
				@"&(copy|#169);|&(quot|#34);|&(amp|#38);|&(lt|#60);|&(gt|#62);|&(nbsp|#160);|&(iexcl|#161);|&(cent|#162);|&(pound|#163);|&middot;"
				," " );

			html = html.Replace("\t"," ");
			html = Regex.Replace( html , "([\r\n])+" , " ") ;
			// After tabs and line breaks become spaces, runs of whitespace collapse to one space.
			html = Regex.Replace(html, @"\s\s+", @" ");

			return html.Trim();
		}

		#endregion

		/// <summary>
		/// download all the files in _srcs
		/// </summary>
		public void DownloadFiles()
		{
			// Needs Parse first. Each download's result is ignored, so a failure does not stop the
			// loop.
			for(int index = 0 ; index<_srcs.Count ; index++)
			{
				SrcEle src = (SrcEle)_srcs[index] ;
				DownloadFile(src.src) ;
			}
		}

		/// <summary>
		/// download the page by its link and the corresponding file
		/// </summary>
		public  void DownloadPage()
		{

			// Rewrites the parsed source so links and srcs point at local copies, then writes it
			// to _savePos. Each search starts after the previous hit, which relies on _links and
			// _srcs being in document order.
			string message = _sourceCode;

			//change the href
			int offset = 0 ;
			int srcOffset = 0 ;
			for(int i=0;i<_links.Count;i++)
			{
				LinkEle ele = (LinkEle)_links[i] ;
				string originLink = ele.originlink ;
				// A bare "/" value is too common to search for, so the search looks for href=/ and
				// then moves 5 characters forward to the '/' itself.
				if(originLink == "/") 
				{
					originLink = "href=/" ;
					//banking for a single '/' indicating the root ,as 'http://www.***.com/'
					offset = message.IndexOf(originLink , offset + 1);
					if(offset != -1)
						offset += 5;
				}
				else 
					offset = message.IndexOf(originLink , offset + 1);

				if(offset != -1)
				{
					// The marker limits the Replace to this one occurrence of the raw value; for
					// non-page links it is removed and the raw value stays.
					message = message.Insert(offset , "ChangeHere") ;
					string link = ele.link  ;
					if(link.IndexOf(">") > 0)
						link = link.Substring( 0, link.IndexOf(">") );
					// Drops the query and applies the same ExtNameLink and GetSavePos steps Parse
					// uses, giving the path a page at that URL would be saved under.
					link = Convert.ToString(link.Split('?').GetValue(0));
					link = ExtNameLink(link);
					if(link != null)					
					{
						link = GetSavePos( link ) ;
						link = _dir + link ;
						message = message.Replace("ChangeHere" + ele.originlink , link) ;
					}
					else
						message = message.Replace("ChangeHere" , "") ;
				}
			}

			for(int i2 =0 ; i2 < srcs.Count ; i2++)
			{
				SrcEle ele = (SrcEle)srcs[i2] ;
				// Uses its own offset, independent of the href pass, and applies the same marker
				// technique.
				srcOffset = message.IndexOf(ele.originSrc , srcOffset + 1);
				if(srcOffset != -1)
				{
					message = message.Insert(srcOffset , "ChangeHere") ;
					string src = GetSavePos( ele.src );
					src =  _dir + src ;
					message = message.Replace("ChangeHere" + ele.originSrc , src );
				}
			}

			// remove the base tag
			Match baseTag = Regex.Match(message, @"<base\b", RegexOptions.IgnoreCase);
			// basei is one past the '<' of "<base". The left walk stops at that '<' and the right
			// walk at the first '>', so the whole tag is removed and relative references no longer
			// resolve against the original site.
			int basei = baseTag.Index + 1;
			if(baseTag.Success)
			{
				
				int leftIndex = -1 ;
				int rightIndex = 0 ;
				int lefti = 1 ;
				int righti = 1 ;

				while(leftIndex == -1)
					if(message[basei-lefti] != '<')
						lefti++;
					else
						leftIndex = basei-lefti;

				while(rightIndex == 0)
					if(message[basei+righti] != '>')
						righti++;
					else
						rightIndex = basei+righti;

				message = message.Remove(leftIndex , rightIndex-leftIndex+1) ;
			}

			// Replace link text
			message = message.Replace( "http://" , "");

			// _path is relative to the current directory, the same root DownloadFile uses.
			if(!Directory.Exists(_path))
				Directory.CreateDirectory(_path) ;

			// Writes with Encoding.Default, the same encoding used to read the page.
			StreamWriter sw = new StreamWriter( _savePos , false , System.Text.Encoding.Default ) ;
			sw.Write( message );
			sw.Close() ;
		}

		/// <summary>
		/// load the text of a page into _sourceCode
		/// </summary>
		public bool LoadDocument()
		{
			// Decodes with the system default encoding regardless of any charset the server sends;
			// on failure it returns false and leaves _sourceCode as it was.
			try
			{
				WebClient wc = new WebClient();
				_sourceCode = Encoding.Default.GetString(wc.DownloadData( _baseUrl));
				wc.Dispose() ;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// load the text of a page into _sourceCode by a more complicated way
		/// </summary>
		public bool LoadDocument(int way)
		{
			try
			{
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create( _baseUrl );
				using( HttpWebResponse res = (HttpWebResponse)req.GetResponse() )
				{
					// ContentLength is -1 when the response has no length header.
					_length = res.ContentLength ;
					_type = res.ContentType ;
					_lastUpdateDate = res.LastModified.Date.ToShortDateString() ;
					_lastUpdateTime = res.LastModified.TimeOfDay.ToString() ;

					System.IO.StreamReader sr = new StreamReader( res.GetResponseStream(), Encoding.Default ) ;
					_sourceCode = sr.ReadToEnd() ;
					// Follows one meta refresh. _baseUrl stays at the target, so links resolve
					// there, and the plain overload reloads the source without redirect metadata.
					string tmpstr = AutoDirectStr(_sourceCode) ;
					if( tmpstr != "" )
					{
						_baseUrl = tmpstr ;
						LoadDocument();
					}
					sr.Close() ;
				}

				_dlDate =  DateTime.Now.Date.ToShortDateString() ;
				_dlTime = DateTime.Now.TimeOfDay.ToString() ;

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// parse the page and get links and files from it
		/// </summary>
		public bool Parse()
		{
			// Order matters: _path and GetDir need _savePos, and _sourceCode must already be
			// loaded or the lists come back null. Any exception returns false with _status still
			// "Parsing"; for example, a non-page _url makes ExtNameLink return null and GetSavePos
			// throw.
			_status = "Parsing" ;
			try
			{
				_savePos = GetSavePos( ExtNameLink(_url) ) ;
				_path = GetFilePath( _savePos ) ;
				_links = FetchLinks();
				_srcs = FetchSrcs();
				_title = FetchTitle();
				_text = FetchText();
				_dir = GetDir() ;
				return true ;
			}
			catch(Exception)
			{
				return false ;
			}
		}
	}
}
