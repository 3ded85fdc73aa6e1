/*
 * Checks how shop configuration is stored. This covers plain key/value configs written by
 * ShopConfigExample and the text parsing helpers on ShopConfig. It also covers JSON-typed configs
 * that are read, defaulted and patched field by field. Each test uses a fresh TestShop path, and
 * everything lands in the Ixtavik.db file under it.
 */
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Examples;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.Client.Example;
using Ixtavik.XhsMsgWebSocket.Model.Dto;
using Newtonsoft.Json.Linq;

namespace Ixtavik.Client.Core.Tests;

public class ShopConfigTests
{
    [Fact]
    public async Task RunAllExamples_StoresConfigsInSQLiteFile()
    {
        var (_, pathProvider) = await TestShop.NewAsync();

        await new ShopConfigExample(pathProvider).RunAllExamplesAsync();

        var repository = new ShopConfigRepository<XhsShopDbContextLocator>(pathProvider);
        var all = await repository.GetAllConfigsAsDictionaryAsync();
        // After the example, auto_reply_max_count is absent, so deleting it again returns false;
        // values are held as text.
        Assert.False(all.ContainsKey("auto_reply_max_count"));
        Assert.Equal("5", all["auto_reply_delay"]);
        Assert.Equal("测试店铺", all["shop_name"]);
        Assert.Equal("false", all["notification_sound_enabled"]);
        // Keys are sorted before comparing, so the prefix query's own order is not checked.
        Assert.Equal(["auto_reply_delay", "auto_reply_enabled"], (await repository.GetConfigsByPrefixAsync("auto_reply_")).Select(c => c.Key).Order());
        Assert.False(await repository.DeleteConfigAsync("auto_reply_max_count"));
        Assert.True(File.Exists(Path.Combine(pathProvider.GetRepositoryPath(), "Ixtavik.db")));
    }

    [Fact]
    public void Extensions_ParseTextWithDefaults()
    {
        // GetBoolValue accepts TRUE in any case and 1, and reads yes as false; for non-numeric
        // text GetIntValue returns the supplied default 7, and GetDateTimeValue returns null.
        var config = new ShopConfig<XhsShopDbContextLocator> { Key = "k", Value = "TRUE" };
        Assert.True(config.GetBoolValue());
        config.Value = "1";
        Assert.True(config.GetBoolValue());
        config.Value = "yes";
        Assert.False(config.GetBoolValue());
        Assert.Equal(7, config.GetIntValue(7));
        Assert.Null(config.GetDateTimeValue());

        // Date values are stored to the whole second, so the 678 ms are dropped on the round trip.
        config.SetDateTimeValue(new DateTime(2026, 1, 2, 3, 4, 5, 678));
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), config.GetDateTimeValue());
        // An int written by SetIntValue reads back as a long.
        config.SetIntValue(42);
        Assert.Equal(42L, config.GetLongValue());
    }

    [Fact]
    public async Task JsonConfig_GetDefaultSaveAndUpdateFields()
    {
        var (_, pathProvider) = await TestShop.NewAsync();
        // Declared as the base type, so GetAsync, GetOrDefaultAsync and the field updates are
        // those of ShopJsonConfigRepository.
        ShopJsonConfigRepository<XhsSystemConfig, XhsShopDbContextLocator> store = new XhsAutoReplyConfigRepository(pathProvider);

        // GetAsync returns null until a value exists; GetOrDefaultAsync stores the default, after
        // which GetAsync finds it.
        Assert.Null(await store.GetAsync());
        var config = await store.GetOrDefaultAsync();
        Assert.NotNull(await store.GetAsync());

        config.EnableOpenSend = true;
        await store.SaveAsync(config);
        // Field updates change only the named properties: EnableOpenSend from the earlier save
        // survives them.
        await store.UpdateFieldAsync(nameof(XhsSystemConfig.DangerKeywords), "加微信");
        await store.UpdateFieldsAsync(new() { [nameof(XhsSystemConfig.FirstReplyContinueMatch)] = true, [nameof(XhsSystemConfig.SkipReplyAfterIntervention)] = false });

        var updated = (await store.GetAsync())!;
        Assert.True(updated.EnableOpenSend);
        Assert.Equal("加微信", updated.DangerKeywords);
        Assert.True(updated.FirstReplyContinueMatch);
        Assert.False(updated.SkipReplyAfterIntervention);
    }

    [Fact]
    public async Task JsonConfig_UnreadableValueReadsAsAbsentAndIsReplacedByDefault()
    {
        var (_, pathProvider) = await TestShop.NewAsync();
        var repository = new XhsAutoShipConfigRepository(pathProvider);
        // Text that is not JSON reads as absent, and GetOrDefaultAsync overwrites it with the
        // serialized default, here {}.
        await repository.SetValueAsync("AutoShipConfig", "{不是JSON");

        Assert.Null(await ((ShopJsonConfigRepository<Ixtavik.WebSocket.Models.Domain.AutoShipConfig, XhsShopDbContextLocator>)repository).GetAsync());
        Assert.NotNull(await repository.GetOrDefaultAsync());
        Assert.Equal("{}", await repository.GetValueAsync("AutoShipConfig"));

        // UpdateFieldAsync on a stored JSON array still leaves an object with Enable set to true.
        await repository.SetValueAsync("AutoShipConfig", "[1]");
        await repository.UpdateFieldAsync("Enable", true);
        Assert.True((bool)JObject.Parse(await repository.GetValueAsync("AutoShipConfig"))["Enable"]!);
    }
}
