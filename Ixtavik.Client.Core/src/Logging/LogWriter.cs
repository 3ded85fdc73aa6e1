/*
 * Accepts log messages from any thread into an unbounded single-reader channel. One background
 * task drains the channel and hands each message to every registered target at once. Each write
 * method captures the log path and version at call time and sets Targets flags, and the shown
 * targets skip messages not flagged for them. WriteAuditLog enqueues a run-log and a user-log pair
 * sharing one correlation id and timestamp. Dispose completes the channel, cancels the loop and
 * flushes up to 100 leftover messages synchronously.
 */
using Ixtavik.Client.Core.DependencyInjection;
using IxtavikClientBase.Interfaces;
using IxtavikClientBase.Logging;
using System.Threading.Channels;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>异步多目标日志写入类</summary>
    public class LogWriter : ILogger, ISingleton, IDisposable
    {
        private readonly ILogContextProvider _contextProvider;
        private readonly ILogTarget[] _targets;
        private readonly Channel<LogMessage> _logQueue;
        private readonly CancellationTokenSource _cts;
        private readonly Task _processingTask;
        private bool _disposed;

        public LogWriter(ILogContextProvider contextProvider, IEnumerable<ILogTarget> targets)
        {
            _contextProvider = contextProvider;
            _targets = targets.ToArray();
            // SingleReader matches the one processing loop. Because the channel is unbounded,
            // TryWrite fails only once the writer is completed, so writes racing with disposal are
            // dropped silently.
            _logQueue = Channel.CreateUnbounded<LogMessage>(new UnboundedChannelOptions { SingleReader = true });
            _cts = new CancellationTokenSource();

            // The loop starts here and runs until cancellation. Its task is kept so Dispose can
            // wait on it.
            _processingTask = ProcessLogQueueAsync(_cts.Token);
        }

        public void WriteLog(string message, LogLevel logLevel = LogLevel.Information)
        {
            // Calls after Dispose are ignored.
            if (_disposed) return;

            // The path is captured now, so a message queued before a shop switch is still stored
            // under the shop it was written for.
            string logPath = _contextProvider.LogPath;
            string version = _contextProvider.Version;

            // Run logs go to file and database only, never to the console.
            _logQueue.Writer.TryWrite(new LogMessage
            {
                Message = message,
                Version = version,
                CreateTime = DateTime.Now,
                Level = logLevel,
                LogPath = logPath,
                Targets = LogTargetFlags.File | LogTargetFlags.Database,
                LogType = LogType.RunLog,
                CorrelationId = null
            });
        }

        public void WriteConsoleLog(string message, LogLevel logLevel = LogLevel.Information)
            => WriteConsoleLog(message, logLevel, LogTargetFlags.Console);

        public void WriteConsoleLog(string message, LogLevel logLevel, LogTargetFlags targets)
        {
            if (_disposed) return;

            string logPath = _contextProvider.LogPath;
            string version = _contextProvider.Version;

            // 确保包含控制台目标
            targets |= LogTargetFlags.Console;

            _logQueue.Writer.TryWrite(new LogMessage
            {
                Message = message,
                Version = version,
                CreateTime = DateTime.Now,
                Level = logLevel,
                LogPath = logPath,
                Targets = targets,
                LogType = LogType.UserLog,
                CorrelationId = null
            });
        }

        /// <summary>审计日志：写入 RunLog 到文件和数据库，写入 UserLog 到数据库</summary>
        public void WriteAuditLog(string runLog, string userLog, LogLevel logLevel = LogLevel.Information)
        {
            if (_disposed) return;

            // Format "N" gives 32 hex digits without hyphens, which fits the 36-character
            // CorrelationId column.
            string correlationId = Guid.NewGuid().ToString("N");
            // Both messages share one timestamp, so the pair sorts together.
            DateTime now = DateTime.Now;
            string logPath = _contextProvider.LogPath;
            string version = _contextProvider.Version;

            // 消息1：运行日志 → 文件 + 数据库
            _logQueue.Writer.TryWrite(new LogMessage
            {
                Message = runLog,
                Version = version,
                CreateTime = now,
                Level = logLevel,
                LogPath = logPath,
                Targets = LogTargetFlags.File | LogTargetFlags.Database,
                LogType = LogType.RunLog,
                CorrelationId = correlationId
            });

            // 消息2：操作日志 → 控制台 + 数据库
            _logQueue.Writer.TryWrite(new LogMessage
            {
                Message = userLog,
                Version = version,
                CreateTime = now,
                Level = logLevel,
                LogPath = logPath,
                Targets = LogTargetFlags.Console | LogTargetFlags.Database,
                LogType = LogType.UserLog,
                CorrelationId = correlationId
            });
        }

        private async Task ProcessLogQueueAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Messages are handled one at a time in queue order, so every target sees them
                    // in the order they were written.
                    await foreach (LogMessage logMessage in _logQueue.Reader.ReadAllAsync(cancellationToken))
                    {
                        await ProcessSingleLogAsync(logMessage);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation from Dispose ends the loop for good.
                    break;
                }
                catch
                {
                    // 异常时稍等再重试，避免死循环
                    try { await Task.Delay(1000, cancellationToken); }
                    catch (OperationCanceledException) { break; }
                }
            }
        }

        private async Task ProcessSingleLogAsync(LogMessage logMessage)
        {
            try
            {
                // All targets receive the message concurrently, and WhenAll waits for each one. A
                // failure from any target is swallowed, so one broken target can't stop the queue.
                await Task.WhenAll(_targets.Select(t => t.WriteAsync(logMessage)));
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            // Completing the writer first makes later TryWrite calls fail; then cancellation stops
            // the reader. The wait is capped at five seconds so shutdown can't hang on a slow
            // target.
            _logQueue.Writer.Complete();
            _cts.Cancel();
            _processingTask.Wait(TimeSpan.FromSeconds(5));

            // 处理队列中剩余的日志
            int processedCount = 0;
            // Messages still queued are flushed inline, at most 100, each given one second.
            // Anything beyond that is dropped.
            while (_logQueue.Reader.TryRead(out LogMessage? logMessage) && processedCount < 100)
            {
                processedCount++;
                ProcessSingleLogAsync(logMessage).Wait(TimeSpan.FromSeconds(1));
            }
            _cts.Dispose();
        }
    }
}
