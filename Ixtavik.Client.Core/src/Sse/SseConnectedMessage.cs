namespace Ixtavik.Client.Core.Sse {

    /// <summary>
    /// SSE 系列消息的子类型，表示 Post 连接成功。
    /// </summary>
    public sealed record SseConnectedMessage : SseMessage {

        /// <summary>
        /// DateTime.Now gives local time; consumers comparing timestamps across machines must
        /// account for that.
        /// </summary>
        public SseConnectedMessage() : base(SseMessageType.Connected, DateTime.Now) { }
    }

    /// <summary>
    /// SSE 系列消息的基类型，表示 Post 首次回复业务数据。
    /// </summary>
    public abstract record SseFirstReplyMessage : SseMessage {

        /// <summary>
        /// The timestamp is taken when the reply object is built, not when it is sent.
        /// </summary>
        protected SseFirstReplyMessage() : base(SseMessageType.FirstReply, DateTime.Now) { }
    }

    /// <summary>
    /// SSE 系列消息的子类型，表示 Post 首次回复业务数据。
    /// </summary>
    /// <typeparam name="TData">附带的数据类型。</typeparam>
    public sealed record SseFirstReplyMessage<TData>(TData Data) : SseFirstReplyMessage;

    /// <summary>
    /// SSE 系列消息的子类型，表示服务端响应业务数据。
    /// </summary>
    /// <typeparam name="TData">附带的数据类型。</typeparam>
    public sealed record SseBusinessMessage<TData>(TData Data) : SseMessage(SseMessageType.Business, DateTime.Now);
}
