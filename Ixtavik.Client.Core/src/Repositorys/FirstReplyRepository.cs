/*
 * Stores per-session first-reply records in SQLite. It supports looking up the record for a
 * session id, inserting or replacing a record, and deleting records older than a retention window.
 * The path passed to the base repository comes from the injected path provider.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.SQLite;
using Ixtavik.Client.Core.Entitys;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtavik.Client.Core.Repositorys
{
    /// <summary>
    /// 自动首次发送消息仓储
    /// </summary>
    /// <typeparam name="TFirstReply">FirstReply</typeparam>
    public abstract class FirstReplyRepository<TFirstReply, TShopDbContextLocator>
        : SQLiteRepository<TFirstReply>
        where TFirstReply : FirstReply, new()
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        public FirstReplyRepository(IRepositoryPathProvider pathProvider)
            : base(pathProvider.GetRepositoryPath())
        {
        }

        /// <summary>根据 SessionId 查询</summary>
        public async Task<TFirstReply> GetBySessionAsync(string sessionId)
        {
            // Yields the first record whose SessionId equals the argument, or the default (null)
            // when none matches.
            return await base.FirstOrDefaultAsync(p => p.SessionId == sessionId);
        }

        /// <summary>插入或更新 FirstReply</summary>
        public async Task<int> AddOrUpdateAsync(TFirstReply firstReply)
        {
            // Replaces any existing row with the same primary key rather than failing on a
            // duplicate.
            return await InsertOrReplaceAsync(firstReply);
        }

        /// <summary>根据保留天数清理过期数据</summary>
        public async Task<int> DeleteExpiredAsync(int retentionDays = 30)
        {
            // 删除 CreateTime 早于 DateTime.Now.AddDays(-retentionDays) 的数据
            var expirationTime = DateTime.Now.AddDays(-retentionDays);
            // The table name is taken from the FirstReply base type, not TFirstReply. With
            // retentionDays 30, rows created more than 30 days before now are removed; 0 removes
            // everything created before now.
            var sql = $@"DELETE FROM {nameof(FirstReply)}
                         WHERE {nameof(FirstReply.CreateTime)} < ?";
            // The cutoff is bound to the "?" placeholder, and the number of deleted rows is
            // returned.
            return await base.ConnectionAsync.ExecuteAsync(sql, expirationTime);
        }
    }
}
