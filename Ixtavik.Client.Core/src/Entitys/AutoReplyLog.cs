/*
 * Persists the shared auto-reply log type as SQLite table AutoReplyLog, with the shop DB locator
 * type as the generic argument. It adds local columns for send status, retry count, matched reply
 * item, reply time, description and buyer nick. Three inherited members are overridden with
 * [Ignore], so their values live only in memory and never reach the table. A new row starts as
 * SendStatus.Created with RetryCount 0.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Enums;
using Ixtavik.SQLite.Entitys;
using SQLite;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// 自动回复执行日志（多店铺合并 DB：Local_AutoReplyLog.db）
    /// 使用 TShopDbContextLocator 区分店铺
    /// </summary>
    [Table("AutoReplyLog")]
    public class AutoReplyLog<TShopDbContextLocator> : Ixtavik.WebSocket.Models.Domain.AutoReplyLog, ISQLiteEntity<TShopDbContextLocator>, ISQLitePrivateEntity
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        #region 主键

        /// <summary>
        /// Re-declared to carry the SQLite key attributes. The database generates IdNo on insert,
        /// so callers leave it unset when creating a log row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public override long IdNo { get; set; }

        #endregion

        #region 发送状态

        /// <summary>发送结果（本地枚举）</summary>
        public SendStatus SendStatus { get; set; } = SendStatus.Created;

        /// <summary>重发次数</summary>
        public int RetryCount { get; set; } = 0;

        #endregion

        #region 业务字段

        /// <summary>匹配的回复条目 IdNo</summary>
        public long MatchReplyItemIdNo { get; set; }

        /// <summary>记录时间（本地）</summary>
        public DateTime? ReplyTime { get; set; }

        /// <summary>说明</summary>
        public string? Description { get; set; }

        /// <summary>买家昵称</summary>
        public string? BuyerNick { get; set; }

        #endregion

        #region 忽略内存字段

        /// <summary>操作是否成功（内存字段）</summary>
        [Ignore]
        public override bool IsActionSucc { get; set; }

        /// <summary>操作结果（内存字段）</summary>
        [Ignore]
        public override string ActionResult { get; set; } = null!;

        /// <summary>子账号列表（内存字段）</summary>
        [Ignore]
        public override string? SubAccountIdList { get; set; }

        #endregion
    }
}
