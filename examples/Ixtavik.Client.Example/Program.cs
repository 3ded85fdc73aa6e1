// 示例：扮演平台客户端。用法：dotnet run --project examples/Ixtavik.Client.Example -- --ShopId=demo
using Ixtavik.Client.Core.CommandLine;
using Ixtavik.Client.Core.Security;
using Ixtavik.Client.Core.Utilities;
using Ixtavik.Client.Example;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

var commandLine = CommandLineService.Parse(args);
string? shopId = commandLine.StartupShopId;

using var shopLock = new XhsShopInstanceLock();
// The lock is taken only when a shop id was given. Without one, the process runs with no shop and
// no lock. If another process already holds the lock, the program exits with code 1.
if (!string.IsNullOrEmpty(shopId) && !shopLock.TryAcquire(shopId))
{
    Console.WriteLine($"店铺 {shopId} 已在另一个进程中运行，本进程退出。");
    return 1;
}

using var host = new XhsAppHost(shopId);
await host.StartPhase1Async();
await host.StartShopApiAsync();
InstanceManager.UpdateAccount(string.IsNullOrEmpty(shopId) ? "未登录" : shopId);

Console.WriteLine($"API 地址：{host.ApiBaseUrl}");
Console.WriteLine($"API 令牌（请求头 {TokenAuthenticationHandler.HeaderName}）：{TokenAuthenticationHandler.ApiToken}");
Console.WriteLine("按 Ctrl+C 退出");

// Ctrl+C（或 SIGTERM）由宿主的控制台生命周期接管，触发 ApplicationStopping
var stopping = new TaskCompletionSource();
// TrySetResult is used because the callback may fire more than once. Later calls leave the
// completed task as it is instead of throwing.
host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping.Register(() => stopping.TrySetResult());
await stopping.Task;

await host.ShutdownAsync();
// Shutdown is awaited before the lock is released, so a second process for the same shop cannot
// acquire the lock while this host is still stopping.
shopLock.Release();
return 0;
