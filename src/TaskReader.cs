/*
 * Loads a saved task back into three values exposed as read-only properties. The constructor opens
 * the shared SqlConn connection when it is not marked connected, using credentials from the app
 * settings, and shows a message box if it still fails. ImportTask reads the TaskInfo row first,
 * then uses its planID and listID to read the matching SpiderPlan row and every StartPosList row.
 * Each import walks the reader's columns by name, copies non-NULL values into matching fields, and
 * closes the reader in a finally block.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using SpiderLib.SqlWorker;

namespace SpiderLib
{
	public class TaskReader
	{
		TaskInformation _taskInfo;
		SpiderPlan _spiderPlan;
		StartPosList _startList;

		public TaskReader()
		{
			Init();
		}

		public TaskInformation taskInfo
		{
			get
			{
				return _taskInfo;
			}
		}

		public SpiderPlan spiderPlan
		{
			get
			{
				return _spiderPlan;
			}
		}

		public StartPosList startList
		{
			get
			{
				return _startList;
			}
		}

		private void Init()
		{
			#region Initialize
			// startUrls gets an empty list up front so startList is usable before any import.
			_startList.startUrls = new System.Collections.ArrayList();
			#endregion

			// The server falls back to a fixed host name when the dbServer setting is missing.
			if (!SqlConn.connected)
				SqlConn.GetConnection(ConfigurationManager.AppSettings["dbUser"], ConfigurationManager.AppSettings["dbPassword"], "test", ConfigurationManager.AppSettings["dbServer"] ?? "dbhost.example");
			if (!SqlConn.connected)
				MessageBox.Show("无法与数据库相连");
		}

		/// <summary>
		/// ImportTaskInfo must run first because the plan and list IDs come from the task row; if
		/// no task row matches, those IDs keep their earlier values.
		/// </summary>
		public void ImportTask(int taskID)
		{
			ImportTaskInfo(taskID);
			ImportSpiderPlan(_taskInfo.planID);
			ImportStartList(_taskInfo.listID);
		}

		public void ImportStartList(int listID)
		{
			string strcom = "select * from StartPosList where listId=@listID";
			SqlCommand command = new SqlCommand(strcom, SqlConn.sqlCon);
			command.Parameters.AddWithValue("@listID", listID);
			SqlDataReader reader = command.ExecuteReader();
			// A fresh list per call drops URLs from an earlier import; each row adds one URL, so a
			// list stored as three rows yields three URLs.
			_startList.startUrls = new System.Collections.ArrayList();
			
			try
			{
				while (reader.Read())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						string key = reader.GetName(i);
						object value = reader.GetValue(i);
						if (value == DBNull.Value)
							continue;

						// A string switch is case-sensitive, so a column whose name differs only
						// in case, such as ListID, matches no label and is ignored.
						switch (key)
						{
							case "listID":
								_startList.listID = (int)value;
								break;
							case "startUrl":
								_startList.startUrls.Add(value);
								break;
						}
					}
				}
			}
			finally
			{
				reader.Close();
			}
		}

		public void ImportSpiderPlan(int planID)
		{
			string strcom = "select * from SpiderPlan where planID=@planID";
			SqlCommand command = new SqlCommand(strcom, SqlConn.sqlCon);
			command.Parameters.AddWithValue("@planID", planID);
			SqlDataReader reader = command.ExecuteReader();
			
			try
			{
				// If several rows match, later rows overwrite earlier fields; if none match, the
				// plan keeps its earlier values.
				while (reader.Read())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						string key = reader.GetName(i);
						object value = reader.GetValue(i);

						// Here NULL is checked per column rather than skipped up front, and planID
						// is cast without that check.
						switch (key)
						{
							case "planID":
								_spiderPlan.planID = (int)value;
								break;
							case "planType":
								if (value != DBNull.Value)
									_spiderPlan.planType = (string)value;
								break;
							case "frequency":
								if (value != DBNull.Value)
									_spiderPlan.frequency = (string)value;
								break;
							case "dayFrequency":
								if (value != DBNull.Value)
									_spiderPlan.dayFrequency = (int)value;
								break;
							case "weekFrequency":
								if (value != DBNull.Value)
									_spiderPlan.weekFrequency = (int)value;
								break;
							case "monthFrequency":
								if (value != DBNull.Value)
									_spiderPlan.monthFrequency = (int)value;
								break;
							case "exeStartTime":
								// DateTime columns are kept as ToString text, whose format follows
								// the current culture.
								if (value != DBNull.Value)
									_spiderPlan.exeStartTime = ((DateTime)value).ToString();
								break;
							case "exeEndTime":
								if (value != DBNull.Value)
									_spiderPlan.exeEndTime = ((DateTime)value).ToString();
								break;
							case "exeWeekDay":
								if (value != DBNull.Value)
									_spiderPlan.exeWeekDay = (string)value;
								break;
							case "exeMonthDay":
								if (value != DBNull.Value)
									_spiderPlan.exeMonthDay = (string)value;
								break;
							case "lastDateFrom":
								if (value != DBNull.Value)
									_spiderPlan.lastDateFrom = ((DateTime)value).ToString();
								break;
							case "lastDateTo":
								if (value != DBNull.Value)
									_spiderPlan.lastDateTo = ((DateTime)value).ToString();
								break;
						}
					}
				}
			}
			finally
			{
				reader.Close();
			}
		}

		public void ImportTaskInfo(int taskID)
		{
			string strcom = "select * from TaskInfo where taskID=@taskID";
			SqlCommand command = new SqlCommand(strcom, SqlConn.sqlCon);
			command.Parameters.AddWithValue("@taskID", taskID);
			SqlDataReader reader = command.ExecuteReader();
			
			try
			{
				// Columns of type int are cast straight from the reader, so each must hold a SQL
				// int to avoid an invalid cast.
				while (reader.Read())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						string key = reader.GetName(i);
						object value = reader.GetValue(i);
						if (value == DBNull.Value)
							continue;

						switch (key)
						{
							case "taskID":
								_taskInfo.taskID = (int)value;
								break;
							case "taskName":
								_taskInfo.taskName = (string)value;
								break;
							case "planID":
								_taskInfo.planID = (int)value;
								break;
							case "listID":
								_taskInfo.listID = (int)value;
								break;
							case "targetPos":
								_taskInfo.targetPos = (string)value;
								break;
							case "threadNum":
								_taskInfo.threadNum = (int)value;
								break;
							case "searchDepth":
								_taskInfo.searchDepth = (int)value;
								break;
							case "searchType":
								_taskInfo.searchType = (string)value;
								break;
							case "taskNote":
								_taskInfo.taskNote = (string)value;
								break;
						}
					}
				}
			}
			finally
			{
				reader.Close();
			}
		}
	}
}
