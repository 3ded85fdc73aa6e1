/*
 * Stores and reads order IM messages in a local SQLite database located by the path provider's
 * path. Paging builds one query, narrows it with whichever filters the query carries, then orders
 * and pages it. Disabling loads one message by IdNo and writes it back with changed fields instead
 * of removing the row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Contracts.Dto.Inputs;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.SQLite;
using Ixtavik.SQLite.Extensions;
using Ixtavik.SQLite.Internal;

namespace Ixtavik.Client.Core.Repositorys
{
    /// <summary>
    /// 订单IM消息数据存储库（SQLite）
    /// <br />提供订单IM消息的本地存储和查询功能
    /// <br />继承自Ixtavik.SQLite.SQLiteRepository
    /// </summary>
    public abstract class OrderImMsgRepository<TOrderImMsg, TShopDbContextLocator>
        : SQLiteRepository<TOrderImMsg>
        where TOrderImMsg : OrderImMsg<TShopDbContextLocator>, new()
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>
        /// 实例化一个订单IM消息数据存储库
        /// <br />根据路径管理器赋予的数据存储路径定位服务
        /// </summary>
        /// <param name="pathProvider">路径管理器</param>
        public OrderImMsgRepository(IRepositoryPathProvider pathProvider)
            : base(pathProvider.GetRepositoryPath())
        {
        }

        /// <summary>
        /// 分页查询订单IM消息
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns>分页结果</returns>
        public virtual async Task<PagedList<TOrderImMsg>> GetPagedListAsync(OrderImMsgQuery query)
        {
            // Each filter is added only when its value is supplied, so an empty query pages over
            // every stored message.
            var q = base.Entities;

            // 构建查询条件
            if (!string.IsNullOrWhiteSpace(query.Tid))
                q = q.Where(x => x.Tid == query.Tid);

            if (!string.IsNullOrWhiteSpace(query.ShopId))
                q = q.Where(x => x.ShopId == query.ShopId);

            // Both time bounds are inclusive: with StartTime 10:00 and EndTime 12:00, a message
            // created at exactly 12:00 is kept, and a StartTime later than EndTime matches
            // nothing.
            if (query.StartTime.HasValue)
                q = q.Where(x => x.CreateTime >= query.StartTime.Value);

            if (query.EndTime.HasValue)
                q = q.Where(x => x.CreateTime <= query.EndTime.Value);

            // 执行分页查询
            return await q
                .OrderByDescending(x => x.CreateTime)
                .ToPagedListAsync(query.Page, query.PageSize);
        }

        /// <summary>
        /// 作废订单IM消息（软删除）
        /// </summary>
        /// <param name="id">消息ID</param>
        /// <param name="reason">作废原因</param>
        /// <returns>是否成功</returns>
        public virtual async Task<bool> DisableAsync(long id, string reason = "手动作废")
        {
            // A missing IdNo returns false before anything is written.
            var orderImMsg = await FirstOrDefaultAsync(x => x.IdNo == id);
            if (orderImMsg == null) return false;
            // The row stays in the table; Enable false marks it, and ResultMsg is overwritten with
            // the reason.
            orderImMsg.Enable = false;
            orderImMsg.ResultMsg = reason;

            // Success means the update touched at least one row.
            return await UpdateAsync(orderImMsg) > 0;
        }
    }
}
