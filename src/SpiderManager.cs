using SpiderLib;
using System.Collections;
using System.Threading;
using System.IO ;

namespace SpiderLib {
	/// <summary>
	/// manage a task and wake up worker for executing the task
	/// </summary>
	public class SpiderManager
	{
		TaskReader _tr ;
		LinkManager _lm ;
		Reporter _rp ;
		InfoRecd _infRec ;
		SpiderWorker[] _sw ;
		int _taskID ;
		int _workerNum ;
		Thread[] _threads ;
		string _status ;
		bool _recordInfo ;

		public SpiderManager()
		{
			Init() ;
		}

		#region properties

		public TaskInformation taskInfo
		{
			get { return _tr.taskInfo ; }
		}

		public SpiderPlan spiderPlan
		{
			get{ return _tr.spiderPlan ; }
		}

		public StartPosList startPosList
		{
			get { return _tr.startList ; }
		}

		public string status 
		{
			get { return _status ; }
		}

		public bool recordInfo
		{
			get{ return _recordInfo ; }
			set{ _recordInfo = value ;}
		}

		#endregion

		/// <summary>
		/// initiate our member variables
		/// </summary>
		private void Init() 
		{
			_tr = new TaskReader() ;
			_rp = new Reporter() ;			
			_lm = new LinkManager( _rp ) ;
			_workerNum = 0 ;
		}

		/// <summary>
		/// used for setting the task ID
		/// </summary>
		/// <param name="id"></param>
		public void SetTaskID( int id )
		{
			_taskID = id;
		}

		/// <summary>
		/// used for loading a task to memory
		/// </summary>
		public void LoadTask() 
		{
			// SetTaskID must be called first. Otherwise the task with id 0 is imported.
			_tr.ImportTask( _taskID );
			_lm.ImportUrls( _tr.startList.startUrls );
			// recordInfo must be set before LoadTask. Otherwise _infRec stays null and workers
			// receive null.
			if(_recordInfo)
			{
				_infRec = new InfoRecd() ;
				_infRec.link = new LinkEle() ;
				_infRec.page = new PageInfo() ; 
			}
		}

		/// <summary>
		/// used for altering the download urls
		/// </summary>
		/// <param name="urls"></param>
		public void ImportCutomizedUrls( ArrayList urls )
		{
			_lm.Clear() ;
			_lm.ImportUrls( urls ) ;
		}

		/// <summary>
		/// used for altering the download directory
		/// </summary>
		/// <param name="urls"></param>
		public void ImportDirUrls( ArrayList urls )
		{
			_lm.Clear() ;
			_lm.ImportUrls( urls ) ;
		}

		/// <summary>
		/// execute our task
		/// </summary>
		public void ExecuteTask() 
		{
			//set status
			_status = "Executing" ;
			
			//get into targetDirectory
			if( !Directory.Exists(taskInfo.targetPos) )
				 Directory.CreateDirectory(taskInfo.targetPos);
			// Sets the process-wide current directory, so the workers' relative save paths land
			// under the target. It affects every thread in the process.
			Directory.SetCurrentDirectory( taskInfo.targetPos ) ;

			//create and start worker
			_workerNum = _tr.taskInfo.threadNum ;
			_threads = new Thread[_workerNum];
			_sw = new SpiderWorker[_workerNum] ;
			int i;
			for( i = 0 ; i< _workerNum ; i++)
			{
				_sw[i] = new SpiderWorker(taskInfo , _lm , _rp , _infRec ) ;
				_threads[i] = new Thread(new ThreadStart(_sw[i].Download));
				_threads[i].Name = "thread" + i ;
			}
			for(i = 0 ; i < _workerNum ; i++)
				_threads[i].Start() ;
		}

		/// <summary>
		/// stop the task and return to the initial status
		/// </summary>
		public void StopTask()
		{
			_status = "stop" ;
			// Abort stops workers wherever they are. It throws PlatformNotSupportedException on
			// .NET Core and later. Before ExecuteTask, _workerNum is 0 and nothing runs.
			for( int i = 0 ; i<_workerNum ; i++)
				_threads[i].Abort() ;
		}

		/// <summary>
		/// pause the task, and wake up it by calling StartTask() 
		/// </summary>
		public void PauseTask()
		{
			_status = "pause";
			// Only sets a flag on the link manager. The threads keep running.
			_lm.paused = true ;
		}

		/// <summary>
		/// resume the paused task 
		/// </summary>
		public void StartTask()
		{
			_status = "Executing" ; 
			_lm.paused = false ;
		}

		/// <summary>
		/// this function is temporarily useless
		/// </summary>
		public void RestartTask()
		{
			_status = "Executing" ;
				
		}
	}
}
