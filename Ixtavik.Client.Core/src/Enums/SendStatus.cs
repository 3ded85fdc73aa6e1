namespace Ixtavik.Client.Core.Enums;

/// <summary>
/// 消息发送状态。
/// </summary>
public enum SendStatus
{
    /// <summary>
    /// 未知
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// 已创建
    /// </summary>
    Created = 10,

    /// <summary>
    /// 待发送
    /// </summary>
    Pending = 20,

    /// <summary>
    /// 发送中
    /// </summary>
    Sending = 30,

    /// <summary>
    /// 已发送
    /// </summary>
    Sent = 40,

    /// <summary>
    /// 发送成功
    /// </summary>
    Success = 50,

    /// <summary>
    /// 发送失败
    /// </summary>
    Failed = 60,

    /// <summary>
    /// 已取消
    /// </summary>
    Cancelled = 70
}
