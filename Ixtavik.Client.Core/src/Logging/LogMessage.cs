using IxtavikClientBase.Interfaces;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>日志消息</summary>
    public class LogMessage
    {
        /// <summary>日志级别</summary>
        public required LogLevel Level { get; set; }

        /// <summary>日志内容</summary>
        public required string Message { get; set; } = string.Empty;

        /// <summary>异常内容</summary>
        public string? Exception { get; set; }

        /// <summary>程序版本</summary>
        public required string Version { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>日志存储路径</summary>
        public required string LogPath { get; set; } = string.Empty;

        /// <summary>目标存储选项（可以是多个，按位组合）</summary>
        public LogTargetFlags Targets { get; set; } = LogTargetFlags.Console | LogTargetFlags.File | LogTargetFlags.Database;

        /// <summary>日志类型</summary>
        public LogType LogType { get; set; }

        /// <summary>关联ID（用于关联运行日志和操作日志）</summary>
        public string? CorrelationId { get; set; }
    }
}
