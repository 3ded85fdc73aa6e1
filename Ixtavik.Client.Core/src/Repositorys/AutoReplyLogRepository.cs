/*
 * Stores auto-reply logs in SQLite. It filters and pages them for display, inserts new ones, and
 * records the outcome of each send. For retries it picks failed rows oldest first and raises their
 * retry count with a raw SQL update that only applies while the stored status still matches. Old
 * rows are deleted by age. The raw SQL uses the table name from the entity's Table attribute, or a
 * fixed name when there is none.
 */
using Ixtavik.Client.Core.Contracts.Dto.Inputs;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Enums;
using Ixtavik.SQLite;
using Ixtavik.SQLite.Extensions;
using Ixtavik.SQLite.Internal;
using SQLite;
using System.Linq;
using System.Reflection;

namespace Ixtavik.Client.Core.Repositorys;

/// <summary>
/// 自动回复日志仓储抽象基类
/// Note: 使用sqlite-net-pcl异步API实现，推荐使用异步方法提升性能
/// </summary>
public abstract class AutoReplyLogRepository<TAutoReplyLog, TShopDbContextLocator> : SQLiteRepository<TAutoReplyLog>
    where TAutoReplyLog : AutoReplyLog<TShopDbContextLocator>, new()
    where TShopDbContextLocator : class, IShopDbContextLocator {

    // 自动获取表名用于SQL语句
    private static readonly string _tableName =
        typeof(TAutoReplyLog).GetCustomAttribute<TableAttribute>()?.Name ?? "AutoReplyLog";

    /// <summary>
    /// 构造函数   
    /// </summary>
    public AutoReplyLogRepository(IRepositoryPathProvider pathProvider)
        : base(pathProvider.GetRepositoryPath()) {
    }

    /// <summary>
    /// 分页查询（异步优化）
    /// </summary>
    public virtual async Task<PagedList<TAutoReplyLog>> GetPagedListAsync(AutoReplyLogQuery query) {
        // Each filter below narrows the same query only when its field is set, so an empty query
        // returns every row, newest first.
        var queryBuilder = Entities;

        // 添加过滤条件
        if (!string.IsNullOrWhiteSpace(query.BuyerNick)) {
            // When a nickname filter is given, rows with a null nickname are excluded.
            queryBuilder = queryBuilder.Where(x => x.BuyerNick != null && x.BuyerNick.Contains(query.BuyerNick));
        }

        if (!string.IsNullOrWhiteSpace(query.MsgContent)) {
            queryBuilder = queryBuilder.Where(x => x.MsgContent.Contains(query.MsgContent));
        }

        // Both time bounds are inclusive, and setting only one leaves the range open on the other
        // side.
        if (query.StartTime.HasValue) {
            queryBuilder = queryBuilder.Where(x => x.CreateTime >= query.StartTime.Value);
        }

        if (query.EndTime.HasValue) {
            queryBuilder = queryBuilder.Where(x => x.CreateTime <= query.EndTime.Value);
        }

        if (!string.IsNullOrWhiteSpace(query.SessionId)) {
            queryBuilder = queryBuilder.Where(x => x.SessionId == query.SessionId);
        }

        // 按创建时间倒序排序
        var orderedQuery = queryBuilder.OrderByDescending(x => x.CreateTime);

        // 分页查询并返回
        return await orderedQuery.ToPagedListAsync(query.Page, query.PageSize);
    }

    /// <summary>
    /// 插入记录并返回自增ID
    /// </summary>
    public virtual async Task<long> InsertAndReturnIdAsync(TAutoReplyLog log) {
        await InsertAsync(log);
        // sqlite-net writes an auto-increment key back into the inserted object, so the id is read
        // from log itself.
        return log.IdNo;
    }

    /// <summary>
    /// 更新发送状态
    /// </summary>
    public virtual async Task<int> UpdateStatusAsync(long id, SendStatus status, string desc) {
        // 先查询出现有记录
        var existingRecord = await FirstOrDefaultAsync(p => p.IdNo == id);
        // A missing id returns 0, the same result as an update that changed no rows.
        if (existingRecord == null) return 0;

        // 更新字段
        existingRecord.SendStatus = status;
        existingRecord.Description = desc ?? string.Empty;
        existingRecord.ModifyTime = DateTime.Now;

        // 根据状态设置相应标志
        if (status == SendStatus.Success) {
            existingRecord.IsSuccess = true;
            existingRecord.ReplyTime = DateTime.Now;
        } else if (status == SendStatus.Failed) {
            existingRecord.IsSuccess = false;
        } else if (status == SendStatus.Cancelled) {
            existingRecord.IsSuccess = false;
            // A cancelled row keeps any existing ReplyTime and gets the current time only when
            // none was set. Any other status leaves IsSuccess and ReplyTime as they were.
            existingRecord.ReplyTime ??= DateTime.Now;
        }

        return await UpdateAsync(existingRecord);
    }

    /// <summary>
    /// With maxRetryCount 3, a failed row at RetryCount 2 is still selected, but one at RetryCount
    /// 3 is not.
    /// </summary>
    public virtual Task<List<TAutoReplyLog>> GetFailedRetryableLogsAsync(int batchSize, int maxRetryCount)
        => Entities
            .Where(m => m.SendStatus == SendStatus.Failed
                        && m.RetryCount < maxRetryCount
                        && m.IsSuccess != true)
            .OrderBy(m => m.CreateTime)
            .Take(batchSize)
            .ToListAsync();

    public virtual async Task<bool> IncrementRetryCountAsync(TAutoReplyLog log) {
        // The SendStatus condition makes the update change nothing if the stored status no longer
        // equals log.SendStatus.
        string sql = $@"
                UPDATE [{_tableName}]
                SET RetryCount = RetryCount + 1,
                    ModifyTime = ?
                WHERE IdNo = ?
                  AND SendStatus = ?;";

        var now = DateTime.Now;

        int affected = await ConnectionAsync.ExecuteAsync(
            sql,
            now,
            log.IdNo,
            (int)log.SendStatus);

        // The in-memory log changes only when the database row did, which keeps the two in step.
        if (affected > 0) {
            log.RetryCount++;
            log.ModifyTime = now;
            return true;
        }

        return false;
    }

    public virtual Task<int> ClearExpiredAsync(int keepDays) {
        // With keepDays 30, rows created more than 30 days before now are deleted.
        var cutoffDate = DateTime.Now.AddDays(-keepDays);
        return Entities.DeleteAsync(x => x.CreateTime < cutoffDate);
    }
}
