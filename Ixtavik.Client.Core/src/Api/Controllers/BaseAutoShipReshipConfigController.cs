/*
 * Provides the same get-and-save HTTP API as the auto-ship configuration controller, but for the
 * auto-ship re-ship configuration type. GetAsync returns whatever the repository's get-or-default
 * call yields. SaveAsync checks model state, then stores the posted configuration. It calls the
 * overridable OnAfterSaveAsync hook only after a save that threw nothing. A save exception is
 * turned into a SAVE_ERROR response that carries the exception message.
 */
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.WebSocket.Models.Domain;
using Microsoft.AspNetCore.Mvc;

namespace Ixtavik.Client.Core.Api.Controllers;

/// <summary>
/// 自动补发货配置基础控制器
/// 提供获取配置、保存配置等通用功能
/// </summary>
[ApiController]
[Route("api/[controller]/[action]")]
[Produces("application/json")]
public abstract class BaseAutoShipReshipConfigController<TAutoShipReshipConfig, TShopDbContextLocator> : ControllerBase
    where TAutoShipReshipConfig : AutoShipReshipConfig, new()
    where TShopDbContextLocator : class, DbContextLocator.IShopDbContextLocator
{
    /// <summary>
    /// Set once in the constructor and visible to subclasses, so an override of OnAfterSaveAsync
    /// can reach stored data.
    /// </summary>
    protected readonly AutoShipReshipConfigRepository<TAutoShipReshipConfig, TShopDbContextLocator> _repository;

    protected BaseAutoShipReshipConfigController(
        AutoShipReshipConfigRepository<TAutoShipReshipConfig, TShopDbContextLocator> repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// 获取配置
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    public virtual async Task<ApiResponse<TAutoShipReshipConfig>> GetAsync()
    {
        var config = await _repository.GetOrDefaultAsync();
        return ApiResponse<TAutoShipReshipConfig>.Ok(config, "获取配置成功");
    }

    /// <summary>
    /// 保存配置
    /// </summary>
    [HttpPost]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public virtual async Task<ApiResponse> SaveAsync([FromBody] TAutoShipReshipConfig config)
    {
        if (!ModelState.IsValid)
        {
            return ApiResponse.Fail("数据验证失败", "VALIDATION_ERROR");
        }

        // Null means the save succeeded; both the hook call and the choice of response test this
        // value.
        string errorMsg = null;

        try
        {
            await _repository.SaveAsync(config);
        }
        catch (Exception e)
        {
            // The exception is swallowed and only its message is kept for the response text.
            errorMsg = e.Message;
        }

        // 如果需要热更新配置到服务，可以在这里调用（仅在保存成功后）
        if (errorMsg is null) await OnAfterSaveAsync(config);

        // The hook runs outside the try block, so an exception it throws propagates out of this
        // action and is not reported as SAVE_ERROR.
        return errorMsg is null ? ApiResponse.Ok("保存配置成功") : ApiResponse.Fail("保存失败：" + errorMsg, "SAVE_ERROR");
    }

    /// <summary>
    /// 保存后的钩子方法
    /// 子类可重写此方法来执行额外的操作，例如热更新服务配置
    /// </summary>
    /// <param name="config">保存的配置</param>
    protected virtual Task OnAfterSaveAsync(TAutoShipReshipConfig config)
    {
        // 子类可重写此方法来实现热更新等逻辑
        return Task.CompletedTask;
    }
}
