/*
 * Provides a shop-specific JSON configuration repository for auto-ship reship settings. It stores
 * them under a fixed key and passes saves through to the base JSON config repository.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.WebSocket.Models.Domain;
using System.Threading.Tasks;

namespace Ixtavik.Client.Core.Repositorys
{
    /// <summary>
    /// 自动发货补发配置仓储。
    /// </summary>
    public abstract class AutoShipReshipConfigRepository<TAutoShipReshipConfig, TShopDbContextLocator>
        : ShopJsonConfigRepository<TAutoShipReshipConfig, TShopDbContextLocator>
        where TAutoShipReshipConfig : AutoShipReshipConfig, new()
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        public AutoShipReshipConfigRepository(IRepositoryPathProvider pathProvider)
            : base(pathProvider)
        {

        }

        /// <summary>
        /// Fixed key that identifies this configuration within the base JSON config storage, shared
        /// by every concrete subclass.
        /// </summary>
        protected override string ConfigKey => "AutoShipReshipConfig";

        /// <summary>保存配置</summary>
        public async Task<int> SaveAsync(TAutoShipReshipConfig config)
        {
            // Passes the work to the base class save and returns its integer result unchanged.
            return await base.SaveAsync(config);
        }
    }
}
