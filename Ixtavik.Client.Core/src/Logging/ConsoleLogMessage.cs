using IxtavikClientBase.Interfaces;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>控制台日志事件</summary>
    /// <param name="Message">日志消息</param>
    /// <param name="LogLevel">日志级别</param>
    /// <param name="CreateTime">创建时间</param>
    /// <param name="CorrelationId">关联ID</param>
    public record ConsoleLogEvent(
        string Message,
        LogLevel LogLevel,
        DateTime CreateTime,
        string CorrelationId);

    /// <summary>控制台日志消息记录 - 用于 SSE LogStream 推送</summary>
    /// <param name="Type">消息类型</param>
    /// <param name="Timestamp">消息时间戳</param>
    /// <param name="Data">消息数据（可选）</param>
    public sealed record ConsoleLogMessage(
        ConsoleLogMessageType Type,
        DateTime Timestamp,
        object? Data = null)
    {
        /// <summary>创建一个已连接消息</summary>
        public static ConsoleLogMessage Connected() => new(ConsoleLogMessageType.Connected, DateTime.Now);

        /// <summary>创建一个日志消息</summary>
        /// <param name="logEvent">日志消息对象</param>
        public static ConsoleLogMessage Log(ConsoleLogEvent logEvent) => new(ConsoleLogMessageType.Log, DateTime.Now, logEvent);

        /// <summary>创建一个心跳消息</summary>
        public static ConsoleLogMessage Heartbeat() => new(ConsoleLogMessageType.Heartbeat, DateTime.Now);
    }
}
