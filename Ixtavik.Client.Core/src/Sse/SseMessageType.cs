namespace Ixtavik.Client.Core.Sse;

/// <summary>
/// SSE消息类型。
/// </summary>
public enum SseMessageType {
    /// <summary>
    /// 已连接消息（SSE连接建立时发送）。
    /// </summary>
    Connected = 1,
    /// <summary>
    /// 首次回复消息。
    /// </summary>
    FirstReply =2,
    /// <summary>
    /// 业务消息。
    /// </summary>
    Business = 3,
    /// <summary>
    /// 心跳消息（定时发送保持连接）。
    /// </summary>
    Heartbeat = 4,
    
    
    Disconnected = 5

}
