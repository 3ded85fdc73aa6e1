/*
 * Hands out SQLite log repositories keyed by log folder, creating and initializing each one on
 * first use and keeping it in a dictionary. One semaphore serializes lookup and creation, so
 * concurrent writers don't initialize the same database twice. GetLogsAsync reads every entry from
 * the current shop's repository and returns them untyped.
 */
using Ixtavik.Client.Core.DependencyInjection;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>数据库日志数据仓储工厂</summary>
    public class LogEntryRepositoryFactory : ILogEntryRepositoryFactory, ISingleton
    {
        /// <summary>日志上下文提供类</summary>
        private readonly ILogContextProvider _contextProvider;
        /// <summary>当前日志路径</summary>
        private string _currentLogPath;

        /// <summary>按路径缓存的数据仓储实例</summary>
        private readonly Dictionary<string, ShopLogEntryRepository> _cache = [];

        /// <summary>获取或创建的互斥锁（多线程同时写日志）</summary>
        private readonly SemaphoreSlim _lock = new(1, 1);

        /// <summary>数据库日志数据仓储工厂构造函数</summary>
        /// <param name="contextProvider">日志上下文提供类</param>
        public LogEntryRepositoryFactory(ILogContextProvider contextProvider)
        {
            _contextProvider = contextProvider;
        }

        /// <summary>获取当前路径对应的数据仓储（自动初始化 + 缓存）</summary>
        /// <param name="logPath">日志路径（为空时取当前店铺的路径）</param>
        /// <returns>当前店铺对应的日志数据仓储</returns>
        public async Task<ShopLogEntryRepository> GetOrCreateAsync(string? logPath = null)
        {
            // Without a given path, the current shop's path is read on every call because the shop
            // can change between calls.
            logPath ??= _contextProvider.LogPath;

            // A SemaphoreSlim is used instead of lock because InitializeAsync is awaited inside
            // the guarded section.
            await _lock.WaitAsync();
            try
            {
                // 路径没变且已创建，直接返回
                if (logPath == _currentLogPath && _cache.TryGetValue(logPath, out ShopLogEntryRepository? repo)) return repo;

                // 路径变了，创建新店铺的记录器
                ShopLogEntryRepository repository = new(logPath);
                await repository.InitializeAsync();
                // The cache and current path are updated only after initialization succeeds. If it
                // throws, both stay unchanged and the exception reaches the caller.
                _cache[logPath] = repository;
                _currentLogPath = logPath;

                return repository;
            }
            finally
            {
                // Releasing in finally keeps a failed initialization from leaving the semaphore
                // held and blocking every later database write.
                _lock.Release();
            }
        }

        /// <summary>查询通用日志列表</summary>
        public async Task<List<object>> GetLogsAsync()
        {
            try
            {
                ShopLogEntryRepository repository = await GetOrCreateAsync();
                List<LogEntry> logEntities = await repository.Entities.ToListAsync();
                // Spreads into List<object>. Any failure, including repository initialization,
                // yields an empty list instead of an exception.
                return [.. logEntities];
            }
            catch
            {
                return [];
            }
        }
    }
}
