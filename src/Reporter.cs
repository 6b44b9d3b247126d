/*
 * Holds a worker's status, its name and its finished, unfinished and failed link lists. The lists
 * start null and are set only by callers.
 */
using System.Collections;

namespace SpiderLib
{
	public class Reporter
	{
		string _workerStatus ;
		string _workerName ;
		ArrayList _finishedLinks ;
		ArrayList _unfinishedLinks ;
		ArrayList _failedLinks ;

		public Reporter()
		{
		}

		public string workerSatus
		{
			get{ return _workerStatus ;}
			set{ _workerStatus = value ;}
		}

		public string workerName 
		{
			get{ return _workerName ;}
			set{ _workerName = value ;}
		}

		public ArrayList finishedLinks
		{
			get{ return _finishedLinks;}
			set{ _finishedLinks = value;}
		}

		public ArrayList unfinishedLinks
		{
			get{ return _unfinishedLinks;}
			set{ _unfinishedLinks = value;}
		}

		public ArrayList failedLinks
		{
			get{ return _failedLinks;}
			set{ _failedLinks = value;}
		}
	}
}
