namespace Ixtavik.Client.Core.Sse {

    /// <summary>
    /// <para>应用发往客户端的 SSE 消息的公共类型。</para>
    /// <para>此类型决定了 SSE 信号必须遵守的信号字段，但是，信号的有效负载是任意的。</para>
    /// </summary>
    public abstract record SseMessage(SseMessageType Type, DateTime Timestamp);
}
