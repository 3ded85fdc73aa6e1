/*
 * Closes the core library's generic repositories over this example's entity and locator types, and
 * marks each one ITransient. The shop repositories take an IRepositoryPathProvider, while the
 * user-info repository takes no constructor argument. The three config repositories override
 * DefaultDataAsync to supply one starting row through XhsDefaultConfig.Of. That row holds the
 * repository's ConfigKey and the JSON of a newly constructed config object, so its values are that
 * type's defaults.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DependencyInjection;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.WebSocket.Models.Domain;
using Ixtavik.XhsMsgWebSocket.Model.Dto;
using Newtonsoft.Json;

namespace Ixtavik.Client.Example;

public class XhsAutoReplyItemRepository(IRepositoryPathProvider pathProvider)
    : AutoReplyItemRepository<XhsAutoReplyItem, XhsShopDbContextLocator>(pathProvider), ITransient;

public class XhsAutoReplyLogRepository(IRepositoryPathProvider pathProvider)
    : AutoReplyLogRepository<XhsAutoReplyLog, XhsShopDbContextLocator>(pathProvider), ITransient;

public class XhsOrderImMsgRepository(IRepositoryPathProvider pathProvider)
    : OrderImMsgRepository<XhsOrderImMsgEntity, XhsShopDbContextLocator>(pathProvider), ITransient;

public class XhsFirstReplyRepository(IRepositoryPathProvider pathProvider)
    : FirstReplyRepository<FirstReply, XhsShopDbContextLocator>(pathProvider), ITransient;

public class XhsUserInfoRepository : UserInfoRepository<XhsUserInfo, XhsClientDbContextLocator>, ITransient;

public class XhsAutoShipConfigRepository(IRepositoryPathProvider pathProvider)
    : AutoShipConfigRepository<AutoShipConfig, XhsShopDbContextLocator>(pathProvider), ITransient
{
    public override Task<IEnumerable<XhsShopConfig>> DefaultDataAsync() => XhsDefaultConfig.Of(ConfigKey, new AutoShipConfig());
}

public class XhsAutoShipReshipConfigRepository(IRepositoryPathProvider pathProvider)
    : AutoShipReshipConfigRepository<AutoShipReshipConfig, XhsShopDbContextLocator>(pathProvider), ITransient
{
    public override Task<IEnumerable<XhsShopConfig>> DefaultDataAsync() => XhsDefaultConfig.Of(ConfigKey, new AutoShipReshipConfig());
}

public class XhsAutoReplyConfigRepository(IRepositoryPathProvider pathProvider)
    : AutoReplyConfigRepository<XhsSystemConfig, XhsShopDbContextLocator>(pathProvider), ITransient
{
    /// <summary>
    /// ConfigKey comes from AutoReplyConfigRepository, so this row's Key is "AutoReplyConfig" and
    /// its Value is the Newtonsoft.Json serialisation of a new XhsSystemConfig.
    /// </summary>
    public override Task<IEnumerable<XhsShopConfig>> DefaultDataAsync() => XhsDefaultConfig.Of(ConfigKey, new XhsSystemConfig());
}

/// <summary>配置仓储的默认数据：一条以配置键保存的 JSON 记录</summary>
internal static class XhsDefaultConfig
{
    public static Task<IEnumerable<XhsShopConfig>> Of(string key, object config)
    {
        // DateTime.Now is read once, so CreateTime and ModifyTime are equal, and both are in local
        // time.
        var now = DateTime.Now;
        XhsShopConfig row = new() { Key = key, Value = JsonConvert.SerializeObject(config), Remark = "默认配置", CreateTime = now, ModifyTime = now };
        // Returns a task that has already completed, holding a one-element array with the row.
        return Task.FromResult<IEnumerable<XhsShopConfig>>([row]);
    }
}
