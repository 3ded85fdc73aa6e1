/*
 * Exposes a reusable HTTP API over auto-reply log records that it reads and deletes through a
 * generic repository, with endpoints for paged listing, lookup by id, single delete and batch
 * delete. Concrete shop controllers derive from the abstract class, supply the log entity and shop
 * database locator types, and receive the repository through the constructor. Every action wraps
 * its outcome in ApiResponse, so a missing record yields a Fail response with a NOT_FOUND code
 * instead of an HTTP error status.
 */
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.SQLite.Extensions;
using Microsoft.AspNetCore.Mvc;

namespace Ixtavik.Client.Core.Api.Controllers;

/// <summary>
/// 自动回复日志基础控制器
/// 提供分页查询、详情查询、删除等通用功能
/// </summary>
[ApiController]
[Route("api/[controller]/[action]")]
[Produces("application/json")]
public abstract class BaseAutoReplyLogController<TAutoReplyLog, TShopDbContextLocator> : ControllerBase
    where TAutoReplyLog : AutoReplyLog<TShopDbContextLocator>, new()
    where TShopDbContextLocator : class, DbContextLocator.IShopDbContextLocator
{
    /// <summary>
    /// Set once in the constructor, shared with subclasses, and the only data access path the
    /// actions use.
    /// </summary>
    protected readonly AutoReplyLogRepository<TAutoReplyLog, TShopDbContextLocator> _repository;

    protected BaseAutoReplyLogController(
        AutoReplyLogRepository<TAutoReplyLog, TShopDbContextLocator> repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// 分页查询日志
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    public virtual async Task<ApiResponse<Ixtavik.SQLite.Internal.PagedList<TAutoReplyLog>>> GetListAsync(
        [FromQuery] Contracts.Dto.Inputs.AutoReplyLogQuery query)
    {
        // Paging and filtering are left to the repository; the query object is bound from the URL
        // query string.
        var result = await _repository.GetPagedListAsync(query);
        return ApiResponse<Ixtavik.SQLite.Internal.PagedList<TAutoReplyLog>>.Ok(result, "查询成功");
    }

    /// <summary>
    /// 获取日志详情
    /// </summary>
    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public virtual async Task<ApiResponse<TAutoReplyLog>> GetByIdAsync([FromRoute] long id)
    {
        // The route id is compared against the IdNo column.
        var log = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        if (log == null)
        {
            return ApiResponse<TAutoReplyLog>.Fail("日志不存在", "NOT_FOUND");
        }
        return ApiResponse<TAutoReplyLog>.Ok(log);
    }

    /// <summary>
    /// 删除日志
    /// </summary>
    [HttpDelete("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public virtual async Task<ApiResponse<int>> DeleteAsync([FromRoute] long id)
    {
        // The record is looked up first so that an unknown id returns NOT_FOUND, not a success
        // carrying the delete call's count.
        var log = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        if (log == null)
        {
            return ApiResponse<int>.Fail("日志不存在", "NOT_FOUND");
        }

        var result = await _repository.DeleteAsync(id);
        return ApiResponse<int>.Ok(result);
    }

    /// <summary>
    /// 批量删除日志
    /// </summary>
    [HttpPost]
    [ProducesResponseType(200)]
    public virtual async Task<ApiResponse<int>> BatchDeleteAsync([FromBody] long[] ids)
    {
        if (ids == null || ids.Length == 0)
        {
            return ApiResponse<int>.Fail("请选择要删除的记录", "INVALID_INPUT");
        }

        // Counts only ids whose delete reported at least one affected row, so ids that delete
        // nothing are skipped without failing the batch; for ids [1, 2, 3] where the third delete
        // returns 0, the result is 2.
        int deletedCount = 0;
        // Each id is deleted by its own awaited call, in array order.
        foreach (var id in ids)
        {
            var result = await _repository.DeleteAsync(id);
            if (result > 0)
            {
                deletedCount++;
            }
        }

        return ApiResponse<int>.Ok(deletedCount, $"成功删除 {deletedCount} 条记录");
    }
}
