using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.SQLite.Entitys;
using IxtavikClientBase.Interfaces;
using SQLite;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>日志数据实体</summary>
    [Table("LogEntry")]
    public class LogEntry : ISQLiteEntity<ILogsDbContextLocator>, ISQLitePrivateEntity
    {
        /// <summary>自增编号（主键）</summary>
        [PrimaryKey, AutoIncrement]
        public long IdNo { get; set; }

        /// <summary>日志级别</summary>
        public required LogLevel LogLevel { get; set; }

        /// <summary>日志内容</summary>
        [MaxLength(4000)]
        public string Message { get; set; } = string.Empty;

        /// <summary>异常内容</summary>
        public string? Exception { get; set; }

        /// <summary>程序版本</summary>
        [MaxLength(50)]
        public string? Version { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>日志类型</summary>
        public LogType LogType { get; set; }

        /// <summary>关联ID（用于关联运行日志和操作日志）</summary>
        [MaxLength(36)]
        public string? CorrelationId { get; set; }
    }
}
