namespace Ixtavik.Client.Core.Sse;

/// <summary>
///     连接断开消息
/// </summary>
public sealed record SseDisconnectedMessage() : SseMessage(SseMessageType.Disconnected, DateTime.Now);
