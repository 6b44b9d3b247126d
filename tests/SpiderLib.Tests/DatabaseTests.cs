/*
 * Exercises the SqlWorker layer against a live SQL Server catalog named test, with the server and
 * credentials taken from the app settings. SaveTask writes a task, its start list and its plan
 * through SqlWriter and returns the task id, which later tests and Spider10Tests feed to
 * TaskReader, SqlReader and SpiderManager or to the db task parser. The SqlDbManager tests open a
 * connection on the shared connection string, then insert, read, update and delete real rows and
 * check which failures reach the caller as exceptions. The SpiderManager tests crawl the local
 * Site from a stored task and poll the target folder to time pause, resume and stop.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using SpiderLib.SqlWorker;
using Xunit;

namespace SpiderLib.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// String concatenation turns a missing setting into an empty part of the connection
        /// string, so a missing setting shows up only when a connection is opened.
        /// </summary>
        public static readonly string connectionString = "Data Source=" + ConfigurationManager.AppSettings["dbServer"] + ";User ID=" + ConfigurationManager.AppSettings["dbUser"]
            + ";Password=" + ConfigurationManager.AppSettings["dbPassword"] + ";Initial Catalog=test";

        // saves a task through SqlWriter, the way a caller does, and returns its id
        public static int SaveTask(string name, string targetPos, ArrayList urls, string searchType)
        {
            new TaskReader();
            TaskInformation info = new TaskInformation();
            info.taskName = name;
            info.targetPos = targetPos;
            info.threadNum = 2;
            info.searchDepth = 1;
            info.searchType = searchType;
            info.taskNote = "note of " + name;
            StartPosList list = new StartPosList();
            list.startUrls = urls;
            SpiderPlan plan = new SpiderPlan();
            plan.planType = "Daily";
            plan.frequency = "day";
            plan.dayFrequency = 3;
            plan.exeStartTime = new DateTime(2006, 5, 1, 8, 30, 0).ToString();
            new SqlWriter().SaveTask(info, list, plan);
            // The id is taken from SqlReader.GetID on TaskInfo straight after the write; the tests
            // run one at a time because Site.cs turns off parallelization for the assembly.
            return SqlReader.GetID("TaskInfo", "taskID");
        }

        [Fact]
        public void TaskSavedIsReadBackWhole()
        {
            // Saves a task with two start URLs, then reads it back through TaskReader and compares
            // each field of the three parts.
            int id = SaveTask("news", "/tmp/news", new ArrayList { "http://a.example/", "http://b.example/x.htm" }, "global");
            TaskReader tr = new TaskReader();
            tr.ImportTask(id);
            Assert.Equal("news", tr.taskInfo.taskName);
            Assert.Equal("/tmp/news", tr.taskInfo.targetPos);
            Assert.Equal(2, tr.taskInfo.threadNum);
            Assert.Equal(1, tr.taskInfo.searchDepth);
            Assert.Equal("global", tr.taskInfo.searchType);
            Assert.Equal("note of news", tr.taskInfo.taskNote);
            // The task row links to its start list and its plan through listID and planID, and
            // both links are checked against the rows this save just wrote.
            Assert.Equal(SqlReader.GetID("StartPosList", "listID"), tr.taskInfo.listID);
            Assert.Equal(new ArrayList { "http://a.example/", "http://b.example/x.htm" }, tr.startList.startUrls);
            Assert.Equal("Daily", tr.spiderPlan.planType);
            Assert.Equal(3, tr.spiderPlan.dayFrequency);
            // exeStartTime is stored as text, so it is compared with the same DateTime formatted
            // by ToString under the current culture.
            Assert.Equal(new DateTime(2006, 5, 1, 8, 30, 0).ToString(), tr.spiderPlan.exeStartTime);
            Assert.Equal(tr.taskInfo.planID, tr.spiderPlan.planID);

            // ReadIDTaskInfo fetches the task by key value, key column name and table name,
            // without TaskReader.
            TaskInformation byPosition = SqlReader.ReadIDTaskInfo(id, "taskID", "TaskInfo");
            Assert.Equal(id, byPosition.taskID);
            Assert.Equal("news", byPosition.taskName);
            Assert.Equal("global", byPosition.searchType);

            int bare = SaveTask("bare", "/tmp/bare", new ArrayList { "http://c.example/" }, "global");
            SqlDbManager db = new SqlDbManager();
            db.OpenConnection(connectionString);
            // Nulls two columns directly in SQL. ImportTask must then give taskNote as null while
            // the name and start URLs still load.
            db.ExecuteCommand("update TaskInfo set taskNote=NULL, targetPos=NULL where taskID=" + bare);
            TaskReader bareReader = new TaskReader();
            bareReader.ImportTask(bare);
            Assert.Equal("bare", bareReader.taskInfo.taskName);
            Assert.Null(bareReader.taskInfo.taskNote);
            Assert.Equal(new ArrayList { "http://c.example/" }, bareReader.startList.startUrls);
        }
    
        [Fact]
        public void RemoveIDLineDeletesByKeyAndByColumn()
        {
            new TaskReader();
            SqlDbManager db = new SqlDbManager();
            db.OpenConnection(connectionString);
            // Both rows share listID 900. The first RemoveIDLine deletes by the id column only the
            // newest row, the b.example one from GetMaxId, and leaves the a.example row. The
            // overload with true then removes every row that has listID 900.
            db.ExecuteCommand("insert into StartPosList (listID, startUrl) values (900, 'http://a.example/')");
            db.ExecuteCommand("insert into StartPosList (listID, startUrl) values (900, 'http://b.example/')");
            SqlModifier.RemoveIDLine(db.GetMaxId("StartPosList"), "id", "StartPosList");
            Assert.Equal(new ArrayList { "http://a.example/" }, db.ReadSigleColumn("select startUrl from StartPosList where listID=900"));
            SqlModifier.RemoveIDLine(900, "listID", "StartPosList", true);
            Assert.Empty(db.ReadSigleColumn("select startUrl from StartPosList where listID=900"));
            db.CloseConnection();
        }

        [Fact]
        public void SqlDbManagerCallsWorkOnRealRows()
        {
            SqlDbManager db = new SqlDbManager();
            db.OpenConnection(connectionString);
            // SaveData takes TwinEle pairs as column name and value for one new row, and GetMaxId
            // then gives that row's id.
            db.SaveData(new ArrayList { new TwinEle("oldSource", "a"), new TwinEle("newSource", "b") }, "blockInfo");
            int id = db.GetMaxId("blockInfo");
            db.ExecuteCommand("create table EmptyTable (id int)");
            // GetMaxId gives -1 for a table that holds no rows.
            Assert.Equal(-1, db.GetMaxId("EmptyTable"));
            // As the record read next shows, UpdateBlockInfo moves the current newSource into
            // oldSource and writes the new value as newSource: oldSource a→b, newSource b→c.
            Assert.True(db.UpdateBlockInfo("c", id));
            // GetARecord gives one TwinEle per selected column, with the column name in name and
            // the value in content.
            ArrayList record = db.GetARecord("select oldSource, newSource from blockInfo where id=" + id);
            Assert.Equal("oldSource", ((TwinEle)record[0]).name);
            Assert.Equal("b", ((TwinEle)record[0]).content);
            Assert.Equal("c", ((TwinEle)record[1]).content);

            // The IManagedData table is edited in memory and UpDate writes the change back, which
            // the reads below confirm.
            IManagedData data = db.GetSelectedData("select * from blockInfo where id=" + id, "blockInfo");
            data.table.Rows[0]["newSource"] = "d";
            data.UpDate();
            Assert.Equal(new ArrayList { "d" }, db.ReadSigleColumn("select newSource from blockInfo where id=" + id));
            // ReadSigleColumnData keeps the column's own type, here the int id, while
            // GetSelectedTable gives each row as an object array in select order.
            Assert.Equal(new ArrayList { id }, db.ReadSigleColumnData("select id from blockInfo where id=" + id));
            Assert.Equal(new object[] { id, "d" }, (object[])db.GetSelectedTable("select id, newSource from blockInfo where id=" + id)[0]);
            DataSet ds = db.GetSelectedDataSet("select * from blockInfo where id=" + id, "blockInfo");
            Assert.Equal("d", ds.Tables["blockInfo"].Rows[0]["newSource"]);
            // ExecuteCommand returns the count of affected rows, 1 here, and this delete removes
            // the row the test added.
            Assert.Equal(1, db.ExecuteCommand("delete from blockInfo where id=" + id));

            // udTime comes from the server's GETDATE(). ReadResult and Close are only required to
            // run without throwing.
            db.ExecuteCommand("insert into Article (title, udTime, url) values ('today', GETDATE(), 'http://a.example/')");
            db.ReadResult();
            db.Close();
        }

        [Fact]
        public void FailedCallsThrowToTheCaller()
        {
            SqlDbManager db = new SqlDbManager();
            db.OpenConnection(connectionString);
            // A query on an absent table surfaces as SqlException. An unknown column in SaveData
            // and a malformed connection string surface as ArgumentException.
            Assert.Throws<SqlException>(() => db.GetSelectedTable("select * from NoSuchTable"));
            Assert.Throws<ArgumentException>(() => db.SaveData(new ArrayList { new TwinEle("noSuchColumn", "a") }, "blockInfo"));
            Assert.Throws<ArgumentException>(() => new SqlDbManager().OpenConnection("no such key=1"));
        }

        [Fact]
        public void SpiderManagerRunsTaskFromDatabase()
        {
            using (Site site = CrawlTests.MakeSite())
            using (TempDir dir = new TempDir())
            {
                string target = Path.Combine(dir.path, "target");
                SpiderManager sm = new SpiderManager();
                // SetTaskID, LoadTask, then ExecuteTask is the order both manager tests use.
                sm.SetTaskID(SaveTask("manager", target, new ArrayList { site.root + "index.htm" }, "instation"));
                sm.LoadTask();
                sm.ExecuteTask();
                string page = Path.Combine(target, site.folder, "page.htm");
                // Waits up to 100 × 100 ms, about ten seconds, for page.htm instead of expecting
                // it at once after ExecuteTask.
                for (int i = 0; i < 100 && !File.Exists(page); i++)
                    Thread.Sleep(100);
                Thread.Sleep(500);// the workers end once missing.htm has failed too
                // Pause, resume and stop come after the crawl has run out, so each must return
                // without throwing on finished workers.
                sm.PauseTask();
                sm.StartTask();
                sm.StopTask();
                Assert.True(File.Exists(Path.Combine(target, site.folder, "index.htm")));
                Assert.True(File.Exists(page));
            }
        }

        [Fact]
        public void SpiderManagerPausesAndResumesCrawlFromOneStartPage()
        {
            using (Site site = new Site())
            using (TempDir dir = new TempDir())
            {
                // Each request takes 40 ms, so fetching thirty linked pages takes long enough for
                // the pause to land mid-crawl.
                site.delay = 40;
                string links = "";
                for (int i = 0; i < 30; i++)
                {
                    site.pages["p" + i + ".htm"] = "<html><body>p</body></html>";
                    links += "<a href=\"p" + i + ".htm\">p</a>";
                }
                site.pages["index.htm"] = "<html><body>" + links + "</body></html>";
                string target = Path.Combine(dir.path, "target");
                string folder = Path.Combine(target, site.folder);
                SpiderManager sm = new SpiderManager();
                sm.SetTaskID(SaveTask("pause", target, new ArrayList { site.root + "index.htm" }, "instation"));
                sm.LoadTask();
                sm.ExecuteTask();
                // Waits up to 100 × 20 ms until at least three files are saved, so the crawl is
                // under way when the pause comes.
                for (int i = 0; i < 100 && (!Directory.Exists(folder) || Directory.GetFiles(folder).Length < 3); i++)
                    Thread.Sleep(20);
                sm.PauseTask();
                // The 100 ms lets downloads already in flight finish, and after that the file
                // count must hold steady for 500 ms.
                Thread.Sleep(100);
                int saved = Directory.GetFiles(folder).Length;
                Thread.Sleep(500);
                Assert.Equal(saved, Directory.GetFiles(folder).Length);
                // 31 = index.htm plus its thirty pages, so a lower count shows the pause came
                // before the end.
                Assert.True(saved < 31);
                sm.StartTask();
                // After StartTask the remaining pages must arrive within about ten seconds.
                for (int i = 0; i < 100 && Directory.GetFiles(folder).Length < 31; i++)
                    Thread.Sleep(100);
                Assert.Equal(31, Directory.GetFiles(folder).Length);
                sm.StopTask();
            }
        }
    }
}
