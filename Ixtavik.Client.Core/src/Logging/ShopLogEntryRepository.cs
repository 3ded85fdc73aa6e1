/*
 * Stores LogEntry rows in the SQLite database at one shop's log path. It maps queued LogMessage
 * objects to rows and prunes rows by age.
 */
using Ixtavik.SQLite;
using Ixtavik.SQLite.Entitys;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>店铺日志数据仓储</summary>
    public class ShopLogEntryRepository : SQLiteRepository<LogEntry>
    {
        /// <summary>店铺日志数据仓储构造函数</summary>
        public ShopLogEntryRepository(string logPath) : base(logPath) { }

        protected override async Task CreateIndexAsync()
        {
            // Creates one non-unique composite index on CreateTime then LogLevel, which also
            // serves the CreateTime range delete in ClearExpiredAsync.
            await base.CreateIndexAsync("LogEntry", ["CreateTime", "LogLevel"], false);
        }

        /// <summary>插入数据日志</summary>
        /// <param name="logMessage">日志实体</param>
        public Task InsertLogAsync(LogMessage logMessage)
        {
            // LogPath and Targets are not stored, because the path is implied by which database
            // this repository opened.
            return InsertAsync(new LogEntry
            {
                LogLevel = logMessage.Level,
                Message = logMessage.Message,
                Exception = logMessage.Exception,
                Version = logMessage.Version,
                CreateTime = logMessage.CreateTime,
                LogType = logMessage.LogType,
                CorrelationId = logMessage.CorrelationId
            });
        }

        /// <summary>按保留天数删除过期日志</summary>
        /// <param name="keepDays">保留天数</param>
        public Task ClearExpiredAsync(int keepDays)
        {
            // With keepDays 7 the cutoff is exactly 168 hours before now, and only rows strictly
            // older are deleted. A value of 0 removes everything created before this moment.
            DateTime cutoff = DateTime.Now.AddDays(-keepDays);
            return Entities.DeleteAsync(x => x.CreateTime < cutoff);
        }
    }
}
