namespace Ixtavik.Client.Core.Contracts.Interfaces;

/// <summary>
/// 店铺上下文接口，管理当前登录账号和租户信息。
/// </summary>
public interface IShopContext
{
    /// <summary>
    /// 当前登录账号ID。
    /// </summary>
    string ShopId { get; }

    /// <summary>
    /// 当前登录账号名称。
    /// </summary>
    string ShopName { get; }

    /// <summary>
    /// 是否已初始化
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// 初始化上下文。
    /// </summary>
    Task InitAsync(string shopId,CancellationToken cancellationToken = default);
    /// <summary>
    /// 释放资源
    /// </summary>
    Task DisposeAsync();
}
