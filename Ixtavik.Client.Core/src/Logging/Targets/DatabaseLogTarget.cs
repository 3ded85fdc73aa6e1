using Ixtavik.Client.Core.DependencyInjection;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Core.Logging.Targets
{
    /// <summary>数据库日志目标</summary>
    public class DatabaseLogTarget : ILogTarget, ISingleton
    {
        /// <summary>数据库日志仓储工厂</summary>
        private readonly ILogEntryRepositoryFactory _repositoryFactory;

        /// <summary>构造函数</summary>
        public DatabaseLogTarget(ILogEntryRepositoryFactory repositoryFactory)
        {
            _repositoryFactory = repositoryFactory;
        }

        /// <summary>写入日志（仅当目标包含 Database 时写入）</summary>
        public async Task WriteAsync(LogMessage logMessage)
        {
            // Messages without the Database flag are skipped before the repository is resolved, so
            // no database is opened for them.
            if (!logMessage.Targets.HasFlag(LogTargetFlags.Database))
            {
                await Task.CompletedTask;
                return;
            }

            try
            {
                // The repository is resolved per write from the message LogPath, so a message
                // queued before a shop switch lands in the shop it was logged for.
                ShopLogEntryRepository repository = await _repositoryFactory.GetOrCreateAsync(logMessage.LogPath);
                await repository.InsertLogAsync(logMessage);
            }
            catch
            {
            }
        }
    }
}
