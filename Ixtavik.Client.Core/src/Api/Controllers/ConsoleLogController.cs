/*
 * Serves the console log in two ways. SubscribeAsync keeps a server-sent events connection open
 * and streams ConsoleLogEvent items from the shared ConsoleLogTarget through the base StreamAsync.
 * GetListAsync pages through stored user log entries taken from the repository that the factory
 * returns for the current context.
 */
using System.Threading;
using Ixtavik.Client.Core.Contracts;
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.Logging;
using Ixtavik.Client.Core.Logging.Targets;
using Ixtavik.Client.Core.Sse;
using Ixtavik.SQLite.Extensions;
using Ixtavik.SQLite.Internal;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ILogger = IxtavikClientBase.Interfaces.ILogger;

namespace Ixtavik.Client.Core.Api.Controllers;

/// <summary>
/// 控制台日志控制器。
/// </summary>
[ApiController]
[Route("api/[controller]/[action]")]
[Produces("application/json")]
public class ConsoleLogController : SseControllerBase
{
    private readonly ILogger _logger;
    /// <summary>
    /// This is the source of live events for subscribers.
    /// </summary>
    private readonly ConsoleLogTarget _consoleLogTarget;
    /// <summary>
    /// The factory is asked for the repository on every list request rather than once in the
    /// constructor.
    /// </summary>
    private readonly ILogEntryRepositoryFactory _logRepositoryFactory;
    
    public ConsoleLogController(ILogger logger, ConsoleLogTarget consoleLogTarget, ILogEntryRepositoryFactory logRepositoryFactory)
    {
        _logger = logger;
        _consoleLogTarget = consoleLogTarget;
        _logRepositoryFactory = logRepositoryFactory;
    }
    
    /// <summary>
    /// 订阅控制台日志推送。
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpGet]
    [Produces("text/event-stream")]
    [ProducesResponseType(typeof(void), StatusCodes.Status200OK)]
    public async Task SubscribeAsync(
        CancellationToken cancellationToken)
    {
        // MVC binds this token to the request being aborted, so the stream ends when the client
        // disconnects.
        await StreamAsync<ConsoleLogEvent>(_consoleLogTarget, cancellationToken);
    }

    /// <summary>
    /// 获取分页日志列表
    /// </summary>
    /// <param name="page">页码（从1开始）</param>
    /// <param name="pageSize">每页数量</param>
    /// <returns>日志列表分页数据</returns>
    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ApiResponse<PagedList<LogEntry>>> GetListAsync(
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 20)
    {
        // 参数验证
        if (page < 1) page = 1;
        // Out-of-range values are clamped rather than rejected: page 0 becomes 1, pageSize 0
        // becomes 20, and pageSize 1000 becomes 500.
        if (pageSize < 1) pageSize = 20;
        if (pageSize > 500) pageSize = 500;// 防止一次查询过多数据

        // 查询日志（按时间倒序）
        var query = (await _logRepositoryFactory.GetOrCreateAsync()).Entities
            .Where(x=>x.LogType == LogType.UserLog)
            .OrderByDescending(x => x.CreateTime);
        // Filtering to UserLog and ordering by CreateTime descending happen before paging, so page
        // 1 holds the newest user entries and RunLog entries never appear.
        var result = await query.ToPagedListAsync(page, pageSize);

        return ApiResponse<PagedList<LogEntry>>.Ok(result, "查询成功");
    }
}
