-- SpiderLib's tables in SQL Server (T-SQL); the tests run it in the stand-in of stubs/SqlServerStub.
CREATE TABLE TaskInfo (
    taskID int IDENTITY(1,1) PRIMARY KEY,
    taskName nvarchar(100),
    targetPos nvarchar(260),
    threadNum int,
    searchDepth int,
    searchType nvarchar(20),
    taskNote nvarchar(500),
    listID int,
    planID int
);
CREATE TABLE SpiderPlan (
    planID int IDENTITY(1,1) PRIMARY KEY,
    planType nvarchar(20),
    frequency nvarchar(20),
    dayFrequency int,
    monthFrequency int,
    exeStartTime datetime,
    exeEndTime datetime,
    weekFrequency int,
    exeWeekDay nvarchar(20),
    exeMonthDay nvarchar(100),
    lastDateFrom datetime,
    lastDateTo datetime
);
CREATE TABLE StartPosList (
    id int IDENTITY(1,1) PRIMARY KEY,
    listID int,
    startUrl nvarchar(1000)
);
CREATE TABLE blockInfo (
    id int IDENTITY(1,1) PRIMARY KEY,
    oldSource ntext,
    newSource ntext
);
CREATE TABLE Article (
    title nvarchar(200),
    udTime nvarchar(30),
    url nvarchar(1000)
);
CREATE TABLE FileInfo (
    id int IDENTITY(1,1) PRIMARY KEY,
    sourceCode ntext
);
