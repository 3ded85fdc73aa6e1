// 替代件：代替外部包 Ixtavik.SQLite 的仓储基类，仅含本项目调用的成员，读写交给 NuGet 包 sqlite-net-pcl。
using System.Linq.Expressions;
using SQLite;

namespace Ixtavik.SQLite
{
    /// <summary>
    /// SQLite 仓储基类。数据库文件位于工作目录下的 path 文件夹（"" 即工作目录本身），表在首次使用时创建。
    /// 不带 new() 约束（LogEntry 含 required 成员），sqlite-net 的泛型调用改用按类型的重载。
    /// </summary>
    /// <typeparam name="T">实体类型</typeparam>
    public abstract class SQLiteRepository<T> where T : class
    {
        /// <summary>数据库文件名</summary>
        public const string DatabaseFileName = "Ixtavik.db";

        private readonly SQLiteAsyncConnection _connection;
        private bool _tableCreated;

        /// <summary>构造函数</summary>
        /// <param name="path">数据库所在文件夹（相对工作目录）</param>
        protected SQLiteRepository(string path)
        {
            string folder = Path.Combine(Directory.GetCurrentDirectory(), path);
            Directory.CreateDirectory(folder);
            _connection = new SQLiteAsyncConnection(Path.Combine(folder, DatabaseFileName));
        }

        /// <summary>异步连接（取用前确保表已创建）</summary>
        protected SQLiteAsyncConnection ConnectionAsync
        {
            get
            {
                EnsureTable();
                return _connection;
            }
        }

        /// <summary>实体查询</summary>
        public SQLiteTableQuery<T> Entities => new(new TableQuery<T>(ConnectionAsync.GetConnection()));

        /// <summary>初始化：建表、建索引、补充缺少的默认数据</summary>
        public async Task InitializeAsync()
        {
            EnsureTable();
            await CreateIndexAsync();
            foreach (T item in await DefaultDataAsync())
                await ConnectionAsync.InsertAsync(item, "OR IGNORE");
        }

        /// <summary>创建索引，子类可重写</summary>
        protected virtual Task CreateIndexAsync() => Task.CompletedTask;

        /// <summary>创建索引</summary>
        protected Task<int> CreateIndexAsync(string table, string[] columns, bool unique)
            => ConnectionAsync.CreateIndexAsync(table, columns, unique);

        /// <summary>默认数据，子类可重写</summary>
        public virtual Task<IEnumerable<T>> DefaultDataAsync() => Task.FromResult(Enumerable.Empty<T>());

        public Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate)
            => Entities.Where(predicate).FirstOrDefaultAsync();

        public async Task<bool> AnyAsync(Expression<Func<T, bool>> predicate)
            => await Entities.Where(predicate).CountAsync() > 0;

        public Task<List<T>> QueryAllAsync() => Entities.ToListAsync();

        public Task<int> InsertAsync(T entity) => ConnectionAsync.InsertAsync(entity);

        public Task<int> UpdateAsync(T entity) => ConnectionAsync.UpdateAsync(entity);

        public Task<int> InsertOrReplaceAsync(T entity) => ConnectionAsync.InsertOrReplaceAsync(entity);

        public Task<int> DeleteAsync(object primaryKey) => ConnectionAsync.DeleteAsync<T>(primaryKey);

        private void EnsureTable()
        {
            if (_tableCreated) return;
            SQLiteConnectionWithLock connection = _connection.GetConnection();
            using (connection.Lock())
                connection.CreateTable(typeof(T));
            _tableCreated = true;
        }
    }
}
