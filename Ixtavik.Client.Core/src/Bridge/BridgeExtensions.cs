/*
 * Registers a bridge instance with a CefSharp browser under the BridgeConstants.AppBridge name so
 * that page script can call its members.
 */
using Ixtavik.CefCommonNetCore.CefEx;
using CefSharp;
using CefSharp.JavascriptBinding;
using CefSharp.ModelBinding;

namespace Ixtavik.Client.Core.Bridge
{
    /// <summary>
    /// 桥接扩展方法（同步版本CefSharp 使用）
    /// </summary>
    public static class BridgeExtensions
    {
        /// <summary>
        /// 注册应用桥接（同步方式）
        /// </summary>
        public static void RegisterAppBridge<TBridge>(this IWebBrowser browser, TBridge bridge)
            where TBridge : BaseBridge
        {
            // Legacy binding makes the object available without the page first calling
            // CefSharp.BindObjectAsync.
            browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            // Arguments passed from script are bound to .NET models using the camel-case name
            // converter.
            var modelBinder = new DefaultBinder(new IxtavikCamelCaseJavascriptNameConverter());
            var bindingOptions = new BindingOptions
            {
                Binder = modelBinder,
            };
            browser.JavascriptObjectRepository.Register(BridgeConstants.AppBridge, bridge, bindingOptions);
        }
    }
}
