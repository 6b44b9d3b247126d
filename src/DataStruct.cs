/*
 * Declares mutable value-type records with public fields and no behaviour of their own: page
 * metadata, a page-and-link pair, link depth data, task settings, schedule plans and seed URL
 * lists. Being structs, they are copied on assignment, so a change to a copy leaves the original
 * as it was; the ArrayList in StartPosList is the exception, since only its reference is copied.
 */
using System.Collections;

namespace SpiderLib
{
    /// <summary>
    /// 用于记录一个网页的相关信息。
    /// url，表示网页对应的url。
    /// title，表示网页的标题。
    /// savePos，表示网页保存到本地硬盘上的路径。
    /// lastUpdateDate，表示网页最近一次服务器更新的日期。
    /// lastUpdateTime，表示网页最近一次服务器更新的时间点。
    /// fileSize，表示网页文件的大小。
    /// dlDate，表示爬虫下载网页时的日期。
    /// dlTime，表示爬虫下载网页时的时间点。
    /// dlCostTime，表示爬虫下载网页时耗费的时间。
    /// </summary>
    public struct PageInfo
    {
        public string url;
        public string title;
        public string savePos;
        /// <summary>
        /// Dates, times, size and cost are all held as strings, so nothing here checks their
        /// format; a default PageInfo has null in every field.
        /// </summary>
        public string lastUpdateDate;
        public string lastUpdateTime;
        public string fileSize;
        public string dlDate;
        public string dlTime;
        public string dlCostTime;
    }
    //---------------------------------------------------//
    /// <summary>
    /// 用于记录数据实体的记录。
    /// page存放网址数据实体的内容。
    /// link存放网页对应的链接元素。
    /// </summary>
    public struct InfoRecd
    {
        public PageInfo page;
        public LinkEle link;
    }
    //---------------------------------------------------//
    /// <summary>
    /// 用于记录网页中链接元素的相关信息。
    /// link表示网页中链接元素的内容。
    /// parentLink表示链接元素所在的父节点的地址。
    /// level表示当前链接元素所在的深度。
    /// </summary>
    public struct LinkEleInfo
    {
        public string link;
        public string parentLink;
        /// <summary>
        /// In a default LinkEleInfo, level is 0 and both link and parentLink are null.
        /// </summary>
        public int level;
    }
    //---------------------------------------------------//
    /// <summary>
    /// 记录了任务的基本信息记录，包括任务的ID，名字，种子url列表的ID，计划ID，抓取深度，使用的线程个数。
    /// taskName和taskNote为任务的名字和备注信息，来自于用户的输入。
    /// taskID为任务的编号，整个Spider系统应该保证taskID的唯一性。
    /// listID为种子url列表的编号。
    /// planID为计划的编号。
    /// searchDepth为任务执行时的抓取深度。
    /// threadNum为任务执行时的线程个数。
    /// targetPos为任务执行时结果的保存的根目录，即实际的物理存储路径，为用户保存。
    /// searchType为任务的抓取类型。
    /// </summary>
    public struct TaskInformation
    {
        public string taskName;
        /// <summary>
        /// taskID, listID and planID are 0 in a default instance, so these fields alone cannot tell
        /// an unset ID from an ID of 0.
        /// </summary>
        public int taskID;
        public int listID;
        public int planID;
        public int searchDepth;
        public int threadNum;
        public string targetPos;
        public string searchType;
        public string taskNote;
    }
    //---------------------------------------------------//
    /// <summary>
    /// 用于记录任务的计划内容。
    /// 计划类型：一次性任务，周期任务，永久任务
    /// 计划运行频率：分钟为单位，小时为单位，天为单位，周为单位，月为单位
    /// 运行的开始时间
    /// 运行的结束时间
    /// 运行的星期过滤器
    /// 运行的天数过滤器
    /// 每天运行的频率
    /// 每周运行的频率
    /// 每月运行的频率
    /// 更新日期的开始时间
    /// 更新日期的截止时间
    /// planID，标记计划的编号。
    /// </summary>
    public struct SpiderPlan
    {
        public string planType;
        public string frequency;
        public string exeStartTime;
        public string exeEndTime;
        public string exeWeekDay;
        public string exeMonthDay;
        /// <summary>
        /// These three counts default to 0, and nothing in this struct ties them to the frequency
        /// string.
        /// </summary>
        public int dayFrequency;
        public int weekFrequency;
        public int monthFrequency;
        public string lastDateFrom;
        public string lastDateTo;
        public int planID;
    }
    //---------------------------------------------------//
    /// <summary>
    /// 用于记录种子url列表。
    /// listID用于标记种子url列表的编号。
    /// startUrls，用于保存种子url列表。
    /// </summary>
    public struct StartPosList
    {
        public int listID;
        /// <summary>
        /// startUrls is null until assigned, and two copies of one StartPosList share the same
        /// list, so a URL added through one copy shows in the other.
        /// </summary>
        public ArrayList startUrls;
    }
}
