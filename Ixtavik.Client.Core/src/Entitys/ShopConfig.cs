using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.SQLite.Entitys;
using SQLite;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// 店铺配置键值表（平台专属 DB：... _local.db）
    /// 用于存储各类动态配置，提供灵活的键值存取能力
    /// </summary>
    [Table("ShopConfig")]
    public class ShopConfig<TShopDbContextLocator> : ISQLiteEntity<TShopDbContextLocator>, ISQLitePrivateEntity
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>配置键</summary>
        [PrimaryKey, NotNull]
        public string Key { get; set; } = null!;

        /// <summary>配置值</summary>
        [NotNull]
        public string Value { get; set; } = null!;

        /// <summary>配置备注</summary>
        public string? Remark { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>修改时间</summary>
        public DateTime ModifyTime { get; set; }
    }
}
