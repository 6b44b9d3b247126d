/*
 * Splits lists of URL strings by substring or file type: by a directory text, by a host text into
 * internal and external links, and by whether a link looks like a page. Each method keeps list
 * order and returns null for a null list. Elements must be strings, or the cast throws.
 */
using System;
using System.Collections;

namespace SpiderLib
{
	public class LinkFilter
	{
		public LinkFilter()
		{
		}

		/// <summary>
		/// Plain substring test, so host a.com also matches b.a.com or any URL containing that
		/// text; a null str counts as not contained.
		/// </summary>
		private bool ContainDir( string str , string dir )
		{
			if(str == null)
				return false ;
			else if(str.IndexOf(dir) != -1)			
				return true ;
			{
				return false ;
			}
		}

		/// <summary>
		/// Unlike HtmlPage's version, a name with an unrecognised extension counts as a non-page
		/// here.
		/// </summary>
		public bool IsHtmllLink( string filename )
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
			else
				return false ;
		}

		public ArrayList GetLinksFromDir( ArrayList links , string directory )
		{
			if(links == null)
				return null ;
			else
			{
				ArrayList links_new = new ArrayList() ;
				string link;
				for(int i = 0 ; i<links.Count ; i++)
				{
					link = (string)links[i] ;
					if(ContainDir( link , directory ))					
						links_new.Add( link) ;
				}
				return links_new ;
			}
		}

		/// <summary>
		/// filter the links according to whether they are in the stations
		/// </summary>
		public void FilterByStation( ArrayList links , string stationHost , out ArrayList internalLinks , out ArrayList externalLinks)
		{
			if (links == null)
			{
				internalLinks = null ;
				externalLinks = null ;
			}
			else 
			{
				string link ;
				ArrayList _internalLinks = new ArrayList(); 
				ArrayList _externalLinks	= new ArrayList();

				// Each link goes into exactly one of the two lists.
				for(int i = 0 ; i<links.Count ; i++)
				{
					link = (string)links[i] ;
					if(ContainDir( link , stationHost ))					
						_internalLinks.Add( link) ;
					else
						_externalLinks.Add( link );					
				}
				internalLinks = 	_internalLinks ;
				externalLinks = 	_externalLinks ;
			}
		}

		/// <summary>
		/// filter the links according to whether they are HTML
		/// </summary>
		public void FileterLinkByType( ArrayList links , out ArrayList htmlLinks , out ArrayList nonHtmlLinks)
		{
			if(links == null)
			{
				htmlLinks = null;
				nonHtmlLinks = null ;
			}
			else
			{
				string link;
				ArrayList _htmlLinks = new ArrayList();
				ArrayList _nonHtmlLinks = new ArrayList();
				
				for(int i = 0 ; i<links.Count ; i++)
				{
					link = (string)links[i] ;
					if(IsHtmllLink(link))					
						_htmlLinks.Add( link );
					else
						_nonHtmlLinks.Add( link );
				}
				htmlLinks = _htmlLinks ;
				nonHtmlLinks = _nonHtmlLinks ;
			}
		}
	}
}
