// 替代件：代替外部包 Ixtavik.CefCommonNetCore 的驼峰命名转换器。
using System.Reflection;
using CefSharp.JavascriptBinding;

namespace Ixtavik.CefCommonNetCore.CefEx
{
    /// <summary>将 .NET 成员名转换为驼峰形式（GetVersionAsync → getVersionAsync）</summary>
    public class IxtavikCamelCaseJavascriptNameConverter : IJavascriptNameConverter
    {
        public string ConvertToJavascript(MemberInfo memberInfo)
        {
            string name = memberInfo.Name;
            return string.IsNullOrEmpty(name) ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
