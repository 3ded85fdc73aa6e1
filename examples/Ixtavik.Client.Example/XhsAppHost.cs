/*
 * Supplies the platform-specific parts of the core app host for this example: the API title, the
 * platform assembly list and the database start-up hook. The hook initialises the shop context
 * with the shop id captured by the primary constructor. The same code also declares the shop
 * context, the instance lock bound to PlatformType.Xhs, and the two database locator marker types.
 */
using System.Reflection;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.DependencyInjection;
using Ixtavik.Client.Core.Enums;
using Ixtavik.Client.Core.Hosting;
using Ixtavik.Client.Core.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtavik.Client.Example;

/// <summary>
/// 小红书客户端宿主：提供平台程序集，并在 Phase 1 用店铺ID初始化店铺上下文
/// </summary>
public class XhsAppHost(string? shopId) : IxtavikAppHost
{
    protected override string ApiTitle => "小红书客户端 API";

    /// <summary>
    /// Returns only the assembly that contains XhsAppHost.
    /// </summary>
    protected override Assembly[] GetPlatformAssemblies() => [typeof(XhsAppHost).Assembly];

    protected override async Task InitGlobalDbAsync(IServiceProvider services)
    {
        // 未指定店铺时不初始化，店铺相关接口返回路径提供器的错误信息
        if (!string.IsNullOrEmpty(shopId))
            await services.GetRequiredService<IShopContext>().InitAsync(shopId);
    }
}

/// <summary>小红书店铺上下文</summary>
public class XhsShopContext : ShopContext, ISingleton;

/// <summary>小红书店铺实例锁</summary>
public class XhsShopInstanceLock : ShopInstanceLock
{
    protected override PlatformType Platform => PlatformType.Xhs;
}

/// <summary>小红书店铺数据库定位器</summary>
public class XhsShopDbContextLocator : IShopDbContextLocator;

/// <summary>小红书客户端数据库定位器</summary>
public class XhsClientDbContextLocator : IClientDbContextLocator;
