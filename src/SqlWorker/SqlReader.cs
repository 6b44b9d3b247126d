/*
 * Reads task data through the shared SqlConn.sqlCon connection. ReadIDTaskInfo loads a whole
 * table, makes the named column its in-memory key, and maps the found row by position into a
 * TaskInformation. GetID returns a column's maximum value. ChangeToInformation maps a DataRow by
 * column position into a task, a plan or a start address, chosen by a type code.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SpiderLib.SqlWorker
{
	public class SqlReader
	{
		public SqlReader()
		{
		}

		//将一个datarow变成数据类型
		private static object ChangeToInformation(DataRow dataRow, int type)
		{
			// 0信息表，1计划表，2开始地址
			switch (type)
			{
				// Columns are read by position, so the table must keep this order: id, name,
				// target, thread count, depth, search type, note.
				case 0:
					TaskInformation taskIfm = new TaskInformation();
					object[] task = dataRow.ItemArray;
					taskIfm.taskID = (int)task[0];
					taskIfm.taskName = (string)task[1];
					taskIfm.targetPos = (string)task[2];
					taskIfm.threadNum = (int)task[3];
					taskIfm.searchDepth = (int)task[4];
					taskIfm.searchType = (string)task[5];
					taskIfm.taskNote = (string)task[6];
					return taskIfm;
				case 1:
					object[] spider = dataRow.ItemArray;
					SpiderPlan spiderPlan = new SpiderPlan();
					spiderPlan.planID = (int)spider[0];
					spiderPlan.planType = (string)spider[1];
					// A NULL Frequency becomes an empty string, and the ToString calls also turn
					// NULL into an empty string; the int columns are cast directly and fail on
					// NULL.
					if (spider[2] == DBNull.Value)
						spiderPlan.frequency = "";
					else
						spiderPlan.frequency = (string)spider[2];
					spiderPlan.dayFrequency = (int)spider[3];
					spiderPlan.monthFrequency = (int)spider[4];
					spiderPlan.exeStartTime = spider[5].ToString();
					spiderPlan.exeEndTime = spider[6].ToString();
					spiderPlan.weekFrequency = (int)spider[7];
					spiderPlan.exeWeekDay = spider[8].ToString();
					spiderPlan.exeMonthDay = spider[9].ToString();
					spiderPlan.lastDateFrom = spider[10].ToString();
					spiderPlan.lastDateTo = spider[11].ToString();
					return spiderPlan;
				// Type 2 returns the row's third column; any other type code falls through to
				// null.
				case 2:
					object[] pos = dataRow.ItemArray;
					return pos[2];
			}
			return null;
		}
        //任务的读取
		public static TaskInformation ReadIDTaskInfo(int taskID, string columnName, string tableName)
		{
			string strCom = "select * from " + tableName;
			SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(strCom, SqlConn.sqlCon);
			SqlCommandBuilder sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);
			DataSet thisDataSet = new DataSet();
			sqlDataAdapter.Fill(thisDataSet, tableName);
			// The in-memory key is set from columnName so Rows.Find can look up taskID; when no
			// row matches, a TaskInformation with default field values is returned.
			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
			PrimaryKeyColumns[0] = thisDataSet.Tables[tableName].Columns[columnName];
			thisDataSet.Tables[tableName].PrimaryKey = PrimaryKeyColumns;
			DataRow thisRow = thisDataSet.Tables[tableName].Rows.Find(taskID);

			TaskInformation taskIfm = new TaskInformation();
			if (thisRow != null)
			{
				object[] task = thisRow.ItemArray;
				taskIfm.taskID = (int)task[0];
				taskIfm.taskName = (string)task[1];
				taskIfm.targetPos = (string)task[2];
				taskIfm.threadNum = (int)task[3];
				taskIfm.searchDepth = (int)task[4];
				taskIfm.searchType = (string)task[5];
				taskIfm.taskNote = (string)task[6];
			}
			return taskIfm;
		}

		public static int GetID(string tableName, string IDName)
		{
			// GetInt32 cannot read NULL, so this needs at least one row with a non-NULL value in
			// IDName.
			string strCom = "select max(" + IDName + ") from " + tableName;
			SqlCommand command = new SqlCommand(strCom, SqlConn.sqlCon);
			SqlDataReader reader = command.ExecuteReader();
			int i;
			reader.Read();
			i = reader.GetInt32(0);
			reader.Close();
			return i;
		}
	}
}
