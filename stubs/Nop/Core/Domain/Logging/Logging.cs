// Stand-in for nopCommerce 4.90 (served by no package registry): log and activity log entities.
namespace Nop.Core.Domain.Logging;

public enum LogLevel
{
    Debug = 10,
    Information = 20,
    Warning = 30,
    Error = 40,
    Fatal = 50
}

public class Log : BaseEntity
{
    public int LogLevelId { get; set; }
    public LogLevel LogLevel { get => (LogLevel)LogLevelId; set => LogLevelId = (int)value; }
    public string ShortMessage { get; set; }
    public string FullMessage { get; set; }
    public string IpAddress { get; set; }
    public int? CustomerId { get; set; }
    public string PageUrl { get; set; }
    public DateTime CreatedOnUtc { get; set; }
}

public class ActivityLogType : BaseEntity
{
    public string SystemKeyword { get; set; }
    public string Name { get; set; }
    public bool Enabled { get; set; }
}

public class ActivityLog : BaseEntity
{
    public int ActivityLogTypeId { get; set; }
    public int? EntityId { get; set; }
    public string EntityName { get; set; }
    public int CustomerId { get; set; }
    public string Comment { get; set; }
    public DateTime CreatedOnUtc { get; set; }
    public string IpAddress { get; set; }
}
