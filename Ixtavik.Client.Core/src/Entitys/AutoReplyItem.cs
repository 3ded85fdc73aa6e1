/*
 * Maps the shared auto-reply item type onto a SQLite table named AutoReplyItem, generic over a
 * shop DB locator type so each locator gets its own entity type.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.SQLite.Entitys;
using SQLite;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// 自动回复内容条目（单店铺 DB：{userId}_local.db）
    /// </summary>
    [Table("AutoReplyItem")]
    public class AutoReplyItem<TShopDbContextLocator> : Ixtavik.WebSocket.Models.Domain.AutoReplyItem, ISQLiteEntity<TShopDbContextLocator>, ISQLitePrivateEntity
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>
        /// Overridden only to add SQLite attributes. The inherited IdNo becomes an auto-incremented
        /// primary key that the database assigns on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public override long IdNo { get; set; }
    }
}
