/*
 * Gives each test a new shop context initialized with a unique ID ("t" plus a GUID's 32 hex
 * digits) and a path provider bound to that context.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Services;
using Ixtavik.Client.Example;

namespace Ixtavik.Client.Core.Tests;

/// <summary>每个测试一个新店铺：店铺上下文 + 默认路径提供器，数据库落在工作目录下以店铺ID命名的文件夹</summary>
internal static class TestShop
{
    public static async Task<(XhsShopContext Context, IRepositoryPathProvider PathProvider)> NewAsync()
    {
        var context = new XhsShopContext();
        await context.InitAsync("t" + Guid.NewGuid().ToString("N"));
        return (context, new ShopContextRepositoryPathProvider(context));
    }
}
