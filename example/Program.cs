// SpiderLib's example: saves a crawl task for a start URL and a target folder, parses it back and
// runs its spider there, then prints the spider's working and error logs.
// Usage: mono example/bin/Debug/net48/Example.exe <start url> <target folder>
using System;
using System.Collections;
using System.IO;
using SpiderLib;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.WriteLine("usage: Example.exe <start url> <target folder>");
            return 2;
        }
        Task task = new Task();
        task.taskName = "example";
        task.targetPos = Path.GetFullPath(args[1]);
        task.threadNum = 2;
        task.searchType = SearchType.instation;
        task.startUrls = new ArrayList { args[0] };
        new IniTaskParser().SaveTask(task);

        Spider spider;
        TaskParserFactory.CreateTaskParser(TaskParserType.ini).ParseTask(Path.Combine(task.targetPos, "sys", "taskSetting.ini"), out spider);
        Directory.SetCurrentDirectory(task.targetPos);
        spider.Run();
        foreach (string log in new string[] { "workingLog.txt", "errorLog.txt" })
            if (File.Exists(log))
                Console.Write(log + ":\n" + File.ReadAllText(log));
        return 0;
    }
}
