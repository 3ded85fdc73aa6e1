/*
 * Sets up the single host shared by the Host collection. TestAppHost widens MVC part discovery.
 * HostFixture starts it with a random shop id and holds an HttpClient carrying the API token, and
 * HostCollection binds the two with parallel runs off. The host goes through StartPhase1Async
 * before StartShopApiAsync, and the client is built only afterwards, from the host's ApiBaseUrl.
 * GetAsync, PostAsync and SendAsync send requests and parse the reply body as a JObject.
 */
using System.Reflection;
using System.Text;
using Ixtavik.Client.Core.Api.Controllers;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Security;
using Ixtavik.Client.Example;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtavik.Client.Core.Tests;

/// <summary>
/// 示例宿主。测试进程的入口程序集是 testhost，MVC 的默认部件发现不到核心库（真实客户端的入口程序集引用它），
/// 因此在平台程序集中补上核心库，另加本测试程序集里用来抛异常的控制器。
/// </summary>
public class TestAppHost(string? shopId) : XhsAppHost(shopId)
{
    protected override Assembly[] GetPlatformAssemblies()
        => [.. base.GetPlatformAssemblies(), typeof(ConsoleLogController).Assembly, typeof(TestAppHost).Assembly];
}

/// <summary>抛出异常的控制器（验证全局异常处理）</summary>
[ApiController]
[Route("api/[controller]/[action]")]
public class FaultController : ControllerBase
{
    [HttpGet]
    public IActionResult NullReference() => throw new NullReferenceException();
}

/// <summary>一个已登录店铺、开启认证的宿主，整个集合共用</summary>
public sealed class HostFixture : IAsyncLifetime
{
    public TestAppHost Host { get; private set; } = null!;

    public HttpClient Client { get; private set; } = null!;

    public IRepositoryPathProvider PathProvider => Host.Services.GetRequiredService<IRepositoryPathProvider>();

    public async Task InitializeAsync()
    {
        // A fresh shop id per fixture gives this run a shop of its own.
        Host = new TestAppHost("t" + Guid.NewGuid().ToString("N"));
        await Host.StartPhase1Async();
        await Host.StartShopApiAsync();
        Client = NewClient(Host, TokenAuthenticationHandler.ApiToken);
    }

    public async Task DisposeAsync()
    {
        await Host.ShutdownAsync();
        Host.Dispose();
    }

    /// <summary>
    /// A null token sends no auth header, which the authentication tests use for unauthenticated
    /// calls.
    /// </summary>
    public static HttpClient NewClient(TestAppHost host, string? token)
    {
        var client = new HttpClient { BaseAddress = new Uri(host.ApiBaseUrl) };
        if (token != null)
            client.DefaultRequestHeaders.Add(TokenAuthenticationHandler.HeaderName, token);
        return client;
    }

    /// <summary>
    /// GetStringAsync throws on a non-success status, so this helper suits only calls expected to
    /// answer 2xx.
    /// </summary>
    public async Task<JObject> GetAsync(string url) => JObject.Parse(await Client.GetStringAsync(url));

    public Task<JObject> PostAsync(string url, object body) => SendAsync(HttpMethod.Post, url, body);

    /// <summary>
    /// Unlike GetAsync, this parses the body whatever the status, so error payloads of 4xx and 5xx
    /// replies stay readable; a null body sends no content.
    /// </summary>
    public async Task<JObject> SendAsync(HttpMethod method, string url, object? body = null)
    {
        var request = new HttpRequestMessage(method, url);
        if (body != null)
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        var response = await Client.SendAsync(request);
        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }
}

/// <summary>
/// Tests in this collection share one HostFixture and never run in parallel, since they use one
/// host and one database.
/// </summary>
[CollectionDefinition("Host", DisableParallelization = true)]
public class HostCollection : ICollectionFixture<HostFixture>;
