/*
 * Abstract base for a shop context that keeps the shop ID, the shop name and an initialized flag
 * behind protected setters. InitAsync records the ID and sets the flag. DisposeAsync clears both,
 * after which InitAsync can run again. Overrides of either method can extend this default
 * behavior.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;

namespace Ixtavik.Client.Core.Services;

/// <summary>
///     店铺上下文基类
/// </summary>
public abstract class ShopContext : IShopContext
{
    private string _shopId = string.Empty;
    private string _shopName = string.Empty;
    private bool _isInitialized;

    /// <summary>
    ///     店铺ID
    /// </summary>
    public string ShopId
    {
        get => _shopId;
        // A null value is stored as an empty string, so ShopId is never null, even after
        // InitAsync(null).
        protected set => _shopId = value ?? string.Empty;
    }

    /// <summary>
    ///     店铺名称
    /// </summary>
    public string ShopName
    {
        get => _shopName;
        protected set => _shopName = value ?? string.Empty;
    }

    /// <summary>
    ///     是否已初始化
    /// </summary>
    public bool IsInitialized
    {
        get => _isInitialized;
        protected set => _isInitialized = value;
    }

    /// <summary>
    ///     异步初始化店铺上下文（基类设置 ShopId 和 IsInitialized）
    /// </summary>
    public virtual Task InitAsync(string shopId, CancellationToken cancellationToken = default)
    {
        ShopId = shopId;
        IsInitialized = true;
        return Task.CompletedTask;
    }

    /// <summary>
    ///     释放资源（基类默认实现：置为未初始化）
    /// </summary>
    public virtual Task DisposeAsync()
    {
        IsInitialized = false;
        ShopId = string.Empty;
        return Task.CompletedTask;
    }
}
