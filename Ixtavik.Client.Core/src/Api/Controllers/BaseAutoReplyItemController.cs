/*
 * Generic base controller that exposes list, get-by-id, add, update, delete and batch-delete
 * endpoints for auto-reply items under api/{controller}/{action}. Concrete subclasses fix the item
 * type and the shop database locator, and every action delegates to the shared repository. Results
 * are wrapped in ApiResponse: success goes through Ok with a message, and failure goes through
 * Fail with a code such as NOT_FOUND or VALIDATION_ERROR.
 */
using Ixtavik.Client.Core.Contracts.Dto.Inputs;
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Repositorys;
using Microsoft.AspNetCore.Mvc;

namespace Ixtavik.Client.Core.Api.Controllers;

/// <summary>
/// 答复项控制器
/// </summary>
[ApiController]
[Route("api/[controller]/[action]")]
[Produces("application/json")]
public abstract class BaseAutoReplyItemController<TAutoReplyItem, TShopDbContextLocator> : ControllerBase
    where TAutoReplyItem : AutoReplyItem<TShopDbContextLocator>, new()
    where TShopDbContextLocator : class, IShopDbContextLocator
{
    /// <summary>
    /// 答复项仓储
    /// </summary>
    protected readonly AutoReplyItemRepository<TAutoReplyItem, TShopDbContextLocator> _repository;

    /// <summary>
    /// Derived controllers pass in the repository, and every action uses this one instance.
    /// </summary>
    protected BaseAutoReplyItemController(AutoReplyItemRepository<TAutoReplyItem, TShopDbContextLocator> repository)
    {
        _repository = repository;
    }

    #region Query

    /// <summary>
    /// 获取答复项列表
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    public virtual async Task<ApiResponse<Ixtavik.SQLite.Internal.PagedList<TAutoReplyItem>>> GetListAsync([FromQuery] AutoReplyItemQuery query)
    {
        // Paging and filtering follow whatever the repository does with the query values.
        var res = await _repository.GetPagedListAsync(query);
        return ApiResponse<Ixtavik.SQLite.Internal.PagedList<TAutoReplyItem>>.Ok(res, "查询成功");
    }

    /// <summary>
    /// 根据ID获取答复项
    /// </summary>
    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public virtual async Task<ApiResponse<TAutoReplyItem>> GetByIdAsync([FromRoute] int id)
    {
        // Items are matched on IdNo. A null result becomes a NOT_FOUND failure instead of an
        // exception.
        var item = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        if (item is null)
            return ApiResponse<TAutoReplyItem>.Fail("答复项不存在", "NOT_FOUND");

        return ApiResponse<TAutoReplyItem>.Ok(item);
    }

    #endregion

    #region Add / Update / Delete

    /// <summary>
    /// 添加答复项
    /// </summary>
    [HttpPost]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public virtual async Task<ApiResponse<int>> AddAsync([FromBody] TAutoReplyItem item)
    {
        if (!ModelState.IsValid)
            return ApiResponse<int>.Fail("数据验证失败", "VALIDATION_ERROR");

        // The server sets both timestamps, overwriting any values sent in the body, and uses local
        // time.
        item.CreateTime = DateTime.Now;
        item.ModifyTime = DateTime.Now;

        var res = await _repository.InsertAsync(item);
        return ApiResponse<int>.Ok(res, "添加成功");
    }

    /// <summary>
    /// 更新答复项
    /// </summary>
    [HttpPut]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public virtual async Task<ApiResponse<int>> UpdateAsync([FromBody] TAutoReplyItem item)
    {
        if (!ModelState.IsValid)
            return ApiResponse<int>.Fail("数据验证失败", "VALIDATION_ERROR");

        // The key comes from the body's IdNo. The row must already exist before the whole incoming
        // object replaces it.
        var existing = await _repository.FirstOrDefaultAsync(x => x.IdNo == item.IdNo);
        if (existing is null)
            return ApiResponse<int>.Fail("答复项不存在", "NOT_FOUND");

        // Only ModifyTime is refreshed. CreateTime is stored as the client sent it.
        item.ModifyTime = DateTime.Now;
        var res = await _repository.UpdateAsync(item);
        return ApiResponse<int>.Ok(res, "更新成功");
    }

    /// <summary>
    /// 删除答复项
    /// </summary>
    [HttpDelete("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public virtual async Task<ApiResponse<int>> DeleteAsync([FromRoute] int id)
    {
        // This check ensures a missing id returns NOT_FOUND and the repository delete is never
        // called.
        var existing = await _repository.FirstOrDefaultAsync(x => x.IdNo == id);
        if (existing is null)
            return ApiResponse<int>.Fail("答复项不存在", "NOT_FOUND");

        var res = await _repository.DeleteAsync(id);
        return ApiResponse<int>.Ok(res, "删除成功");
    }

    #endregion

    #region Batch Operations

    /// <summary>
    /// 批量删除答复项
    /// </summary>
    [HttpPost]
    [ProducesResponseType(200)]
    public virtual async Task<ApiResponse<int>> BatchDeleteAsync([FromBody] int[] ids)
    {
        // A null or empty array fails early, so the count below is never reported for no input.
        if (ids == null || ids.Length == 0)
            return ApiResponse<int>.Fail("请选择要删除的记录", "INVALID_INPUT");

        var deletedCount = 0;
        // Each id is deleted in its own repository call, with no existence check. Only calls
        // returning more than zero are counted: for ids [4, 9] returning 1 and 0, deletedCount is
        // 1.
        foreach (var id in ids)
        {
            var result = await _repository.DeleteAsync(id);
            if (result > 0)
                deletedCount++;
        }

        return ApiResponse<int>.Ok(deletedCount, $"成功删除 {deletedCount} 条记录");
    }

    #endregion
}
