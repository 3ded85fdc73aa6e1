/*
 * Tests command-line parsing and generation, per-shop instance locks, the context's repository
 * path and the empty-string date converter, plus serial tests of the instance registry and port
 * picker.
 */
using System.Net;
using System.Net.Sockets;
using Ixtavik.Client.Core.Api.Converters;
using Ixtavik.Client.Core.CommandLine;
using Ixtavik.Client.Core.Enums;
using Ixtavik.Client.Core.Services;
using Ixtavik.Client.Core.Utilities;
using Ixtavik.Client.Example;
using Newtonsoft.Json;

namespace Ixtavik.Client.Core.Tests;

public class UtilityTests
{
    [Fact]
    public void CommandLine_ParseRules()
    {
        // Keys match case-insensitively and the later ShopId beats the earlier one; blank and
        // unknown arguments are ignored, quotes are stripped and "TRUE" counts as true.
        var parsed = CommandLineService.Parse(["--shopid=A", " ", "--Install=\"C:\\a b\"", "--IsBootStartup=TRUE", "--ShopId=B", "--Other=1"]);
        Assert.Equal(("B", "C:\\a b", true), (parsed.StartupShopId, parsed.InstallTarget, parsed.IsBootStartup));

        // An empty value yields an empty string, not null, and "1" after "true" still leaves the
        // boot flag true.
        var edge = CommandLineService.Parse(["--ShopId=", "--IsBootStartup=true", "--IsBootStartup=1"]);
        Assert.Equal("", edge.StartupShopId);
        Assert.True(edge.IsBootStartup);

        // Null input gives defaults.
        var none = CommandLineService.Parse(null!);
        Assert.Equal((null, null, false), (none.StartupShopId, none.InstallTarget, none.IsBootStartup));
    }

    [Fact]
    public void CommandLine_GenerateRoundTrips()
    {
        var original = new CommandLineService { StartupShopId = "s1", InstallTarget = "https://host/setup.exe", IsBootStartup = true };
        string line = original.GenerateCommandLineArgs();
        // Output order is ShopId, quoted Install, lowercase IsBootStartup; splitting on spaces
        // round-trips only because these values contain no spaces.
        Assert.Equal("--ShopId=s1 --Install=\"https://host/setup.exe\" --IsBootStartup=true", line);

        var parsed = CommandLineService.Parse(line.Split(' '));
        Assert.Equal((original.StartupShopId, original.InstallTarget, true), (parsed.StartupShopId, parsed.InstallTarget, parsed.IsBootStartup));
        Assert.Equal("--ShopId=s1", new CommandLineService { StartupShopId = "s1" }.GenerateCommandLineArgs());
    }

    [Fact]
    public void ShopInstanceLock_OneHolderPerPlatformShopAndSubAccount()
    {
        string shop = Guid.NewGuid().ToString("N");
        using var first = new XhsShopInstanceLock();
        using var second = new XhsShopInstanceLock();
        using var subAccount = new XhsShopInstanceLock();
        using var otherPlatform = new PddShopInstanceLock();

        // The lock key covers platform, shop and optional sub-account, so only an identical key
        // collides; a failed attempt leaves IsLocked false.
        Assert.True(first.TryAcquire(shop));
        Assert.False(second.TryAcquire(shop));
        Assert.False(second.IsLocked);
        Assert.True(subAccount.TryAcquire(shop, "sub"));
        Assert.True(otherPlatform.TryAcquire(shop));

        first.Release();
        // Release frees the key for another holder; an empty shop ID is rejected with
        // ArgumentException.
        Assert.True(second.TryAcquire(shop));
        Assert.Throws<ArgumentException>(() => first.TryAcquire(""));
    }

    /// <summary>
    /// Only changes Platform, so the same shop ID forms a different lock key.
    /// </summary>
    private class PddShopInstanceLock : ShopInstanceLock
    {
        protected override PlatformType Platform => PlatformType.Pdd;
    }

    [Fact]
    public async Task ShopContext_PathIsShopIdOnlyWhileInitialized()
    {
        var context = new XhsShopContext();
        var pathProvider = new ShopContextRepositoryPathProvider(context);
        // The provider returns the shop ID only between InitAsync and DisposeAsync; otherwise it
        // throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(pathProvider.GetRepositoryPath);

        await context.InitAsync("shop1");
        Assert.True(context.IsInitialized);
        Assert.Equal("shop1", pathProvider.GetRepositoryPath());

        await context.DisposeAsync();
        Assert.False(context.IsInitialized);
        Assert.Throws<InvalidOperationException>(pathProvider.GetRepositoryPath);
    }

    [Fact]
    public void EmptyStringDateTimeConverter_ReadsEmptyAsNullOrMinValue()
    {
        var settings = new JsonSerializerSettings { Converters = { new EmptyStringDateTimeConverter() } };

        // An empty string becomes null for nullable ReplyTime but DateTime.MinValue for
        // non-nullable CreateTime.
        var empty = JsonConvert.DeserializeObject<XhsAutoReplyLog>("""{ "ReplyTime": "", "CreateTime": "" }""", settings)!;
        Assert.Null(empty.ReplyTime);
        Assert.Equal(DateTime.MinValue, empty.CreateTime);

        // Both space-separated and ISO "T" formats are read.
        var filled = JsonConvert.DeserializeObject<XhsAutoReplyLog>("""{ "ReplyTime": "2026-01-02 03:04:05", "CreateTime": "2026-01-02T00:00:00" }""", settings)!;
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), filled.ReplyTime);
        Assert.Equal(new DateTime(2026, 1, 2), filled.CreateTime);

        // Writing uses "yyyy-MM-dd HH:mm:ss", so the 600 ms are dropped.
        string json = JsonConvert.SerializeObject(new XhsAutoReplyLog { CreateTime = new DateTime(2026, 1, 2, 3, 4, 5, 600) }, settings);
        Assert.Contains("\"CreateTime\":\"2026-01-02 03:04:05\"", json);
    }
}

/// <summary>
/// xUnit runs tests of one collection serially, keeping these apart since they touch static
/// registry state and real local ports.
/// </summary>
[Collection("Host")]
public class InstanceAndPortTests
{
    [Fact]
    public void InstanceManager_RegisterUpdateListUnregister()
    {
        int pid = Environment.ProcessId;
        // 实例以进程号为键：先注销本进程已有的记录（集合共用的宿主）
        InstanceManager.UnregisterInstance();
        InstanceManager.RegisterInstance(5099, "未登录");
        InstanceManager.UpdateAccount("shop1");

        // Exactly one record must match this process and port 5099, and UpdateAccount must have
        // replaced the initial account text.
        var mine = Assert.Single(InstanceManager.GetRunningInstances(), i => i.ProcessId == pid && i.ApiPort == 5099);
        Assert.Equal("shop1", mine.WorkingAccount);

        InstanceManager.UnregisterInstance();
        Assert.DoesNotContain(InstanceManager.GetRunningInstances(), i => i.ProcessId == pid);
    }

    [Fact]
    public void PortManager_SkipsATakenPort()
    {
        int port = PortManager.GetAvailablePort();
        Assert.InRange(port, 5000, 5099);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        try
        {
            // Picks come from 5000 to 5099; with the first free port held on loopback the next
            // pick must be higher, and finally frees the listener even if the assert fails.
            Assert.True(PortManager.GetAvailablePort() > port);
        }
        finally
        {
            listener.Stop();
        }
    }
}
