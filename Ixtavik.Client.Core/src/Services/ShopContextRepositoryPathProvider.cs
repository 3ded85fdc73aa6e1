/*
 * Uses the injected context's current shop ID as the repository path, reading it again on each
 * call.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DependencyInjection;

namespace Ixtavik.Client.Core.Services;

/// <summary>
///     基于 IShopContext.ShopId 的默认仓储路径提供器
/// </summary>
public class ShopContextRepositoryPathProvider : IRepositoryPathProvider, ISingleton
{
    private readonly IShopContext _shopContext;

    public ShopContextRepositoryPathProvider(IShopContext shopContext)
    {
        _shopContext = shopContext;
    }

    public string GetRepositoryPath()
    {
        // An empty ID, as ShopContext holds before InitAsync or after DisposeAsync, throws rather
        // than returning an empty path.
        if (string.IsNullOrEmpty(_shopContext.ShopId))
            throw new InvalidOperationException("ShopId未初始化。请在登录成功后通过IShopContext.ShopId = \"shopId\"来设置");

        return _shopContext.ShopId;
    }
}
