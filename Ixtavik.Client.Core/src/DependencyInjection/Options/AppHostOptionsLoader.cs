/*
 * Builds an AppHostOptions from the AppHost section of up to two JSON files in the given folder,
 * then lets an optional delegate adjust the result.
 */
using Microsoft.Extensions.Configuration;

namespace Ixtavik.Client.Core.DependencyInjection.Options;

/// <summary>
/// 从配置文件加载 AppHostOptions（平台无关）
/// 加载顺序：appsettings.json → appsettings.local.json（本地覆盖）
/// </summary>
internal static class AppHostOptionsLoader
{
    private const string SectionName = "AppHost";

    public static AppHostOptions Load(string basePath, Action<AppHostOptions>? configure = null)
    {
        var configuration = new ConfigurationBuilder()
            .SetBasePath(basePath)
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false)
            .AddJsonFile("appsettings.local.json", optional: true, reloadOnChange: false)
            .Build();

        var options = new AppHostOptions();
        // Keys in appsettings.local.json override the same keys from appsettings.json, and missing
        // files or keys leave the property defaults, e.g. EnableApiAuth stays true. The delegate
        // runs last, so it wins over both files.
        configuration.GetSection(SectionName).Bind(options);
        configure?.Invoke(options);
        return options;
    }
}
