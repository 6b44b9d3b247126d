/*
 * Checks the Task, TaskParser and Spider level: an ini-saved task parsed back, a Spider running a
 * task built in memory, a worker event stopping the spider, a PageProcessor saving source to the
 * database, and a spider built from a database task. The ini parser writes taskSetting.ini under
 * the target's sys folder, then reads it back into parser.task while handing out a Spider.
 * ParseTask also takes a Task object directly, or a task id as text for the db parser. Runs use
 * the local Site and write pages and the workingLog and errorLog files below the TempDir current
 * folder.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;

namespace SpiderLib.Tests
{
    public class Spider10Tests
    {
        /// <summary>
        /// Depth 3, two threads, customize search, offline, and a note with a dash, so the ini
        /// round trip covers each of these values.
        /// </summary>
        static Task MakeTask(string targetPos, ArrayList urls)
        {
            Task task = new Task();
            task.taskName = "local-site";
            task.targetPos = targetPos;
            task.threadNum = 2;
            task.searchDepth = 3;
            task.searchType = SearchType.customize;
            task.offline = true;
            task.note = "a note - with a dash";
            task.startUrls = urls;
            return task;
        }

        [Fact]
        public void TaskSavedAndParsedBackIsWhole()
        {
            using (TempDir dir = new TempDir())
            {
                // The dash in the folder name checks that paths with dashes survive the ini file.
                string target = Path.Combine(dir.path, "my-target");
                Task task = MakeTask(target, new ArrayList { "http://a.example/", "http://a.example/b-c.htm" });
                task.pageProSetting = new PageProSetting();
                task.pageProSetting.textProSetting = new TextProSetting();
                task.pageProSetting.textProSetting.filterAdv = true;
                task.pageProSetting.textProSetting.saveStr = "file:text.txt";
                // Database info is saved with the task here and set to null further down, to check
                // that its absence reads back as null.
                task.dbInfo = new DBInformation("db.example", "crawl", "reader", "secret");
                TaskParserFactory.CreateTaskParser(TaskParserType.ini).SaveTask(task);

                TaskParser parser = TaskParserFactory.CreateTaskParser(TaskParserType.ini);
                Spider spider;
                parser.ParseTask(Path.Combine(target, "sys", "taskSetting.ini"), out spider);
                Task back = parser.task;
                Assert.NotNull(spider);
                Assert.Equal("local-site", back.taskName);
                Assert.Equal(target, back.targetPos);
                Assert.Equal(2, back.threadNum);
                Assert.Equal(3, back.searchDepth);
                Assert.Equal(SearchType.customize, back.searchType);
                Assert.True(back.offline);
                Assert.Equal("a note - with a dash", back.note);
                Assert.Equal("db.example", back.dbInfo.serverName);
                Assert.Equal("secret", back.dbInfo.passWord);
                // Start URLs round-trip in order, including one with a dash in its path.
                Assert.Equal(task.startUrls, back.startUrls);
                Assert.True(back.pageProSetting.textProSetting.filterAdv);
                Assert.Equal("file:text.txt", back.pageProSetting.textProSetting.saveStr);

                task.dbInfo = null;
                // Saving again rewrites the same taskSetting.ini, and a fresh parser reads the
                // task back with dbInfo now null.
                TaskParserFactory.CreateTaskParser(TaskParserType.ini).SaveTask(task);
                parser = TaskParserFactory.CreateTaskParser(TaskParserType.ini);
                parser.ParseTask(Path.Combine(target, "sys", "taskSetting.ini"), out spider);
                Assert.Null(parser.task.dbInfo);
            }
        }

        [Fact]
        public void RunSavesPagesAndLogsEachPageAndFailure()
        {
            using (Site site = CrawlTests.MakeSite())
            using (new TempDir())
            {
                // Three start URLs: index.htm, page.htm and a path that answers 404.
                Task task = MakeTask(".", new ArrayList { site.root + "index.htm", site.root + "page.htm", site.root + "missing.htm" });
                task.pageProSetting = new PageProSetting();
                task.pageProSetting.sourceProSetting = new SourceProSetting();
                // The save string file:source.htm sends the page source to source.htm in the
                // current folder, which must then equal index.htm's body.
                task.pageProSetting.sourceProSetting.SetSaveStr("file:source.htm");
                Spider spider;
                TaskParserFactory.CreateTaskParser(TaskParserType.ini).ParseTask(task, out spider);
                spider.Run();

                // Run returns with state still running. The working log holds only index.htm, and
                // the error log names page.htm and then missing.htm in that order.
                Assert.Equal(SpiderState.running, spider.state);
                Assert.True(File.Exists(Path.Combine(site.folder, "index.htm")));
                Assert.True(File.Exists(Path.Combine(site.folder, "page.htm")));
                Assert.Equal(site.pages["index.htm"], File.ReadAllText("source.htm"));
                string[] working = File.ReadAllLines("workingLog.txt");
                Assert.Single(working);
                Assert.EndsWith(site.root + "index.htm", working[0]);
                string[] errors = File.ReadAllLines("errorLog.txt");
                Assert.Equal(2, errors.Length);
                Assert.Contains(site.root + "page.htm", errors[0]);
                Assert.Contains(site.root + "missing.htm", errors[1]);
            }
        }

        [Fact]
        public void StopFromWorkerEventStopsHandingOutLinks()
        {
            using (Site site = CrawlTests.MakeSite())
            using (new TempDir())
            {
                Spider spider;
                TaskParserFactory.CreateTaskParser(TaskParserType.ini).ParseTask(MakeTask(".", new ArrayList { site.root + "index.htm", site.root + "page.htm" }), out spider);
                // One normal worker whose completion handler stops the spider. It is attached
                // before the workers are imported and Run is called.
                SpiderWorker[] workers = SpiderWorkerFactory.CreateSpiderWorkers(1, WorkerType.normalWorker);
                workers[0].on_TaskComplete += delegate(object sender) { spider.Stop(); };
                spider.ImportSpiderWorkers(workers);
                spider.Run();

                // After the first page completes, the spider is in the stop state, one page is
                // logged and page.htm, the second start URL, was never saved.
                Assert.Equal(SpiderState.stop, spider.state);
                Assert.Single(File.ReadAllLines("workingLog.txt"));
                Assert.False(File.Exists(Path.Combine(site.folder, "page.htm")));
            }
        }

        [Fact]
        public void PageSavedToDbLandsInFileInfo()
        {
            // The Guid makes this body unique, so it can be told apart from rows left in FileInfo
            // by earlier runs.
            string source = "<html><body>" + Guid.NewGuid() + "</body></html>";
            PageProSetting setting = new PageProSetting();
            setting.sourceProSetting = new SourceProSetting();
            // A save string starting with db: and then the connection string sends the source to
            // the sourceCode column of FileInfo.
            setting.sourceProSetting.SetSaveStr("db:" + DatabaseTests.connectionString);
            PageProcessor processor = new PageProcessor();
            processor.ImportPageProSetting(setting);
            processor.GetSourceCode(source);
            processor.ProcessPage();

            SqlDbManager db = new SqlDbManager();
            db.OpenConnection(DatabaseTests.connectionString);
            Assert.Contains(source, db.ReadSigleColumn("select sourceCode from FileInfo").ToArray());
        }

        [Fact]
        public void TaskFromDatabaseRuns()
        {
            using (Site site = CrawlTests.MakeSite())
            using (TempDir dir = new TempDir())
            {
                int id = DatabaseTests.SaveTask("fromdb", dir.path, new ArrayList { site.root + "index.htm" }, "instation");
                TaskParser parser = TaskParserFactory.CreateTaskParser(TaskParserType.db);
                Spider spider;
                // The db parser takes the task id as text, and the stored searchType text
                // instation comes back as SearchType.instation.
                parser.ParseTask(id.ToString(), out spider);
                Assert.Equal("fromdb", parser.task.taskName);
                Assert.Equal(SearchType.instation, parser.task.searchType);
                Assert.Equal(1, parser.task.searchDepth);
                spider.Run();
                // The target is dir.path, which is also the current folder, so the relative
                // site.folder path points into it.
                Assert.True(File.Exists(Path.Combine(site.folder, "index.htm")));
            }
        }
    }
}
