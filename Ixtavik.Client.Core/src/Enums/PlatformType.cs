using System.ComponentModel;

namespace Ixtavik.Client.Core.Enums;

/// <summary>
///     平台类型
/// </summary>
public enum PlatformType
{
    /// <summary>
    /// 小红书
    /// </summary>
    [Description("小红书")]
    Xhs = 0,

    /// <summary>
    /// 拼多多
    /// </summary>
    [Description("拼多多")]
    Pdd = 1,

    /// <summary>
    /// 快手
    /// </summary>
    [Description("快手")]
    Kwai = 2,

    /// <summary>
    /// 抖店
    /// </summary>
    [Description("抖店")]
    Doudian = 3,

    /// <summary>
    /// 闲鱼
    /// </summary>
    [Description("闲鱼")]
    Idle = 4,
}
