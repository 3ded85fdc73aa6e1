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
        Assert.False(all.ContainsKey("auto_reply_max_count"));
        Assert.Equal("5", all["auto_reply_delay"]);
        Assert.Equal("测试店铺", all["shop_name"]);
        Assert.Equal("false", all["notification_sound_enabled"]);
        Assert.True(File.Exists(Path.Combine(pathProvider.GetRepositoryPath(), "Ixtavik.db")));
    }
}
