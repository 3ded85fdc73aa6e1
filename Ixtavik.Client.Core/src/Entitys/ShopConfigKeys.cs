namespace Ixtavik.Client.Core.Entitys;

/// <summary>
/// 店铺配置键常量。
/// 所有业务层读取/写入店铺配置时统一使用这里定义的键，
/// 避免各处散落硬编码字符串导致键名不一致或写错。
/// </summary>
public static class ShopConfigKeys
{
    // ==================== 自动回复 ====================

    /// <summary>
    /// 自动回复开关，值为 "true" / "false" 字符串。
    /// </summary>
    public const string AutoReplyEnabled      = "auto_reply_enabled";

    /// <summary>
    /// 自动回复延迟（秒）。
    /// </summary>
    public const string AutoReplyDelay        = "auto_reply_delay";

    /// <summary>
    /// 自动回复最大次数。
    /// </summary>
    public const string AutoReplyMaxCount     = "auto_reply_max_count";

    // ==================== 店铺基础信息 ====================

    /// <summary>
    /// 店铺名称。
    /// </summary>
    public const string ShopName              = "shop_name";

    /// <summary>
    /// 店铺ID。
    /// </summary>
    public const string ShopId                = "shop_id";

    /// <summary>
    /// 店铺状态。
    /// </summary>
    public const string ShopStatus            = "shop_status";

    // ==================== 通知设置 ====================

    /// <summary>
    /// 通知开关，值为 "true" / "false" 字符串。
    /// </summary>
    public const string NotificationEnabled    = "notification_enabled";

    /// <summary>
    /// 通知声音开关，值为 "true" / "false" 字符串。
    /// </summary>
    public const string NotificationSoundEnabled = "notification_sound_enabled";

    // ==================== 自动发货 ====================

    /// <summary>
    /// 自动发货包邮开关，值为 "true" / "false" 字符串。
    /// </summary>
    public const string AutoFreeShippingEnabled    = "auto_free_shipping_enabled";

    /// <summary>
    /// 自动发货包邮金额门槛。
    /// </summary>
    public const string AutoFreeShippingThreshold  = "auto_free_shipping_threshold";

    // ==================== 系统设置 ====================

    /// <summary>
    /// 数据同步间隔（分钟）。
    /// </summary>
    public const string DataSyncInterval       = "data_sync_interval";

    /// <summary>
    /// 日志保留天数。
    /// </summary>
    public const string LogRetentionDays       = "log_retention_days";

    /// <summary>
    /// 最后同步时间（DateTime，序列化后存储）。
    /// </summary>
    public const string LastSyncTime           = "last_sync_time";
}
