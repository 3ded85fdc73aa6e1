/*
 * Supplies the logging pipeline with a per-shop log folder and the entry assembly's version. The
 * version is read once in the constructor and cached. LogPath is rebuilt on every access from the
 * lazily resolved shop context, so it follows whichever shop is current at that moment. It falls
 * back to folder "0" when there is no shop or no ShopId.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DependencyInjection;
using System.Reflection;

namespace Ixtavik.Client.Core.Logging
{
    /// <summary>日志上下文提供类</summary>
    public class LogContextProvider : ILogContextProvider, ISingleton
    {
        /// <summary>上下文提供类（用于获取当前店铺ID, 避免直接注入IShopContext造成序列化死循环依赖）</summary>
        private readonly Lazy<IShopContext> _shopContext;
        /// <summary>缓存的版本号</summary>
        private readonly string _version;

        /// <summary>日志上下文提供类构造函数</summary>
        /// <param name="shopContext">上下文提供类</param>
        public LogContextProvider(Lazy<IShopContext> shopContext)
        {
            _shopContext = shopContext;
            _version = GetVersion();
        }

        /// <summary>获取店铺日志存储路径</summary>
        public string LogPath => Path.Combine("Logs", _shopContext.Value?.ShopId ?? "0");

        /// <summary>获取当前应用程序版本号</summary>
        public string Version => _version;

        /// <summary>从程序集获取版本号</summary>
        private static string GetVersion()
        {
            try
            {
                Version? version = Assembly.GetEntryAssembly()?.GetName().Version;
                return version != null
                    ? $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}"
                    : "1.0.0";
            }
            catch
            {
                // Any failure while reading the assembly gives the same fallback, so building the
                // provider can't throw from here.
                return "1.0.0";
            }
        }
    }
}
