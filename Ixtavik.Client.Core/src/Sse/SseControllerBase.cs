using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Ixtavik.Client.Core.Sse;

/// <summary>
/// SSE 控制器基类 - 提供 SSE 流式输出的基础功能
/// 用于旧版 .NET Core MVC API 的 SSE 支持
/// </summary>
public abstract class SseControllerBase : ControllerBase
{
    /// <summary>
    /// 流式输出 SSE 事件（Response-Delegated 模式：直接委托 Response Body）
    /// </summary>
    /// <typeparam name="TData">事件数据类型</typeparam>
    /// <param name="target">SSE 事件目标</param>
    /// <param name="cancellationToken">取消令牌</param>
    protected async Task StreamAsync<TData>(SseEventTarget<TData> target, CancellationToken cancellationToken)
    {
        // Headers must be set before the first write; once the body starts they can no longer
        // change.
        Response.ContentType = "text/event-stream";
        Response.Headers.Add("Cache-Control", "no-cache");
        Response.Headers.Add("Connection", "keep-alive");

        try
        {
            // The loop ends when the source completes or the token cancels. Any failure is
            // swallowed, so the response simply ends.
            await foreach (var message in target.SubscribeAsync(cancellationToken))
            {
                await SendSseMessageAsync(message, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // 正常断开连接
        }
        catch
        {
            // 客户端断线等异常时静默处理
        }
    }

    /// <summary>
    /// 发送 SSE 消息
    /// </summary>
    /// <param name="message">SSE 消息</param>
    /// <param name="cancellationToken">取消令牌</param>
    protected async Task SendSseMessageAsync(SseMessage message, CancellationToken cancellationToken)
    {
        // Keys are camelCase, nulls are left out, and dates use the local format without offset.
        // The settings are rebuilt for every message.
        var json = JsonConvert.SerializeObject(message, new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy-MM-dd HH:mm:ss"
        });

        // SSE framing: a single data line, closed by a blank line. Indented JSON would break the
        // frame, so the default unindented form is kept.
        var buffer = System.Text.Encoding.UTF8.GetBytes($"data: {json}\n\n");
        await Response.Body.WriteAsync(buffer, 0, buffer.Length, cancellationToken);
        // Flushing after each message sends it right away rather than waiting in a buffer.
        await Response.Body.FlushAsync(cancellationToken);
    }
}
