/*
 * Broadcasts each written value to every live subscriber through one unbounded channel per
 * subscriber. Each SubscribeAsync call registers its channel under a new Guid and runs
 * OnSubscribedAsync. It then yields a connected message, an optional first reply and whatever the
 * channel receives. A heartbeat loop writes into the same channel every HeartbeatInterval. On
 * exit, the finally block unregisters the subscriber, completes its channel, stops the heartbeat
 * and calls OnUnsubscribedAsync.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace Ixtavik.Client.Core.Sse {

    /// <summary>
    /// SSE事件目标，用于将数据传输至SSE订阅者（即SSE客户端）。
    /// </summary>
    /// <typeparam name="TData">传输的数据类型。</typeparam>
    public abstract class SseEventTarget<TData> {

        /// <summary>
        /// Enumerating a ConcurrentDictionary tolerates concurrent adds and removes, so subscribers
        /// can join or leave while WriteAsync is looping.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Channel<SseMessage>> _subscribers = new();

        protected SseEventTarget() { }

        protected virtual TimeSpan HeartbeatInterval => TimeSpan.FromSeconds(5);

        /// <summary>
        /// 写入数据。
        /// </summary>
        /// <param name="data">要写入的数据。</param>
        public async ValueTask WriteAsync(TData data) {
            var message = new SseBusinessMessage<TData>(data);
            // A subscriber whose channel was already completed gets false from TryWrite, so the
            // message is dropped for it.
            foreach (var subscriber in _subscribers.Values) {
                // 将事件复制给多个订阅者，写入操作不阻塞。
                subscriber.Writer.TryWrite(message);
            }
            await ValueTask.CompletedTask;
        }

        /// <summary>
        /// 异步订阅数据。
        /// </summary>
        /// <param name="cancellationToken">用于接收取消操作通知的 Token。</param>
        /// <returns>数据异步枚举接口。</returns>
        public async IAsyncEnumerable<SseMessage> SubscribeAsync([EnumeratorCancellation] CancellationToken cancellationToken = default) {
            var id = Guid.NewGuid();
            var channel = Channel.CreateUnbounded<SseMessage>();
            // Registration happens before the hooks run, so data written meanwhile is buffered and
            // read after the connected and first-reply messages.
            _subscribers.TryAdd(id, channel);

            await OnSubscribedAsync(id);

            // The heartbeat task is not awaited; it stops when the token is cancelled or the
            // subscriber leaves.
            using var heartbeatCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The linked source ends the heartbeat when the caller's token is cancelled or when
            // the finally block cancels it.
            _ = RunHeartbeatAsync(channel.Writer, heartbeatCancellation.Token);

            try {
                yield return new SseConnectedMessage();

                // A null from the hook skips the first reply.
                if (await OnFirstReplyAsync() is SseFirstReplyMessage firstReply) {
                    yield return firstReply;
                }

                // The loop ends only on cancellation or when the consumer stops enumerating,
                // because the writer is completed only in finally.
                await foreach (var message in channel.Reader.ReadAllAsync(cancellationToken)) {
                    yield return message;
                }
            } finally {
                _subscribers.TryRemove(id, out var _);
                channel.Writer.TryComplete();
                heartbeatCancellation.Cancel();
                await OnUnsubscribedAsync(id);
            }
        }

        private async Task RunHeartbeatAsync(ChannelWriter<SseMessage> writer, CancellationToken cancellationToken) {
            using var timer = new PeriodicTimer(HeartbeatInterval);
            try {
                // With the default interval, the first heartbeat arrives about 5 seconds after
                // subscribing.
                while (await timer.WaitForNextTickAsync(cancellationToken)) {
                    // 异步不阻塞的发送心跳消息。
                    writer.TryWrite(new SseHeartbeatMessage());
                }
            } catch (OperationCanceledException) { }
        }

        protected virtual ValueTask OnSubscribedAsync(Guid id) => ValueTask.CompletedTask;

        protected virtual Task<SseFirstReplyMessage?> OnFirstReplyAsync() => Task.FromResult<SseFirstReplyMessage?>(null);

        protected virtual ValueTask OnUnsubscribedAsync(Guid id) => ValueTask.CompletedTask;
    }
}
