/*
 * Binds the core library's generic base controllers to this example's concrete entity, repository
 * and locator types, with one controller per resource. Each controller takes its repository
 * through a primary constructor and passes it to the base. Four of them also take the ILogger that
 * the global using maps to IxtavikClientBase.Interfaces.ILogger. Their overrides fill hook methods
 * only: each writes one line through the WriteConsoleLog overload that adds the Database target,
 * and then returns a task that has already completed.
 */
using Ixtavik.Client.Core.Api.Controllers;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.WebSocket.Models.Domain;
using Ixtavik.XhsMsgWebSocket.Model.Dto;
using IxtavikClientBase.Interfaces;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Example;

public class UserController(IUserService userService) : BaseUserController(userService);

public class AutoReplyItemController(XhsAutoReplyItemRepository repository)
    : BaseAutoReplyItemController<XhsAutoReplyItem, XhsShopDbContextLocator>(repository);

public class AutoReplyLogController(XhsAutoReplyLogRepository repository)
    : BaseAutoReplyLogController<XhsAutoReplyLog, XhsShopDbContextLocator>(repository);

public class OrderImMsgController(XhsOrderImMsgRepository repository, ILogger logger)
    : BaseOrderImMsgController<XhsOrderImMsgEntity, XhsShopDbContextLocator>(repository)
{
    /// <summary>
    /// Logs the message's IdNo and Tid and does nothing else.
    /// </summary>
    protected override Task OnResendMessageAsync(XhsOrderImMsgEntity message)
    {
        logger.WriteConsoleLog($"消息 {message.IdNo}（订单 {message.Tid}）已加入发送队列", LogLevel.Information, LogTargetFlags.Database);
        return Task.CompletedTask;
    }
}

public class AutoShipConfigController(XhsAutoShipConfigRepository repository, ILogger logger)
    : BaseAutoShipConfigController<AutoShipConfig, XhsShopDbContextLocator>(repository)
{
    protected override Task OnAfterSaveAsync(AutoShipConfig config)
    {
        logger.WriteConsoleLog("自动发货配置已保存", LogLevel.Information, LogTargetFlags.Database);
        return Task.CompletedTask;
    }
}

public class AutoShipReshipConfigController(XhsAutoShipReshipConfigRepository repository, ILogger logger)
    : BaseAutoShipReshipConfigController<AutoShipReshipConfig, XhsShopDbContextLocator>(repository)
{
    protected override Task OnAfterSaveAsync(AutoShipReshipConfig config)
    {
        logger.WriteConsoleLog("自动补发货配置已保存", LogLevel.Information, LogTargetFlags.Database);
        return Task.CompletedTask;
    }
}

/// <summary>
/// Closes the base controller over XhsSystemConfig rather than AutoReplyConfig, which is the same
/// type argument that XhsAutoReplyConfigRepository is built with.
/// </summary>
public class AutoReplyConfigController(XhsAutoReplyConfigRepository repository, ILogger logger)
    : BaseAutoReplyConfigController<XhsSystemConfig, XhsShopDbContextLocator>(repository)
{
    protected override Task OnAfterSaveAsync(XhsSystemConfig config)
    {
        logger.WriteConsoleLog("自动回复配置已保存", LogLevel.Information, LogTargetFlags.Database);
        return Task.CompletedTask;
    }
}
