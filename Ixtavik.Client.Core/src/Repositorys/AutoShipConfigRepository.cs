/*
 * Ties the shop JSON config repository to the auto-ship settings. The base class does the storage,
 * and this class only supplies the key the settings are kept under and a save method typed to the
 * config.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.WebSocket.Models.Domain;

namespace Ixtavik.Client.Core.Repositorys;

/// <summary>
/// 自动发货配置仓储抽象基类
/// </summary>
public abstract class AutoShipConfigRepository<TAutoShipConfig, TShopDbContextLocator> : ShopJsonConfigRepository<TAutoShipConfig, TShopDbContextLocator>
    where TAutoShipConfig : AutoShipConfig, new()
    where TShopDbContextLocator : class, IShopDbContextLocator {

    /// <summary>
    /// 构造函数
    /// </summary>
    public AutoShipConfigRepository(IRepositoryPathProvider pathProvider)
        : base(pathProvider) {
    }

    /// <summary>
    /// 获取配置键名
    /// </summary>
    protected override string ConfigKey => "AutoShipConfig";

    /// <summary>
    /// 保存配置
    /// </summary>
    public async Task<int> SaveAsync(TAutoShipConfig config) {
        // Forwards to the base save and returns its int result unchanged.
        return await base.SaveAsync(config);
    }
}
