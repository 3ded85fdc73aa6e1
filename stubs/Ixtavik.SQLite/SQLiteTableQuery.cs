// 替代件：代替外部包 Ixtavik.SQLite 的表查询，包装 sqlite-net-pcl 的 TableQuery，在连接锁内异步执行。
using System.Linq.Expressions;
using SQLite;

namespace Ixtavik.SQLite
{
    /// <summary>表查询（条件、排序、分页在 SQL 中执行）</summary>
    /// <typeparam name="T">实体类型</typeparam>
    public class SQLiteTableQuery<T> where T : class
    {
        private readonly TableQuery<T> _query;

        internal SQLiteTableQuery(TableQuery<T> query)
        {
            _query = query;
        }

        public SQLiteTableQuery<T> Where(Expression<Func<T, bool>> predicate) => new(_query.Where(predicate));

        public SQLiteTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => new(_query.OrderBy(keySelector));

        public SQLiteTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => new(_query.OrderByDescending(keySelector));

        public SQLiteTableQuery<T> Skip(int count) => new(_query.Skip(count));

        public SQLiteTableQuery<T> Take(int count) => new(_query.Take(count));

        public Task<List<T>> ToListAsync() => RunAsync(q => q.ToList());

        public Task<int> CountAsync() => RunAsync(q => q.Count());

        public Task<T> FirstOrDefaultAsync() => RunAsync(q => q.FirstOrDefault());

        /// <summary>删除满足条件的记录，返回删除条数</summary>
        public Task<int> DeleteAsync(Expression<Func<T, bool>> predicate) => RunAsync(q => q.Delete(predicate));

        private Task<TResult> RunAsync<TResult>(Func<TableQuery<T>, TResult> action)
        {
            return Task.Run(() =>
            {
                var connection = (SQLiteConnectionWithLock)_query.Connection;
                using (connection.Lock())
                    return action(_query);
            });
        }
    }
}
