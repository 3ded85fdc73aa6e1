/*
 * Generic base for a JSON API controller over order chat messages, built on one injected
 * repository that all actions share. It lists messages with paging and filters, fetches one by id,
 * deletes one or many, disables one, and resends one or many. Each action wraps its result in
 * ApiResponse, using Ok on success or Fail with a code such as NOT_FOUND or INVALID_INPUT.
 * Resending goes through an overridable hook whose base version does nothing, so derived
 * controllers must supply the real sending; both resend actions check existence and the Enable
 * flag before calling that hook.
 */
using System.Threading.Tasks;
using Ixtavik.Client.Core.Contracts.Dto.Inputs;
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.SQLite.Internal;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Ixtavik.Client.Core.Api.Controllers;

/// <summary>
/// 店铺聊天消息控制器
/// </summary>
[ApiController]
[Route("api/[controller]/[action]")]
[Produces("application/json")]
public abstract class BaseOrderImMsgController<TOrderImMsg, TShopDbContextLocator> : ControllerBase
    where TOrderImMsg : OrderImMsg<TShopDbContextLocator>, new()
    where TShopDbContextLocator : class, IShopDbContextLocator
{
    /// <summary>
    /// Assigned once in the constructor and used by every action; it is the only data source this
    /// controller touches.
    /// </summary>
    protected readonly OrderImMsgRepository<TOrderImMsg, TShopDbContextLocator> _repository;

    protected BaseOrderImMsgController(
        OrderImMsgRepository<TOrderImMsg, TShopDbContextLocator> repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// 获取消息列表（支持分页和筛选）
    /// </summary>
    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public virtual async Task<ApiResponse<PagedList<TOrderImMsg>>> GetListAsync(
        [FromQuery] OrderImMsgQuery query)
    {
        // The query bound from the query string is passed unchanged, so paging and filtering rules
        // live entirely in the repository.
        var result = await _repository.GetPagedListAsync(query);
        return ApiResponse<PagedList<TOrderImMsg>>.Ok(result, "查询成功");
    }

    /// <summary>
    /// 根据ID获取消息
    /// </summary>
    [HttpGet("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public virtual async Task<ApiResponse<TOrderImMsg>> GetByIdAsync([FromRoute] long id)
    {
        var message = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        // A missing record is reported inside the ApiResponse body as a Fail with code NOT_FOUND
        // rather than by throwing.
        if (message == null) {
            return ApiResponse<TOrderImMsg>.Fail("发货消息不存在", "NOT_FOUND");
        }

        return ApiResponse<TOrderImMsg>.Ok(message, "");
    }

    /// <summary>
    /// 彻底删除
    /// </summary>
    [HttpDelete("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public virtual async Task<ApiResponse<int>> DeleteAsync([FromRoute] int id)
    {
        // 先检查记录是否存在
        var existing = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        // Looking the record up first lets a missing id return NOT_FOUND instead of an Ok whose
        // result is simply zero.
        if (existing == null) {
            return ApiResponse<int>.Fail("发货消息不存在", "NOT_FOUND");
        }

        var result = await _repository.DeleteAsync(id);
        return ApiResponse<int>.Ok(result, "");
    }

    /// <summary>
    /// 批量删除记录
    /// </summary>
    [HttpPost]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public virtual async Task<ApiResponse<int>> BatchDeleteAsync([FromBody] int[] ids)
    {
        // A null or empty body is rejected before any repository call, so a batch request never
        // succeeds with zero work.
        if (ids == null || ids.Length == 0) {
            return ApiResponse<int>.Fail("请选择要删除的记录", "INVALID_INPUT");
        }

        var deletedCount = 0;
        foreach (var id in ids) {
            var result = await _repository.DeleteAsync(id);
            // This counts ids, not rows: an id whose delete reports 2 still adds one, while a
            // missing or already deleted id adds nothing whenever the repository returns zero for
            // it.
            if (result > 0) {
                deletedCount++;
            }
        }

        return ApiResponse<int>.Ok(deletedCount, $"成功删除 {deletedCount} 条记录");
    }

    /// <summary>
    /// 作废消息
    /// </summary>
    [HttpPost("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public virtual async Task<ApiResponse<string>> DisableAsync([FromRoute] long id)
    {
        // 先检查记录是否存在
        var existing = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        if (existing == null) {
            return ApiResponse<string>.Fail("消息不存在", "NOT_FOUND");
        }

        // The reason text is fixed for manual disabling, and a false result from the repository
        // becomes OPERATION_FAILED.
        var result = await _repository.DisableAsync(id, "手动作废");
        if (!result) {
            return ApiResponse<string>.Fail("作废失败", "OPERATION_FAILED");
        }

        return ApiResponse<string>.Ok("", "作废成功");
    }

    /// <summary>
    /// 重发消息
    /// </summary>
    [HttpPost("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public virtual async Task<ApiResponse<string>> ResendAsync([FromRoute] long id)
    {
        var message = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        if (message == null) {
            return ApiResponse<string>.Fail("消息不存在", "NOT_FOUND");
        }

        // Disabled messages are refused here, but unlike the batch path this single resend does
        // not also check for a Deleted status.
        if (!message.Enable) {
            return ApiResponse<string>.Fail("消息已作废，无法重发", "MESSAGE_DISABLED");
        }

        // 由子类实现具体的重发逻辑
        await OnResendMessageAsync(message);

        // The base hook does nothing, so this success text is only accurate once a derived
        // controller overrides OnResendMessageAsync.
        return ApiResponse<string>.Ok("", "已加入发送队列");
    }

    /// <summary>
    /// 批量重发记录
    /// </summary>
    [HttpPost]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public virtual async Task<ApiResponse<int>> BatchResendAsync([FromBody] long[] ids)
    {
        if (ids == null || ids.Length == 0) {
            return ApiResponse<int>.Fail("请选择要重发的记录", "INVALID_INPUT");
        }

        var count = 0;
        foreach (var id in ids) {
            var message = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
            // Ids that fail any of the three checks are skipped silently; for example ids [1, 2]
            // where 2 is disabled returns a count of 1.
            if (message != null && message.Enable && message.Status != Ixtavik.WebSocket.Models.Enums.CommonStatus.Deleted) {
                // The hook is awaited once per id in turn, so a slow override makes the whole
                // batch take proportionally longer.
                await OnResendMessageAsync(message);
                count++;
            }
        }

        return ApiResponse<int>.Ok(count, $"成功添加 {count} 条消息到发送队列");
    }

    /// <summary>
    /// 重发消息的具体业务逻辑，由子类实现
    /// </summary>
    /// <param name="message">消息实体</param>
    protected virtual async Task OnResendMessageAsync(TOrderImMsg message)
    {
        // 默认实现为空，由子类覆写
        await Task.CompletedTask;
    }
}
