/*
 * Wraps SQL Server access through ADO.NET: SqlDbManager reads rows, a single column, one record as
 * name/value pairs and the largest id, and inserts or updates rows through SqlDataAdapter with
 * SqlCommandBuilder. OpenConnection must run first because it stores the connection string every
 * method uses. Most methods open their own SqlConnection per call and close it in finally, while
 * GetSelectedData, GetSelectedTable and CloseConnection share the _sqlCon field. GetSelectedData
 * returns an SqlManagedDataTable that keeps the adapter and connection, so its UpDate can write
 * edits to the filled table back later.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Threading;
namespace SpiderLib
{
	/// <summary>
	/// 数据库操作接口,提供了数据库最基本的行为
	/// </summary>
	public interface IDbManager
	{
		/// <summary>
		/// 提供对数据库管理者的访问接口
		/// </summary>
		IDbManager Instance{get ;}

		/// <summary>
		/// 获取数据库的最大id
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		int GetMaxId(string tableName);

		/// <summary>
		/// 执行数据库命令
		/// </summary>
		/// <param name="strCmd"></param>
		/// <returns></returns>
		int ExecuteCommand(string strCmd);


		/// <summary>
		/// 
		/// </summary>
		/// <param name="strCmd">例如"SELECT * FROM blockInfo"</param>
		/// <param name="tableName">数据库的表名</param>
		/// <returns></returns>
		IManagedData GetSelectedData(string strCmd, string tableName);
	
		/// <summary>
		/// 
		/// </summary>
		/// <param name="conStr">连接数据库的字符参数</param>
		void OpenConnection(string conStr);

		/// <summary>
		/// 关闭连接
		/// </summary>
		void CloseConnection();
	}

	/// <summary>
	/// 数据库命令执行的适配器可以在内部接受DataSet实例
	/// </summary>
	public interface IManagedData
	{
		/// <summary>
		/// The name under which the rows were filled, which GetSelectedData takes from its caller
		/// and need not match the database table.
		/// </summary>
		string tableName{get;}
		DataTable table{get;}
		/// <summary>
		/// 保存数据
		/// </summary>
		void UpDate();
	}
	/// <summary>
	/// DbManager的摘要说明。
	/// </summary>
	public class SqlDbManager:IDbManager //实现数据库管理接口
	{
		/// <summary>
		/// 唯一实例
		/// </summary>
		private static IDbManager instance = new SqlDbManager();

		/// <summary>
		/// 数据管理实例列表，当访问实际资源时，大部分都存在耗时，使用实例列表可以提高效率
		/// </summary>
		private static ArrayList instanceList = new  ArrayList();

		/// <summary>
		/// 当前连接字符
		/// </summary>
		private string _conStr;

		/// <summary>
		/// 当前数据库连接
		/// </summary>
		private SqlConnection _sqlCon;

		/// <summary>
		/// 创建数据管理类实例
		/// </summary>
		public SqlDbManager(){}
	
		/// <summary>
		/// 提供对当前连接字符的访问
		/// </summary>
		public string connectionStr
		{
			// Null until OpenConnection has been called.
			get
			{
				return _conStr ;
			}
		}

		/// <summary>
		/// 关闭数据库连接
		/// </summary>
		public void CloseConnection()
		{
			// _sqlCon exists only after OpenConnection or GetSelectedTable, otherwise this throws
			// NullReferenceException; a closed connection is reopened by GetSelectedData or
			// GetSelectedTable.
			_sqlCon.Close() ;
		}


		/// <summary>
		/// GetOperableDataTable不同的是，不使用DataSet可以提高效率
		/// </summary>
		/// <param name="sqlCmd"></param>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public IManagedData GetSelectedData(string sqlCmd, string tableName)
		{
			// Uses the shared connection, opening it if needed, and leaves it open because the
			// returned SqlManagedDataTable holds it for later UpDate calls.
			SqlManagedDataTable oData = null;
			if(_sqlCon.State != ConnectionState.Open)
				_sqlCon.Open ();
			oData = new SqlManagedDataTable(_sqlCon);
			SqlCommand cmd = new SqlCommand(sqlCmd, _sqlCon);
			SqlDataAdapter adapter  = new SqlDataAdapter(cmd) ;
			oData.adapter = adapter ;
			oData.tableName = tableName ;
			DataSet ds = new DataSet() ;
			// Fill names the loaded table after tableName, which is what lets ds.Tables[tableName]
			// below find it.
			adapter.Fill (ds, tableName);
			adapter.Update(ds, tableName) ;
			oData.table = ds.Tables [tableName];
			return oData ;
		}
	
		/// <summary>
		/// 通过该属性，客户程序可以获得对当前唯一资源实例的访问
		/// </summary>
		public IDbManager Instance
		{
			// Every SqlDbManager returns the same static instance created when the class loads,
			// not this object; the public constructor still allows other instances, each with its
			// own connection string.
			get
			{
				return instance ;
			}
		}

		/// <summary>
		/// Does the same as CloseConnection.
		/// </summary>
		public void Close ()
		{
			_sqlCon.Close ();
		}


		/// <summary>
		/// 执行Select命令
		/// </summary>
		/// <param name="cmdText">Select命令</param>
		/// <returns>返回查询命令得到的结果集</returns>
		public  ArrayList GetSelectedTable(string cmdText)
		{
			
			// Rebuilds the shared connection from _conStr whenever it is missing or closed; a
			// connection left open by GetSelectedData is reused as it is.
			if (_sqlCon==null||_sqlCon.State==System.Data.ConnectionState.Closed) 
			{
				try
				{
					_sqlCon = new SqlConnection(_conStr);
					_sqlCon.Open();
				}
				catch(Exception e)
				{
					e.Source ="DbManager.GetSelectTable()";
					throw e;
				}
			}
			// Each row becomes an object[] in column order with DBNull for SQL NULL, e.g. two rows
			// of three columns give a list of two arrays of length 3; no rows give an empty list.
			ArrayList liRet = new ArrayList( );		//返回的记录集
			SqlDataReader redDr = null;				//记录获取器
			try
			{
				SqlCommand sqlCmd = new SqlCommand(cmdText, _sqlCon);
				redDr = sqlCmd.ExecuteReader() ;
				object[] values ;
				while (redDr.Read ())
				{
					values = new object[redDr.FieldCount] ;
					redDr.GetValues(values);
					liRet.Add(values);
				}
				
			}
			catch(Exception e)
			{
				e.Source ="DbManager.GetSelectedTable()";
				throw e;
			}
			finally
			{
				if (redDr != null)
					redDr.Close();
				// The shared connection is closed after every call, even one that GetSelectedData
				// had left open.
				_sqlCon.Close();
			}
			return liRet;
		}
        /// <summary>
        /// 获取数据库中目标表的记录最大id
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public  int GetMaxId(string tableName) 
		{
			// 得到Sql数据库连接
			SqlConnection sqlCon = null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.GetMaxId";
				throw e;
			}
			// Stays -1 for an empty table, since MAX(id) then returns one row holding NULL.
			int iRet = -1;							//返回的最大id
			// tableName goes into the SQL text as given, not as a parameter.
			string strCmd = "SELECT MAX(id) As id " +
				"FROM " + tableName;				//获取最大id的命令
			SqlCommand cmd = new SqlCommand(strCmd, sqlCon);
			SqlDataReader readObj = null;			// 获取记录集的读取器对象
			try
			{
				readObj = cmd.ExecuteReader( );
            
				// GetInt32 needs the id column to be a SQL int; other column types throw
				// InvalidCastException.
				if(readObj.Read() && !readObj.IsDBNull(0))
					iRet = readObj.GetInt32(0);
			}
			catch(Exception e)
			{
				e.Source = "WebAgent.DbManager.GetMaxId()";
				throw e;
			}
			finally
			{
				// 关闭记录获取器对象
				if (readObj != null)
					readObj.Close();
				// 断开Sql数据库连接
				sqlCon.Close();
			}
			return iRet;
		}
		/// <summary>
		/// 创建新的数据库连接、或者改变当前连接。
		/// </summary>
		/// <param name="conStr">连接的字符。</param>
		public  void OpenConnection(string conStr)
		{
        // The connection string is always replaced, but a SqlConnection is created and opened only
        // the first time; later calls keep the old _sqlCon, so per-call methods use the new string
        // while the shared connection keeps the first one until GetSelectedTable finds it closed
        // and rebuilds it.
        try
        {
            _conStr = conStr;
            if (_sqlCon == null)
            {
                _sqlCon = new SqlConnection(_conStr);
                _sqlCon.Open();
            }
        }
        catch(Exception e)
        {
            e.Source = "DbManager.OpenConnection()";
            throw e;
        }

        }
		/// <summary>
		/// 执行数据库命令,可以参数执行Insert,Update和delete命令。
		/// </summary>
		/// <param name="strCmd"></param>
		/// <returns>返回受影响的行数</returns>
		public  int  ExecuteCommand(string strCmd)
		{
			// 得到数据库连接
			SqlConnection sqlCon = null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ExecuteCommand()";
				throw e;
			}
			SqlCommand 	Cmd = new SqlCommand(strCmd);
			try
			{
				Cmd.Connection = sqlCon;
				Cmd.CommandText = strCmd;
				// Returns the affected row count, e.g. 3 for an UPDATE matching three rows, and -1
				// for statements such as CREATE TABLE.
				return Cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ExecuteCommand()";
				throw e;
			}
			finally
			{
				//清理资源
				Cmd.Dispose();
				Cmd = null;
				// 断开数据库
				sqlCon.Close();

			}
		}
	


		/// <summary>
		/// 执行sql命令，返回第一列的字符串值
		/// </summary>
		/// <param name="sqlCmdText"></param>
		/// <returns></returns>
		public ArrayList ReadSigleColumn(string sqlCmdText)
		{
			// 得到数据库连接
			SqlConnection sqlCon=null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ReadSingleColumn()";
				throw e;
			}
			ArrayList arr = new ArrayList();
			SqlDataReader redDr = null;//数据读取器

			try
			{
				SqlCommand sqlCmd = new SqlCommand(sqlCmdText);
				sqlCmd.CommandText = sqlCmdText;
				sqlCmd.Connection = sqlCon;
				redDr = sqlCmd.ExecuteReader();
				// Reads only the first column; NULLs are skipped, so the list can be shorter than
				// the row count, and GetString throws if that column is not a string type.
				while(redDr.Read())
				{
					if(!redDr.IsDBNull(0))
						arr.Add(redDr.GetString(0));
			
				}
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ReaderSigleCoumn";
				throw e;
			}
			finally
			{
				//关闭记录读取器,断开数据库连接
				if (redDr != null)
					redDr.Close();
				sqlCon.Close();
			}
			return arr;
		}

		public ArrayList ReadSigleColumnData(string sqlCmdText)
		{
			// 得到数据库连接
			SqlConnection sqlCon=null ;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ReadSingleColumnData()";
				throw e;
			}
			ArrayList arr = new ArrayList();
			SqlDataReader redDr = null;//数据读取器

			try
			{
				SqlCommand sqlCmd = new SqlCommand(sqlCmdText);
				sqlCmd.CommandText = sqlCmdText;
				sqlCmd.Connection = sqlCon;
				redDr = sqlCmd.ExecuteReader();
				while(redDr.Read())
				{
					// Like ReadSigleColumn, but keeps the boxed value of any column type.
					if(!redDr.IsDBNull (0))
						arr.Add ( redDr.GetValue(0)) ;
							
					
				}
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ReadeSigleCoumn";
				throw e;
			}
			finally
			{
					//关闭记录读取器,断开数据库连接
				if (redDr != null)
					redDr.Close();
				sqlCon.Close();
			}
			return arr;
		}

		public void ReadResult()
		{
			SqlConnection sqlCon=null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.ReadResult()";
				throw e;
			}
			SqlDataReader redDr = null;//数据读取器

			try
			{
				// Selects articles whose udTime falls on the server's current calendar day, since
				// DATEDIFF by Day counts day boundaries crossed.
				string cmdText = "SELECT title, udTime, url FROM Article WHERE (DATEDIFF(Day, udTime, GETDATE()) = 0)";
				SqlCommand sqlCmd = new SqlCommand();
				sqlCmd.CommandText = cmdText ;
				sqlCmd.Connection = sqlCon;
				redDr = sqlCmd.ExecuteReader();
				while(redDr.Read())
				{
					if(!redDr.IsDBNull (0))
					{
						string title = redDr.GetString (0);
						string time = redDr.GetString(1);
						string url = redDr.GetString(2);
					}
				}
			}
			catch(Exception e)
			{
				e.Source = "DbManager.readResult()";
				throw e;
			}
			finally
			{
				if (redDr != null)
					redDr.Close();
				sqlCon.Close();
			}
		}

		public ArrayList GetARecord(string sqlCmdText)
		{
			// 得到数据库连接
			SqlConnection sqlCon=null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.GetARecord()";
				throw e;
			}
			ArrayList arr = new ArrayList();
			SqlDataReader redDr = null;//数据读取器

			try
			{
				SqlCommand sqlCmd = new SqlCommand(sqlCmdText);
				sqlCmd.CommandText = sqlCmdText ;
				sqlCmd.Connection = sqlCon;
				redDr = sqlCmd.ExecuteReader();
				Monitor.Enter (redDr);
				try
				{
					// Only the first row is read: each column becomes a TwinEle of column name and
					// ToString value, e.g. id=5 becomes ("id","5"); a DBNull becomes an empty
					// string, and no rows give an empty list.
					if (redDr.Read())
					{
						object[] objs =new object[redDr.FieldCount];
						int len = redDr.GetValues (objs );
						for (int i =0 ;i<len;i++)
						{
							string name = redDr.GetName (i);
							TwinEle ele = new TwinEle (name ,objs[i].ToString ());
							arr.Add (ele);
						}
					}
				}
				finally
				{
					Monitor.Exit (redDr);
				}
			}
			catch(Exception e)
			{
				e.Source = "Reder.GetARecord()";
				throw e;
			}
			finally
			{
					//关闭记录读取器,断开数据库连接
				if (redDr != null)
					redDr.Close ();
				sqlCon.Close();
			}
			return arr;
		}
		/// <summary>
		/// Goes through GetSelectedData, so it also uses the shared connection and leaves it open.
		/// </summary>
		public DataSet GetSelectedDataSet(string strCmd, string tableName)//此方法相当于GetSelectedData，只不过返回值不一样
		{
			return GetSelectedData(strCmd, tableName).table.DataSet ;
		}

		/// <summary>
		/// Copies the stored newSource into oldSource and stores the argument as newSource for the
		/// blockInfo row with that id. The builder derives the UPDATE from the select, which works
		/// only if it returns the primary key. No matching row makes Rows[0] throw, and the
		/// exception is rethrown. Returns true whenever it does not throw.
		/// </summary>
		public bool UpdateBlockInfo(string newSource, int blockId)
		{
			// 得到数据库连接
			SqlConnection sqlCon = null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.UpdateBlockInfo()";
				throw e;
			}
			string tableName="blockInfo" ;
			SqlDataAdapter adapter = null;// 数据适配器
			string strCmd;
			SqlCommandBuilder bulider =null;
			DataSet ds = null;
			try
			{
				
				strCmd = "select * from " + tableName +" where id="+blockId.ToString();
				adapter = new SqlDataAdapter();
				adapter.SelectCommand = new SqlCommand(strCmd, sqlCon);
				/// 使用 SqlCommandBuilder，以在 DataSet 对象和相应的 SQL Server 
				/// 数据库之间连接数据时，自动生成 Transact-SQL 语句。
				bulider = new SqlCommandBuilder(adapter);
				ds = new DataSet();
				/// 调用 SqlDataAdapter 对象的 Fill 方法，从数据库中检索数据，
				/// 并存储到本地数据集 ds 指定的 DataSet 中 tableName 表中
				adapter.Fill(ds, tableName);
				DataRow dr = ds.Tables[tableName].Rows[0];
				dr["oldSource"]=dr["newSource"];
				dr["newSource"]=newSource ;
			
				adapter.Update(ds,tableName);
				
			
			}
			catch(Exception e)
			{
				e.Source = "DbManager.SaveData";
				throw e;
			}
			finally
			{
				if(adapter!=null)
				{
					adapter.Dispose();
					adapter = null;
				}
				if(ds!=null)
				{
					ds.Dispose();
					ds = null;
				}
				if (bulider!=null)
				{
					bulider.Dispose ();
					bulider = null ;
				}
				sqlCon.Close();
			}

			return true ;
		}
        /// <summary>
        /// 保存数据信息
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="tableName"></param>
        public  void SaveData(ArrayList datas,string tableName)
		{
			// 得到数据库连接
			SqlConnection sqlCon = null;
			try
			{
				sqlCon = new SqlConnection(_conStr);
				sqlCon.Open();
			}
			catch(Exception e)
			{
				e.Source = "DbManager.SaveData()";
				throw e;
			}
			SqlDataAdapter adapter = null;// 数据适配器
			SqlCommandBuilder bulider = null;
			DataSet ds = null;
			try
			{
				// Filling the whole table gives NewRow the column schema and lets the command
				// builder derive the INSERT from this select.
				string strCmd = "select * from " + tableName;
				adapter = new SqlDataAdapter();
				adapter.SelectCommand = new SqlCommand(strCmd, sqlCon);
				/// 使用 SqlCommandBuilder，以在 DataSet 对象和相应的 SQL Server 
				/// 数据库之间连接数据时，自动生成 Transact-SQL 语句。
				bulider = new SqlCommandBuilder(adapter);
				ds = new DataSet();
				/// 调用 SqlDataAdapter 对象的 Fill 方法，从数据库中检索数据，
				/// 并存储到本地数据集 ds 指定的 DataSet 中 tableName 表中
				adapter.Fill(ds, tableName);
				DataRow dr = ds.Tables[tableName].NewRow();// 根据表的结构创建新行
                // Each TwinEle sets one column by name, e.g. [("title","abc"),("level",2)] fills
                // those two columns and inserts one row; null content leaves the column at its
                // default, content of other types such as long or double is ignored, and an
                // unknown column name throws.
                for (int i=0;i<datas.Count;i++)
                {
                    TwinEle ele = (TwinEle)datas[i] ;
                    if ( ele.content ==null)
                    {
                        continue ;
                    }
                    Type type = ele.content.GetType () ;
                    if (type==typeof(char))
                    {
                        char c = (char) ele.content ;
                        dr[ele.name ]=c ;
                    }
                    if (type==typeof(int))
                    {
                        int c = (int) ele.content ;
                        dr[ele.name ]=c ;
                    }
                    if (type == typeof(string))
                    {
                        string c = (string)ele.content;
                        dr[ele.name] = c;
                    }
                    if (type == typeof(bool))
                    {
                        bool c = (bool)ele.content;
                        dr[ele.name] = c;
                    }
                    if (type == typeof(DateTime))
                    {
                        DateTime c = (DateTime)ele.content;
                        dr[ele.name] = c;
                    }
                }
				/// 在表中插入新行
				ds.Tables[tableName].Rows.Add(dr);
			
				/// 调用 SqlDataAdapter 对象的 Update 方法，将该行更新到数据库中的 tableName 表中
				adapter.Update(ds, tableName);
				
			
			}
			catch(Exception e)
			{
				e.Source = "DbManager.SaveData()";
				throw e;
			}
			finally
			{
				if(adapter!=null)
				{
					adapter.Dispose();
					adapter = null;
				}
				if(ds!=null)
				{
					ds.Dispose();
					ds = null;
				}
				if (bulider!=null)
				{
					bulider.Dispose ();
					bulider = null ;
				}
				sqlCon.Close();
			}
		}
	}

	/// <summary>
	/// SqlDataReader的DataTable适配器。
	/// </summary>
	public class SqlManagedDataTable:IManagedData
	{
		
		private SqlDataAdapter _adapter;
		private DataTable _table;
		private string _tableName;

		/// <summary>
		/// Kept from GetSelectedData so UpDate can reopen it if it was closed in between.
		/// </summary>
		private SqlConnection _SqlCon ;
	
		public SqlManagedDataTable(SqlConnection con)
		{
			_SqlCon = con ;
		}

		/// <summary>
		/// Write-only; GetSelectedData sets it, and UpDate needs it.
		/// </summary>
		public SqlDataAdapter adapter
		{
			set
			{
				_adapter = value ;
			}
		}

		public SqlConnection con
		{
			set
			{
				_SqlCon = value ;
			}
		}

		public string tableName
		{
			get 
			{
				return _tableName;
			}
			set
			{
				_tableName = value ;
			}
		}
		public DataTable table
		{
			get
			{
				return _table ;
			}
			set
			{
				_table = value ;
			}
		}

		/// <summary>
		/// Creating the SqlCommandBuilder on the stored adapter supplies INSERT, UPDATE and DELETE
		/// commands, then every added, changed or deleted row of the table is written back; updates
		/// and deletes need the select to cover one table with its primary key.
		/// </summary>
		public void UpDate ()
		{
			if (_SqlCon.State !=ConnectionState.Open)
				_SqlCon.Open() ;
			SqlCommandBuilder bui = new SqlCommandBuilder(_adapter);
			_adapter.Update (_table);
		}

	}
}
