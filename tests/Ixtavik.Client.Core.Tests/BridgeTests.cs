/*
 * Checks BaseBridge against test browsers: its registration on the JavaScript object repository,
 * its event emission as dispatched CustomEvent scripts, and its typed script evaluation.
 * TestBridge answers the abstract platform and window members with fixed values and exposes the
 * protected EmitEvent and EvaluateScriptAsync.
 */
using CefSharp;
using CefSharp.ModelBinding;
using Ixtavik.Client.Core.Bridge;
using Ixtavik.Client.Core.Enums;
using Ixtavik.Client.Core.Security;

namespace Ixtavik.Client.Core.Tests;

public class BridgeTests
{
    [Fact]
    public async Task RegisterAppBridge_EmitEventAndEvaluate()
    {
        var browser = new StandInWebBrowser();
        var bridge = new TestBridge(browser);

        browser.RegisterAppBridge(bridge);

        // Registering turns on legacy binding and stores the bridge under
        // BridgeConstants.AppBridge with a DefaultBinder whose name converter camel-cases method
        // names, so GetApiTokenAsync becomes getApiTokenAsync.
        Assert.True(browser.Repository.Settings.LegacyBindingEnabled);
        var (value, options) = browser.Repository.Objects[BridgeConstants.AppBridge];
        Assert.Same(bridge, value);
        var converter = Assert.IsType<DefaultBinder>(options.Binder).JavascriptNameConverter;
        Assert.Equal("getApiTokenAsync", converter.ConvertToJavascript(typeof(BaseBridge).GetMethod(nameof(BaseBridge.GetApiTokenAsync))!));

        // Each emit runs one script, in order; the payload is serialized to JSON as the event
        // detail, and absent data becomes detail: null.
        bridge.Emit("shopChanged", new { ShopId = "s1" });
        bridge.Emit("closed");
        Assert.Contains("window.dispatchEvent(new CustomEvent('shopChanged', { detail: {\"ShopId\":\"s1\"} }));", browser.Scripts[0]);
        Assert.Contains("new CustomEvent('closed', { detail: null })", browser.Scripts[1]);

        // Evaluation on this browser yields default(T), null for string and 0 for int, and the
        // script text is passed through unchanged.
        Assert.Null(await bridge.EvaluateAsync<string>("document.title"));
        Assert.Equal(0, await bridge.EvaluateAsync<int>("1 + 1"));
        Assert.Equal("1 + 1", browser.Scripts.Last());

        // NumberBrowser returns a boxed int, which a plain unbox to double would reject, so
        // reading 2.0 shows the result is converted to T.
        Assert.Equal(2.0, await new TestBridge(new NumberBrowser()).EvaluateAsync<double>("1 + 1"));
    }

    /// <summary>脚本求值答复整数的浏览器（JavaScript 的整数结果以 int 装箱返回）</summary>
    private class NumberBrowser : IWebBrowser
    {
        /// <summary>
        /// Only evaluation is exercised, so the repository is never reached.
        /// </summary>
        public IJavascriptObjectRepository JavascriptObjectRepository => throw new NotSupportedException();
        public Task<JavascriptResponse> EvaluateScriptAsync(string script) => Task.FromResult(new JavascriptResponse { Success = true, Result = 2 });
        public void ExecuteScriptAsync(string script) { }
    }

    /// <summary>平台桥接对象：窗口操作与本测试无关，令牌取自认证处理器</summary>
    private class TestBridge(IWebBrowser browser) : BaseBridge(browser)
    {
        public void Emit(string eventName, object? data = null) => EmitEvent(eventName, data);

        public Task<T?> EvaluateAsync<T>(string script) => EvaluateScriptAsync<T>(script);

        public override Task<PlatformType> GetPlatformAsync() => Task.FromResult(PlatformType.Xhs);
        public override Task<WindowType> GetWindowTypeAsync() => Task.FromResult(WindowType.Settings);
        public override Task<string> GetVersionAsync() => Task.FromResult("1.0.0");
        public override Task<string> GetShopNameAsync() => Task.FromResult("店铺");
        public override Task MinimizeWindowAsync() => Task.CompletedTask;
        public override Task MaximizeWindowAsync() => Task.CompletedTask;
        public override Task CloseWindowAsync() => Task.CompletedTask;
        public override Task SetWindowTitleAsync(string title) => Task.CompletedTask;
        public override Task ShowNotificationAsync(string title, string message) => Task.CompletedTask;
        public override Task OpenExternalUrlAsync(string url) => Task.CompletedTask;
        public override Task<string> GetApiServerUrlAsync() => Task.FromResult("http://localhost:5000");
        public override Task<string> GetApiTokenAsync() => Task.FromResult(TokenAuthenticationHandler.ApiToken);
    }
}
