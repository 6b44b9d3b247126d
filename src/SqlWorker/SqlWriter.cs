/*
 * Saves one task as three linked records. SaveTask stores its three inputs in fields and appends a
 * TaskInfo row. It then appends the start URLs under a new list ID and replaces the SpiderPlan
 * row. Last, ConnectThem points the newest TaskInfo row at the largest list and plan IDs. One
 * adapter and one DataSet are shared by these steps; each step re-points the adapter's select
 * command and rebuilds its command builder before filling and updating.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace SpiderLib.SqlWorker
{
	public class SqlWriter
	{
		/// <summary>
		/// Set only by the Get methods at the start of SaveTask, which the Write methods then read.
		/// </summary>
		TaskInformation _taskInfo;
		SpiderPlan _spiderPlan;
		StartPosList _startPosList;

		string strCom;
		SqlCommandBuilder sqlComBuilder;
		SqlDataAdapter sqlDataAdapter;
		DataSet thisDataSet;

		DataRow thisRow;

		public SqlWriter()
		{
			thisDataSet = new DataSet();
			sqlDataAdapter = new SqlDataAdapter();
		}

		private void GetTaskInfo(TaskInformation taskInfo)
		{
			_taskInfo = taskInfo;
		}

		private void GetStartPosList(StartPosList startPosList)
		{
			_startPosList = startPosList;
		}

		private void GetSpiderPlan(SpiderPlan spiderPlan)
		{
			_spiderPlan = spiderPlan;
		}

		private void WriteTaskInfo()
		{
			strCom = "Select * from TaskInfo";
			sqlDataAdapter.SelectCommand = new SqlCommand(strCom, SqlConn.sqlCon);
			sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);
			sqlDataAdapter.Fill(thisDataSet, "TaskInfo");
			// TaskID is left unset here; ConnectThem later reads the new task's ID back as
			// max(TaskID).
			thisRow = thisDataSet.Tables["TaskInfo"].NewRow();
			thisRow["TaskName"] = _taskInfo.taskName;
			thisRow["TargetPos"] = _taskInfo.targetPos;
			thisRow["ThreadNum"] = _taskInfo.threadNum;
			thisRow["searchDepth"] = _taskInfo.searchDepth;
			thisRow["SearchType"] = _taskInfo.searchType;
			thisRow["TaskNote"] = _taskInfo.taskNote;
			thisDataSet.Tables["TaskInfo"].Rows.Add(thisRow);
			sqlDataAdapter.Update(thisDataSet, "TaskInfo");
		}

		private void WriteSpiderPlan()
		{
			// Removing any row with the same planID first turns this insert into an overwrite; the
			// new row leaves PlanID unset, and ConnectThem reads it back as the maximum.
			SqlModifier.RemoveIDLine(_spiderPlan.planID, "PlanID", "SpiderPlan");
			strCom = "select * from SpiderPlan";
			sqlDataAdapter.SelectCommand = new SqlCommand(strCom, SqlConn.sqlCon);
			sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);
			sqlDataAdapter.Fill(thisDataSet, "SpiderPlan");
			thisRow = thisDataSet.Tables["SpiderPlan"].NewRow();
			thisRow["PlanType"] = _spiderPlan.planType;
			// For an Immediately plan the frequency columns keep their defaults, and the time and
			// date columns below are written only when non-null.
			if (_spiderPlan.planType.ToString() != "Immediately")
			{
				thisRow["Frequency"] = _spiderPlan.frequency;
				thisRow["DayFrequency"] = _spiderPlan.dayFrequency;
				thisRow["WeekFrequency"] = _spiderPlan.weekFrequency;
				thisRow["MonthFrequency"] = _spiderPlan.monthFrequency;
			}
			if (_spiderPlan.exeWeekDay != null) thisRow["ExeWeekDay"] = _spiderPlan.exeWeekDay;
			if (_spiderPlan.exeMonthDay != null) thisRow["ExeMonthDay"] = _spiderPlan.exeMonthDay;
			if (_spiderPlan.exeStartTime != null) thisRow["ExeStartTime"] = _spiderPlan.exeStartTime;
			if (_spiderPlan.exeEndTime != null) thisRow["ExeEndTime"] = _spiderPlan.exeEndTime;
			if (_spiderPlan.lastDateFrom != null) thisRow["LastDateFrom"] = _spiderPlan.lastDateFrom;
			if (_spiderPlan.lastDateTo != null) thisRow["LastDateTo"] = _spiderPlan.lastDateTo;
			thisDataSet.Tables["SpiderPlan"].Rows.Add(thisRow);
			sqlDataAdapter.Update(thisDataSet, "SpiderPlan");	
		}

		private void WriteStartPosList()
		{
			// Starting at -1 gives list ID 0 on an empty table, otherwise max+1; for example, a
			// max of 4 gives ID 5, shared by every URL of this task.
			long i = -1;
			strCom = "Select max(listID) as maxID from StartPosList;";
			SqlCommand command = new SqlCommand(strCom, SqlConn.sqlCon);
			SqlDataReader reader = command.ExecuteReader();
			reader.Read();
			if(!reader.IsDBNull(0))
			i = reader.GetInt32(0);
			reader.Close();
			Int64 listID = i + 1;

			strCom = "Select * from StartPosList";
			sqlDataAdapter.SelectCommand = new SqlCommand(strCom, SqlConn.sqlCon);
			sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);
			sqlDataAdapter.Fill(thisDataSet, "StartPosList");
            for (int j = 0; j < _startPosList.startUrls.Count; j++)
			{
				thisRow = thisDataSet.Tables["StartPosList"].NewRow();
				thisRow["ListID"] = listID;
				thisRow["StartUrl"] = (string)_startPosList.startUrls[j];
				thisDataSet.Tables["StartPosList"].Rows.Add(thisRow);
			}
			sqlDataAdapter.Update(thisDataSet, "StartPosList");
		}

		/// <summary>
		/// Links the rows just written by taking the largest ID in each of the three tables as the
		/// new one.
		/// </summary>
		private void ConnectThem()
		{
			int taskID = SqlReader.GetID("TaskInfo", "TaskID");
			int listID = SqlReader.GetID("StartPosList", "ListID");
			int planID = SqlReader.GetID("SpiderPlan", "PlanID");
			strCom = "Update TaskInfo set listID=@listID,PlanID=@planID where taskID=@taskID";
			sqlDataAdapter.SelectCommand = new SqlCommand(strCom, SqlConn.sqlCon);
			sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@listID", listID);
			sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@planID", planID);
			sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@taskID", taskID);
			// The UPDATE is carried in the adapter's SelectCommand slot and run with
			// ExecuteNonQuery rather than Fill.
			sqlDataAdapter.SelectCommand.ExecuteNonQuery();
		}

		public void SaveTask(TaskInformation taskInfo, StartPosList startPosList, SpiderPlan spiderPlan)
		{
			GetTaskInfo(taskInfo);
			GetStartPosList(startPosList);
			GetSpiderPlan(spiderPlan);
			// ConnectThem must run last because it reads the maximum IDs only after all three
			// inserts.
			WriteTaskInfo();
			WriteStartPosList();
			WriteSpiderPlan();
			ConnectThem();
		}
	}
}
