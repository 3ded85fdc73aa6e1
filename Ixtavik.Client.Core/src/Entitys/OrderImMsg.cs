/*
 * Stores the shared order IM message type in SQLite table OrderImMsg, generic over the shop DB
 * locator type, and adds a local creation time column.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.SQLite.Entitys;
using SQLite;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// 订单IM消息（单店铺 DB：{userId}_local.db）
    /// </summary>
    [Table("OrderImMsg")]
    public class OrderImMsg<TShopDbContextLocator> : Ixtavik.WebSocket.Models.Domain.OrderImMsg, ISQLiteEntity<TShopDbContextLocator>, ISQLitePrivateEntity
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>
        /// An auto-incremented primary key set by SQLite on insert, replacing the inherited IdNo's
        /// mapping.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public override long IdNo { get; set; }

        #region 独有属性

        /// <summary>创建时间（本地时间）</summary>
        public DateTime CreateTimeLocal { get; set; }

        #endregion
    }
}
