/*
 * Generic base controller for one platform's auto-reply configuration. A concrete subclass fixes
 * the config type and the shop database locator, and passes the repository in through its
 * constructor. GET wraps whatever the repository's GetAsync yields in a success envelope. POST
 * checks model state, then writes the whole object through the repository's SaveAsync and turns
 * any exception into a SAVE_ERROR failure. Only after a save succeeds does it run the overridable
 * OnAfterSaveAsync hook. Routes combine the concrete controller's name with the action name.
 */
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.WebSocket.Models.Domain;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Ixtavik.Client.Core.Api.Controllers
{
    /// <summary>
    /// 自动回复配置泛型控制器基类
    /// 通过泛型参数支持不同平台的TAutoReplyConfig和TShopDbContextLocator类型
    /// </summary>
    /// <typeparam name="TAutoReplyConfig">自动回复配置类型</typeparam>
    /// <typeparam name="TShopDbContextLocator">店铺数据库上下文定位器类型</typeparam>
    [ApiController]
    [Route("api/[controller]/[action]")]
    [Produces("application/json")]
    public abstract class BaseAutoReplyConfigController<TAutoReplyConfig, TShopDbContextLocator> : ControllerBase
        where TAutoReplyConfig : AutoReplyConfig, new()
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>
        /// 自动回复配置仓储（子类通过构造函数注入）
        /// </summary>
        protected readonly AutoReplyConfigRepository<TAutoReplyConfig, TShopDbContextLocator> _repository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="repository">自动回复配置仓储</param>
        protected BaseAutoReplyConfigController(
            AutoReplyConfigRepository<TAutoReplyConfig, TShopDbContextLocator> repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// 获取 / 初始化当前店铺自动回复配置
        /// 首次调用自动创建默认配置
        /// </summary>
        /// <returns>自动回复配置</returns>
        [HttpGet]
        [ProducesResponseType(200)]
        public virtual async Task<ApiResponse<TAutoReplyConfig>> GetAsync()
        {
            // The result is wrapped as a success without further checks, so this action never
            // produces a failure envelope itself.
            var config = await _repository.GetAsync();
            return ApiResponse<TAutoReplyConfig>.Ok(config, "获取配置成功");
        }

        /// <summary>
        /// 全量保存自动回复配置
        /// 配置文件约 60KB，直接覆盖保存
        /// </summary>
        /// <param name="config">自动回复配置对象</param>
        /// <returns>保存结果</returns>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public virtual async Task<ApiResponse> SaveAsync([FromBody] TAutoReplyConfig config)
        {
            // [ApiController] normally answers invalid models with an automatic 400 before the
            // action runs, so this branch is reached only when that behaviour is turned off. The
            // VALIDATION_ERROR envelope it returns is sent with HTTP 200, as for any plain
            // returned object.
            if (!ModelState.IsValid)
            {
                return ApiResponse.Fail("数据验证失败", "VALIDATION_ERROR");
            }

            // Only the save sits inside the try: an exception thrown by OnAfterSaveAsync
            // propagates to the caller instead of becoming a SAVE_ERROR response.
            try
            {
                await _repository.SaveAsync(config);
            }
            catch (Exception ex)
            {
                // The exception text is appended to the prefix and sent to the client, and the
                // after-save hook is skipped because control returns here.
                return ApiResponse.Fail("保存失败：" + ex.Message, "SAVE_ERROR");
            }

            // Runs only after a successful save.
            await OnAfterSaveAsync(config);
            return ApiResponse.Ok("保存配置成功");
        }

        /// <summary>
        /// 保存后钩子方法，子类可重写以执行额外操作（如通知引擎、日志记录等）
        /// </summary>
        /// <param name="config">已保存的配置对象</param>
        protected virtual Task OnAfterSaveAsync(TAutoReplyConfig config)
            => Task.CompletedTask;
    }
}
