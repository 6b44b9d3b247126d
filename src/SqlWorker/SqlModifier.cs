/*
 * Deletes rows from a named table through the shared SqlConn.sqlCon connection. Each overload
 * loads the whole table into a DataSet, marks the matching rows deleted, and pushes the change
 * back through an adapter whose DELETE command comes from a SqlCommandBuilder. The first overload
 * finds the row by the table's database primary key. The second scans every row and compares one
 * named column.
 */
using System.Data;
using System.Data.SqlClient;

namespace SpiderLib.SqlWorker
{
	public class SqlModifier
	{
		public SqlModifier()
		{
		}

		//按主键删除行
		public static void RemoveIDLine(int id, string idColumnName, string tableName)
		{
			string strCom = "Select * from " + tableName;
			SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(strCom, SqlConn.sqlCon);
			SqlCommandBuilder sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);
			// AddWithKey copies the table's primary key into the DataTable so Rows.Find can work;
			// if Find throws, the catch leaves thisRow null and nothing is deleted.
			sqlDataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
			DataSet thisDataSet = new DataSet();
			sqlDataAdapter.Fill(thisDataSet, tableName);
			DataRow thisRow;
			try
			{
				thisRow = thisDataSet.Tables[tableName].Rows.Find(id);
			}
			catch
			{
				thisRow = null;
			}
			if (thisRow != null)
				thisRow.Delete();
			sqlDataAdapter.Update(thisDataSet, tableName);
		}

		//删除指定行
		public static void RemoveIDLine(int id, string idColumnName, string tableName, bool way)
		{
			string strCom = "Select * from " + tableName;
			SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(strCom, SqlConn.sqlCon);
			SqlCommandBuilder sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);
			DataSet thisDataSet = new DataSet();
			sqlDataAdapter.Fill(thisDataSet, tableName);
			// If no column matches idColumnName, index 0 stays in use, and each value in the
			// chosen column must be an int for the cast below.
			int idColtmp = 0;
			DataColumnCollection columnC = thisDataSet.Tables[tableName].Columns;
			for (int i = 0; i < columnC.Count; i++)
				if (columnC[i].ColumnName == idColumnName)
					idColtmp = i;

			DataRowCollection rowC = thisDataSet.Tables[tableName].Rows;
			for (int i = 0; i < rowC.Count; i++)
			{
				object[] tmpA = rowC[i].ItemArray;
				if ((int)tmpA[idColtmp] == id)
					rowC[i].Delete();
			}
			sqlDataAdapter.Update(thisDataSet, tableName);
		}
	}
}
