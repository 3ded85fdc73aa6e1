using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.SQLite.Entitys;
using SQLite;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// 已回复进线买家记录（单店铺 DB：{userId}_local.db）
    /// SessionId 为主键，用于判断买家是否已被回复
    /// </summary>
    [Table("FirstReply")]
    public class FirstReply : ISQLiteEntity<IShopDbContextLocator>, ISQLitePrivateEntity
    {
        /// <summary>会话 ID（PrimaryKey）</summary>
        [PrimaryKey, NotNull]
        public string SessionId { get; set; } = null!;

        /// <summary>买家用户 ID</summary>
        [NotNull]
        public string BuyerId { get; set; } = null!;

        /// <summary>创建时间（本地时间）</summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>最后接收时间（查询条件字段）</summary>
        [Indexed]
        public DateTime LastAskTime { get; set; }
    }
}
