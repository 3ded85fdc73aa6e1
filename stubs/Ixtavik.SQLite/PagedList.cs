// 替代件：代替外部包 Ixtavik.SQLite 的分页结果与分页扩展方法。
using Ixtavik.SQLite.Internal;

namespace Ixtavik.SQLite.Internal
{
    /// <summary>分页结果</summary>
    /// <typeparam name="T">数据类型</typeparam>
    public class PagedList<T>
    {
        /// <summary>当前页数据</summary>
        public List<T> Items { get; set; } = new();

        /// <summary>总条数</summary>
        public int TotalCount { get; set; }

        /// <summary>页码（从1开始）</summary>
        public int Page { get; set; }

        /// <summary>每页条数</summary>
        public int PageSize { get; set; }
    }
}

namespace Ixtavik.SQLite.Extensions
{
    /// <summary>查询扩展方法</summary>
    public static class SQLiteTableQueryExtensions
    {
        /// <summary>分页查询：先统计总数，再取第 page 页</summary>
        public static async Task<PagedList<T>> ToPagedListAsync<T>(this SQLiteTableQuery<T> query, int page, int pageSize)
            where T : class
        {
            int totalCount = await query.CountAsync();
            List<T> items = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();
            return new PagedList<T> { Items = items, TotalCount = totalCount, Page = page, PageSize = pageSize };
        }
    }
}
