/*
 * Parses and rebuilds the application's --ShopId=, --Install= and --IsBootStartup= switches.
 * Parsing walks the arguments in order, matching each prefix case-insensitively and keeping the
 * text after the first '=' with surrounding spaces and quotes removed. A repeated switch
 * overwrites the earlier value, and unrecognised arguments are ignored. GenerateCommandLineArgs
 * turns the current properties back into one space-separated string that the parser reads back
 * into the same values.
 */
using System;
using System.Text;

namespace Ixtavik.Client.Core.CommandLine
{
    /// <summary>
    /// 命令行参数处理服务
    /// </summary>
    public class CommandLineService
    {
        #region 常量
        private const string PARAM_SHOP_ID = "--ShopId=";
        private const string PARAM_INSTALL = "--Install=";
        private const string PARAM_IS_BOOT_STARTUP = "--IsBootStartup=";
        #endregion

        #region 属性
        /// <summary>
        /// 启动时要切换的店铺ID
        /// </summary>
        public string? StartupShopId { get; set; }

        /// <summary>
        /// 安装路径或URL
        /// </summary>
        public string? InstallTarget { get; set; }

        /// <summary>
        /// 是否自启动
        /// </summary>
        public bool IsBootStartup { get; set; }
        #endregion

        #region 构造函数
        public CommandLineService() { }

        /// <summary>
        /// 使用命令行参数初始化
        /// </summary>
        public CommandLineService(string[] args)
        {
            ParseCommandLineArgs(args);
        }
        #endregion

        #region 解析方法
        /// <summary>
        /// 解析命令行参数
        /// </summary>
        public void ParseCommandLineArgs(string[] args)
        {
            // A null or empty array leaves every property at its default.
            if (args == null || args.Length == 0) return;

            foreach (var arg in args)
            {
                if (string.IsNullOrWhiteSpace(arg)) continue;
                ParseSingleArgument(arg);
            }
        }

        private void ParseSingleArgument(string arg)
        {
            if (arg.StartsWith(PARAM_SHOP_ID, StringComparison.OrdinalIgnoreCase))
            {
                StartupShopId = ExtractValue(arg);
            }
            else if (arg.StartsWith(PARAM_INSTALL, StringComparison.OrdinalIgnoreCase))
            {
                InstallTarget = ExtractValue(arg);
            }
            else if (arg.StartsWith(PARAM_IS_BOOT_STARTUP, StringComparison.OrdinalIgnoreCase))
            {
                var value = ExtractValue(arg);
                // Only true or false, in any case, parse; anything else, including 1 or an empty
                // value, leaves IsBootStartup unchanged.
                if (bool.TryParse(value, out bool isBootStartup))
                    IsBootStartup = isBootStartup;
            }
        }

        private static string ExtractValue(string arg)
        {
            var equalIndex = arg.IndexOf('=');
            // A switch with nothing after '=', such as --ShopId=, yields the empty string, which
            // still replaces any earlier value.
            if (equalIndex <= 0 || equalIndex >= arg.Length - 1)
                return string.Empty;

            var value = arg.Substring(equalIndex + 1);
            // Example: --Install="C:\My App" gives C:\My App. Outer whitespace is trimmed first,
            // then the quotes, so spaces inside the quotes are kept.
            return value.Trim().Trim('"');
        }
        #endregion

        #region 命令行生成
        /// <summary>
        /// 生成命令行参数字符串
        /// </summary>
        public string GenerateCommandLineArgs()
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(StartupShopId))
                sb.Append($"{PARAM_SHOP_ID}{StartupShopId} ");

            // InstallTarget is quoted so that a path with spaces stays one argument, and
            // ExtractValue strips the quotes again on parsing. StartupShopId is written unquoted.
            if (!string.IsNullOrWhiteSpace(InstallTarget))
                sb.Append($"{PARAM_INSTALL}\"{InstallTarget}\" ");

            // false is never written, since a missing switch already parses as false.
            if (IsBootStartup)
                sb.Append($"{PARAM_IS_BOOT_STARTUP}true ");

            // This removes the trailing space left by the last switch; with nothing set, the
            // result is an empty string.
            return sb.ToString().TrimEnd();
        }
        #endregion

        #region 工厂方法
        /// <summary>
        /// 创建并解析命令行参数
        /// </summary>
        public static CommandLineService Parse(string[] args)
        {
            return new CommandLineService(args);
        }
        #endregion
    }
}
