using System;
using System.Data.SqlClient ;

namespace SpiderLib.SqlWorker 
{
	/// <summary>
	/// this class is used for holding the connection of Sql Server
	/// </summary>
	public class SqlConn
	{
		//member variables

		//the server name is used to something else
		private static string _serverName ;
		/// <summary>
		/// All state is static, so one connection is shared by the whole process.
		/// </summary>
		public static SqlConnection sqlCon ;
		private static bool _connected = false ;

		//functions

		public SqlConn()
		{
		}

		//properties

		public string serverName 
		{
			get { return _serverName ;}
		}

		public static bool connected
		{
			get { return _connected ;}
		}

		public static void GetServerName(string serverName) 
		{
			// Stores the name only; GetConnection takes its own server argument.
			_serverName = serverName ;
		}

		/// <summary>
		/// connect to Sql Server
		/// </summary>
		public static void GetConnection( string userID , string password , string databaseName , string serverName)
		{
			string str ;
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder() ;
			// The builder rejects null values, so nulls become "".
			builder.UserID = userID ?? "" ;
			builder.Password = password ?? "" ;
			builder.InitialCatalog = databaseName ?? "" ;
			builder.DataSource = serverName ?? "" ;
			str = builder.ConnectionString ;
			try 
			{
				// A failed open leaves _connected false with the unopened connection kept in
				// sqlCon. The exception is not passed on.
				sqlCon = new SqlConnection( str ) ;
				sqlCon.Open() ;
				_connected = true ;
			}
			catch(Exception)
			{
				_connected = false ;
			}
		}

		/// <summary>
		/// close the connection of Sql Server
		/// </summary>
		public static void CloseConnection() 
		{
			// Works before any GetConnection and always marks the state as disconnected.
			if(sqlCon != null)
				sqlCon.Close() ;
			_connected = false ;
		}

		
	}
}
