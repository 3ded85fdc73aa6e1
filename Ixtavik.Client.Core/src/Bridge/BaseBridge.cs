/*
 * Abstract object exposed to page JavaScript through CefSharp. Subclasses implement the window,
 * notification, version, shop and embedded-API queries, while the base class holds the browser and
 * offers helpers that run script in it. EvaluateScriptAsync returns a typed result or default.
 * ExecuteScript issues script without waiting for it to finish. EmitEvent uses ExecuteScript to
 * raise a window CustomEvent whose detail is the JSON form of the given data.
 */
using Ixtavik.Client.Core.Enums;
using CefSharp;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Ixtavik.Client.Core.Bridge
{
    /// <summary>
    /// 基础应用桥接对象
    /// 提供窗口管理、外部链接打开等通用功能
    /// </summary>
    public abstract class BaseBridge
    {
        /// <summary>
        /// Set once in the constructor; all script helpers run against this browser.
        /// </summary>
        protected readonly IWebBrowser _browser;

        /// <summary>获取平台类型</summary>
        public abstract Task<PlatformType> GetPlatformAsync();

        /// <summary>获取窗口类型</summary>
        public abstract Task<WindowType> GetWindowTypeAsync();

        /// <summary>获取应用版本</summary>
        public abstract Task<string> GetVersionAsync();

        /// <summary>获取当前店铺名称</summary>
        public abstract Task<string> GetShopNameAsync();

        /// <summary>最小化窗口</summary>
        public abstract Task MinimizeWindowAsync();

        /// <summary>最大化/还原窗口</summary>
        public abstract Task MaximizeWindowAsync();

        /// <summary>关闭窗口</summary>
        public abstract Task CloseWindowAsync();

        /// <summary>设置窗口标题</summary>
        public abstract Task SetWindowTitleAsync(string title);

        /// <summary>显示系统托盘通知</summary>
        public abstract Task ShowNotificationAsync(string title, string message);

        /// <summary>打开外部URL</summary>
        public abstract Task OpenExternalUrlAsync(string url);

        /// <summary>获取嵌入式 API 服务的基础 URL（子类重写）</summary>
        public abstract Task<string> GetApiServerUrlAsync();

        /// <summary>获取嵌入式 API Bearer Token</summary>
        public abstract Task<string> GetApiTokenAsync();

        protected BaseBridge(IWebBrowser browser)
        {
            _browser = browser;
        }

        /// <summary>执行JavaScript并获取结果</summary>
        protected async Task<T?> EvaluateScriptAsync<T>(string script)
        {
            try
            {
                var result = await _browser.EvaluateScriptAsync(script);
                // A result already of type T is returned as is. Otherwise it is converted with
                // Convert.ChangeType to T, or to T's underlying type when T is nullable: an Int32
                // result of 3 with T = long? becomes 3L. Failed evaluations, null results and
                // conversion exceptions all end as default.
                if (result.Success && result.Result != null)
                    return result.Result is T value ? value : (T)Convert.ChangeType(result.Result, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                return default;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[Bridge] EvaluateScript failed: {ex.Message}");
                return default;
            }
        }

        /// <summary>执行JavaScript（无返回值）</summary>
        protected void ExecuteScript(string script)
        {
            try
            {
                // The returned task is not awaited, so the caller continues at once and this catch
                // only sees exceptions raised while issuing the call.
                _browser.ExecuteScriptAsync(script);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[Bridge] ExecuteScript failed: {ex.Message}");
            }
        }

        /// <summary>触发前端事件</summary>
        protected void EmitEvent(string eventName, object? data = null)
        {
            // Null data becomes the literal null, so listeners see event.detail === null.
            // Otherwise detail is the object's JSON, for example {"id":1}. The event name is
            // placed inside single quotes in the script.
            var dataJson = data != null ? JsonConvert.SerializeObject(data) : "null";
            ExecuteScript($@"
                window.dispatchEvent(new CustomEvent('{eventName}', {{ detail: {dataJson} }}));
            ");
        }
    }
}
