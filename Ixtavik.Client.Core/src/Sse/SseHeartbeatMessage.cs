namespace Ixtavik.Client.Core.Sse;

/// <summary>
///     SSE 心跳消息
/// </summary>
public sealed record SseHeartbeatMessage() : SseMessage(SseMessageType.Heartbeat, DateTime.Now);
