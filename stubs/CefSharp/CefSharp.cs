// 替身：代替内嵌 Chromium 浏览器 CefSharp，仅含桥接代码用到的类型。浏览器不运行 JavaScript：
// 记录发来的脚本与注册的对象，脚本求值一律答复无结果。
using System.Reflection;
using CefSharp.JavascriptBinding;
using CefSharp.ModelBinding;

namespace CefSharp
{
    /// <summary>浏览器</summary>
    public interface IWebBrowser
    {
        /// <summary>JavaScript 对象注册表</summary>
        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        /// <summary>执行脚本并等待结果</summary>
        Task<JavascriptResponse> EvaluateScriptAsync(string script);

        /// <summary>执行脚本（不等待结果）</summary>
        void ExecuteScriptAsync(string script);
    }

    /// <summary>脚本执行结果</summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public object Result { get; set; }

        public string Message { get; set; }
    }

    /// <summary>JavaScript 对象注册表</summary>
    public interface IJavascriptObjectRepository
    {
        /// <summary>绑定设置</summary>
        JavascriptBindingSettings Settings { get; }

        /// <summary>以指定名称注册对象</summary>
        void Register(string name, object objectToBind, BindingOptions options);
    }

    /// <summary>替身浏览器：记录脚本与注册对象，不运行 JavaScript</summary>
    public class StandInWebBrowser : IWebBrowser
    {
        /// <summary>注册表</summary>
        public StandInJavascriptObjectRepository Repository { get; } = new();

        /// <summary>收到的脚本（按顺序）</summary>
        public List<string> Scripts { get; } = new();

        public IJavascriptObjectRepository JavascriptObjectRepository => Repository;

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            Scripts.Add(script);
            // Every evaluation is recorded and answered with Success false and no Result. A real
            // CefSharp browser runs the script in the page.
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "替身浏览器不运行 JavaScript" });
        }

        /// <summary>
        /// The script is only recorded. Real CefSharp sends it to the page for execution without
        /// waiting for a result.
        /// </summary>
        public void ExecuteScriptAsync(string script) => Scripts.Add(script);
    }

    /// <summary>替身注册表：记录注册的对象及其绑定选项</summary>
    public class StandInJavascriptObjectRepository : IJavascriptObjectRepository
    {
        public JavascriptBindingSettings Settings { get; } = new();

        /// <summary>已注册对象（名称 → 对象与绑定选项）</summary>
        public Dictionary<string, (object Value, BindingOptions Options)> Objects { get; } = new();

        /// <summary>
        /// A second registration under the same name replaces the first. CefSharp's own repository
        /// throws when that name is already bound.
        /// </summary>
        public void Register(string name, object objectToBind, BindingOptions options) => Objects[name] = (objectToBind, options);
    }
}

namespace CefSharp.JavascriptBinding
{
    /// <summary>绑定设置</summary>
    public class JavascriptBindingSettings
    {
        /// <summary>是否启用旧式绑定（页面无需调用 BindObjectAsync）</summary>
        public bool LegacyBindingEnabled { get; set; }
    }

    /// <summary>.NET 成员名到 JavaScript 名称的转换器</summary>
    public interface IJavascriptNameConverter
    {
        string ConvertToJavascript(MemberInfo memberInfo);
    }
}

namespace CefSharp.ModelBinding
{
    /// <summary>参数绑定器</summary>
    public interface IBinder
    {
    }

    /// <summary>默认绑定器</summary>
    public class DefaultBinder : IBinder
    {
        public DefaultBinder(IJavascriptNameConverter javascriptNameConverter)
        {
            JavascriptNameConverter = javascriptNameConverter;
        }

        /// <summary>名称转换器</summary>
        public IJavascriptNameConverter JavascriptNameConverter { get; }
    }

    /// <summary>绑定选项</summary>
    public class BindingOptions
    {
        public IBinder Binder { get; set; }
    }
}
