/*
 * Starts separate TestAppHost instances to check startup and configuration, and uses the shared
 * fixture host for the API-key checks. One test covers instance registration, the port range, DI
 * lifetimes, the DI log file and Swagger, then checks that shutdown unregisters the instance.
 * Another turns authentication off through a local settings file and checks how calls fail without
 * a logged-in shop.
 */
using System.Diagnostics;
using System.Net;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Security;
using Ixtavik.Client.Core.Services;
using Ixtavik.Client.Core.Utilities;
using Ixtavik.Client.Example;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Ixtavik.Client.Core.Tests;

[Collection("Host")]
public class HostTests(HostFixture fixture)
{
    [Fact]
    public async Task Start_RegistersInstanceAndServesSwagger_ShutdownUnregisters()
    {
        var host = new TestAppHost(null);
        // EnableDiLog writes the container registrations to a dated di-log file in the base
        // directory, which is read back below.
        await host.StartPhase1Async(options => options.EnableDiLog = true);
        await host.StartShopApiAsync();
        int pid = Environment.ProcessId;

        // The API port is picked within 5000 to 5099 and listed, with the process id, among
        // InstanceManager's running instances until shutdown.
        Assert.InRange(host.ApiPort, 5000, 5099);
        Assert.Contains(InstanceManager.GetRunningInstances(), i => i.ProcessId == pid && i.ApiPort == host.ApiPort);
        Assert.IsType<UserService>(host.Services.GetRequiredService<IUserService>());
        // Two Lazy resolutions in one scope give different repository instances, so neither the
        // Lazy nor the repository is registered as scoped or singleton.
        using (var scope = host.Services.CreateScope())
            Assert.NotSame(scope.ServiceProvider.GetRequiredService<Lazy<XhsUserInfoRepository>>().Value, scope.ServiceProvider.GetRequiredService<Lazy<XhsUserInfoRepository>>().Value);
        string diLog = Path.Combine(AppContext.BaseDirectory, $"di-log-{DateTime.Today:yyyyMMdd}.log");
        Assert.Contains(typeof(UserService).FullName!, File.ReadAllText(diLog));

        // Swagger is fetched with no token, and its JSON lists the shop endpoints.
        using var client = HostFixture.NewClient(host, null);
        string swagger = await client.GetStringAsync("/swagger/v1/swagger.json");
        Assert.Contains("/api/AutoReplyConfig/Get", swagger);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/swagger/index.html")).StatusCode);

        await host.ShutdownAsync();
        Assert.DoesNotContain(InstanceManager.GetRunningInstances(), i => i.ApiPort == host.ApiPort && i.ProcessId == pid);
    }

    [Fact]
    public async Task ApiKey_RequiredAndChecked()
    {
        using var noKey = HostFixture.NewClient(fixture.Host, null);
        using var wrongKey = HostFixture.NewClient(fixture.Host, "wrong");

        // A missing key and a wrong key both get 401; only the fixture's client, which carries
        // ApiToken, gets through.
        Assert.Equal(HttpStatusCode.Unauthorized, (await noKey.GetAsync("/api/User")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await wrongKey.GetAsync("/api/User")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await fixture.Client.GetAsync("/api/User")).StatusCode);
    }

    [Fact]
    public async Task LocalSettingsTurnAuthOff_WithoutShopTheShopCallsFailAsJson()
    {
        // The local settings file overrides AppHost:EnableApiAuth and has to exist while the host
        // starts; finally deletes it so it does not carry over to other hosts.
        string localSettings = Path.Combine(AppContext.BaseDirectory, "appsettings.local.json");
        File.WriteAllText(localSettings, """{ "AppHost": { "EnableApiAuth": false } }""");
        var host = new TestAppHost(null);
        try
        {
            await host.StartPhase1Async();
            await host.StartShopApiAsync();
        }
        finally
        {
            File.Delete(localSettings);
        }
        using var client = HostFixture.NewClient(host, null);

        // With auth off, the User endpoint answers without a token.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/api/User")).StatusCode);

        // This host has no shop id, so a shop-scoped endpoint fails with 500 and a JSON body whose
        // message starts with the ShopId-not-initialized text.
        var shopCall = await client.GetAsync("/api/AutoReplyItem/GetList");
        Assert.Equal(HttpStatusCode.InternalServerError, shopCall.StatusCode);
        var error = JObject.Parse(await shopCall.Content.ReadAsStringAsync());
        Assert.False((bool)error["isSuccess"]!);
        Assert.StartsWith("ShopId未初始化", (string)error["message"]!);

        // In this shop-less host, the global handler maps a controller's NullReferenceException to
        // 403 with a please-log-in message.
        var nullReference = await client.GetAsync("/api/Fault/NullReference");
        Assert.Equal(HttpStatusCode.Forbidden, nullReference.StatusCode);
        Assert.Equal("请先登录账号", (string)JObject.Parse(await nullReference.Content.ReadAsStringAsync())["message"]!);

        await host.ShutdownAsync();
    }
}
