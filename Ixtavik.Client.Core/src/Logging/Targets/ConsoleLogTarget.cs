/*
 * Pushes messages flagged for Console to connected front-end clients as ConsoleLogEvent items
 * through the SSE base class. It supplies a fixed text as the first reply on a connection.
 */
using Ixtavik.Client.Core.DependencyInjection;
using Ixtavik.Client.Core.Sse;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Core.Logging.Targets
{
    /// <summary>控制台日志目标 — 通过 SSE 向前端推送日志</summary>
    public class ConsoleLogTarget : SseEventTarget<ConsoleLogEvent>, ILogTarget, ISingleton
    {
        /// <summary>写入日志（仅当目标包含 Console 时推送）</summary>
        public async Task WriteAsync(LogMessage logMessage)
        {
            if (!logMessage.Targets.HasFlag(LogTargetFlags.Console)) return;

            // Only message, level, time and correlation id reach the client; version and exception
            // are left out.
            ConsoleLogEvent logEvent = new(logMessage.Message, logMessage.Level, logMessage.CreateTime, logMessage.CorrelationId);
            await WriteAsync(logEvent);
        }

        protected override Task<SseFirstReplyMessage> OnFirstReplyAsync()
        {
            return Task.FromResult<SseFirstReplyMessage>(new SseFirstReplyMessage<string>("连接成功，实时日志已开启"));
        }
    }
}
