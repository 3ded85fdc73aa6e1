using System.ComponentModel;

namespace Ixtavik.Client.Core.Enums;

/// <summary>
/// 窗口类型枚举。
/// 用于标识应用中不同功能的窗口。
/// </summary>
public enum WindowType
{
    /// <summary>
    /// 助手设置窗口
    /// </summary>
    [Description("助手设置窗口")]
    Settings = 0,

    /// <summary>
    /// 客服聊天窗口
    /// </summary>
    [Description("客服聊天窗口")]
    Chat = 1,

    /// <summary>
    /// 自动发货窗口
    /// </summary>
    [Description("自动发货窗口")]
    Alds=2
}
