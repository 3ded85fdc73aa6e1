/*
 * Appends messages flagged for File to a daily text file inside the folder captured with the
 * message. A static utility does the actual writing.
 */
using Ixtavik.Client.Core.DependencyInjection;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Core.Logging.Targets
{
    /// <summary>文件日志目标</summary>
    public class FileLogTarget : ILogTarget, ISingleton
    {
        /// <summary>日志上下文提供类</summary>
        private readonly ILogContextProvider _contextProvider;

        /// <summary>文件日志目标构造函数</summary>
        /// <param name="contextProvider">日志上下文提供类</param>
        public FileLogTarget(ILogContextProvider contextProvider)
        {
            _contextProvider = contextProvider;
        }

        /// <summary>写入日志（仅当目标包含 File 时写入）</summary>
        public async Task WriteAsync(LogMessage logMessage)
        {
            if (!logMessage.Targets.HasFlag(LogTargetFlags.File))
            {
                await Task.CompletedTask;
                return;
            }

            try
            {
                // The file name comes from the message's CreateTime, not the write time. A message
                // created at 23:59:59 goes into that day's file even if it is written after
                // midnight.
                string logFile = Path.Combine(logMessage.LogPath, $"{logMessage.CreateTime:yyyyMMdd}.log");
                // The version passed here is the provider's current one rather than
                // logMessage.Version. Any failure is swallowed, so a file problem doesn't affect
                // the other targets.
                IxtavikClientBase.Utils.LogWriter.WriteLog(logFile, logMessage.Message, true, _contextProvider.Version);
                await Task.CompletedTask;
            }
            catch
            {
            }
        }
    }
}
