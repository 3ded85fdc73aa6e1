/*
 * Implements ILogger with methods that discard everything, for code that needs a logger but should
 * produce no output. The private constructor makes the shared Instance the only one.
 */
using IxtavikClientBase.Interfaces;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>空日志记录器(什么也不做)</summary>
    public sealed class NullLogger : ILogger
    {
        /// <summary>NullLogger单例实例</summary>
        public static readonly NullLogger Instance = new();

        private NullLogger() { }

        /// <summary>写入运行日志</summary>
        public void WriteLog(string message, LogLevel logLevel = LogLevel.Information) { }

        public void WriteConsoleLog(string message, LogLevel logLevel = LogLevel.Information) { }

        public void WriteConsoleLog(string message, LogLevel logLevel, LogTargetFlags targets) { }

        public void WriteAuditLog(string runLog, string userLog, LogLevel logLevel = LogLevel.Information) { }
    }
}
