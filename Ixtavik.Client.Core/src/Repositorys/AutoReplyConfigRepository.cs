/*
 * Specialises the shop JSON config repository for the auto-reply settings, which are stored under
 * the key "AutoReplyConfig". GetAsync hides the inherited member with new, so it forwards to
 * GetOrDefaultAsync only when it is called through this type or a subclass; a caller holding the
 * base type still reaches the base GetAsync.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.WebSocket.Models.Domain;

namespace Ixtavik.Client.Core.Repositorys;

/// <summary>
/// 自动回复配置仓储抽象基类
/// </summary>
public abstract class AutoReplyConfigRepository<TAutoReplyConfig, TShopDbContextLocator> : ShopJsonConfigRepository<TAutoReplyConfig, TShopDbContextLocator>
    where TAutoReplyConfig : AutoReplyConfig, new()
    where TShopDbContextLocator : class, IShopDbContextLocator {

    /// <summary>
    /// 构造函数
    /// </summary>
    public AutoReplyConfigRepository(IRepositoryPathProvider pathProvider)
        : base(pathProvider) {
    }

    /// <summary>
    /// 获取配置键名
    /// </summary>
    protected override string ConfigKey => "AutoReplyConfig";

    /// <summary>
    /// 获取配置，首次调用时创建并保存默认配置
    /// </summary>
    public new Task<TAutoReplyConfig> GetAsync() => GetOrDefaultAsync();

    /// <summary>
    /// 保存配置
    /// </summary>
    public async Task<int> SaveAsync(TAutoReplyConfig config) {
        // The base qualifier is what sends this to the inherited SaveAsync. An unqualified call
        // with a TAutoReplyConfig argument would bind to this method again and recurse.
        return await base.SaveAsync(config);
    }
}
