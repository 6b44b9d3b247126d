/*
 * Task parser that loads a task by numeric id through TaskReader, copies its fields into _task,
 * and lets the base class build the Spider from it.
 */
using System;

namespace SpiderLib
{
    //class DbTaskParser
    public class DbTaskParser : TaskParser
    {
        //public DbTaskParser()
        public DbTaskParser()
        {
        }

        //function ReadTask
        private void ReadTask(string taskStr)
        {
            _taskStr = taskStr;
            // Keeps an existing _task, so fields this reader does not copy keep their earlier
            // values.
            if (_task == null)
                _task = new Task();
            TaskReader taskReader = new TaskReader();
            // taskStr must be an integer id such as "42"; any other text throws a FormatException.
            taskReader.ImportTask(Convert.ToInt32(taskStr));
            _task.taskName = taskReader.taskInfo.taskName;
            _task.targetPos = taskReader.taskInfo.targetPos;
            _task.threadNum = taskReader.taskInfo.threadNum;
            _task.searchDepth = taskReader.taskInfo.searchDepth;
            // The stored search type name is matched ignoring case; an unknown name throws.
            _task.searchType = (SearchType)Enum.Parse(typeof(SearchType), taskReader.taskInfo.searchType, true);
            _task.note = taskReader.taskInfo.taskNote;
            _task.startUrls = taskReader.startList.startUrls;
        }

        //public function ParseTask(string taskStr,out Spider spider)
        public override void ParseTask(string taskStr, out Spider spider)
        {
            ReadTask(taskStr);
            CreateSpider(out spider);
        }

        //public function ParseTask(Task task,out Spider spider)
        public override void ParseTask(Task task, out Spider spider)
        {
            // The base CreateSpider(task, ...) stores the given task as _task before building the
            // spider.
            CreateSpider(task, out spider);
        }
    }
}
