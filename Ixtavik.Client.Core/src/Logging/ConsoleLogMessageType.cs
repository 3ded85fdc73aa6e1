namespace Ixtavik.Client.Core.Logging;

/// <summary>
/// 控制台日志SSE消息类型。
/// </summary>
public enum ConsoleLogMessageType {
    /// <summary>
    /// 已连接消息（SSE连接建立时发送）。
    /// </summary>
    Connected = 1,

    /// <summary>
    /// 实时日志消息（业务日志推送）。
    /// </summary>
    Log = 2,

    /// <summary>
    /// 心跳消息（定时发送保持连接）。
    /// </summary>
    Heartbeat = 3
}
