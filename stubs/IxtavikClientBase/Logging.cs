// 替代件：代替外部包 IxtavikClientBase 的日志接口、日志级别、日志目标标志与日志文件写入，仅含本项目调用的成员。
using IxtavikClientBase.Interfaces;
using IxtavikClientBase.Logging;

namespace IxtavikClientBase.Interfaces
{
    /// <summary>日志级别</summary>
    public enum LogLevel
    {
        Debug,
        Information,
        Warning,
        Error
    }

    /// <summary>日志记录器</summary>
    public interface ILogger
    {
        /// <summary>写入运行日志</summary>
        void WriteLog(string message, LogLevel logLevel = LogLevel.Information);

        /// <summary>写入控制台日志</summary>
        void WriteConsoleLog(string message, LogLevel logLevel = LogLevel.Information);

        /// <summary>写入控制台日志（可附加其他目标）</summary>
        void WriteConsoleLog(string message, LogLevel logLevel, LogTargetFlags targets);

        /// <summary>写入审计日志（运行日志 + 操作日志）</summary>
        void WriteAuditLog(string runLog, string userLog, LogLevel logLevel = LogLevel.Information);
    }
}

namespace IxtavikClientBase.Logging
{
    /// <summary>日志目标（可按位组合）</summary>
    [Flags]
    public enum LogTargetFlags
    {
        Console = 1,
        File = 2,
        Database = 4
    }
}

namespace IxtavikClientBase.Utils
{
    /// <summary>日志文件写入</summary>
    public static class LogWriter
    {
        private static readonly object SyncRoot = new();

        /// <summary>写入一行日志（含时间与版本号），目录不存在时自动创建</summary>
        /// <param name="file">日志文件路径</param>
        /// <param name="message">日志内容</param>
        /// <param name="append">true 追加，false 覆盖</param>
        /// <param name="version">程序版本</param>
        public static void WriteLog(string file, string message, bool append, string version)
        {
            string folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{version}] {message}{Environment.NewLine}";
            lock (SyncRoot)
            {
                if (append)
                    File.AppendAllText(file, line);
                else
                    File.WriteAllText(file, line);
            }
        }
    }
}
