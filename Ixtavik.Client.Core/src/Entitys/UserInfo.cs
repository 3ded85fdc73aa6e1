/*
 * SQLite row type for a locally stored platform account, mapped to the UserInfo table by
 * sqlite-net attributes. IdNo is an auto-increment primary key assigned on insert. PlatformShopId,
 * ShopName, Account, PasswordHash, AccountType and Partition are marked NotNull, while the
 * sub-account fields, AvatarUrl and ModifyTime may be null. The generic parameter ties the entity
 * to a client database locator. CreateTime defaults to local time when an instance is constructed.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Enums;
using Ixtavik.SQLite.Entitys;
using SQLite;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// 根用户信息实体（本地表：UserInfo）
    /// 存储平台店铺/授权账号信息，支持 KWShop（单账号）与 TmShop（子账号）两种形态
    /// </summary>
    [Table("UserInfo")]
    public class UserInfo<TClientDbContextLocator> : ISQLiteEntity<TClientDbContextLocator>, ISQLitePrivateEntity
        where TClientDbContextLocator : class, IClientDbContextLocator
    {
        /// <summary>主键ID（自增）</summary>
        [PrimaryKey, AutoIncrement]
        public long IdNo { get; set; }

        /// <summary>平台店铺ID（唯一标识）（如kwuid、pddid）</summary>
        [NotNull]
        public string PlatformShopId { get; set; }

        /// <summary>店铺显示名（如nick、mallName）</summary>
        [NotNull]
        public string ShopName { get; set; }

        /// <summary>平台登录账号/卖家账号/授权账号（KW Account，如dy123xx）</summary>
        [NotNull]
        public string Account { get; set; }

        /// <summary>
        /// Without a NotNull attribute, this column accepts null.
        /// </summary>
        public string AvatarUrl { get; set; }

        /// <summary>账号密码（平台授权包登录密码/Cookie登录密码）原始密码</summary>
        [NotNull]
        public string PasswordHash { get; set; }

        /// <summary>账号类型（KWShop=1创建/TmShop=2授权）</summary>
        [NotNull]
        public AccountType AccountType { get; set; }

        /// <summary>主账号ID</summary>
        public string SubAccountId { get; set; }

        /// <summary>主账号名称</summary>
        public string SubAccountName { get; set; }

        /// <summary>子账号账号（SubAcct，如taobao_nick:accountss）</summary>
        public string SubAcprAccount { get; set; }

        /// <summary>子账号密码（SubAcpr）</summary>
        public string SubAcprPasswordHash { get; set; }

        /// <summary>数据分区键（区分不同用户/环境）</summary>
        [NotNull]
        public string Partition { get; set; }

        /// <summary>修改时间</summary>
        public DateTime? ModifyTime { get; set; }
        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;
    }
}
