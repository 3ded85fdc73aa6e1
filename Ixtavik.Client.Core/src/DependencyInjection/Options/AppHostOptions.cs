namespace Ixtavik.Client.Core.DependencyInjection.Options;

/// <summary>
/// 应用主机配置选项（绑定 appsettings.json 的 AppHost 节）
/// </summary>
public sealed class AppHostOptions
{
    /// <summary>
    /// 是否启用 DI 注册日志写入文件
    /// 开发阶段定位依赖问题时设为 true
    /// </summary>
    public bool EnableDiLog { get; set; }

    /// <summary>
    /// 是否启用 Swagger
    /// </summary>
    public bool EnableSwagger { get; set; }

    /// <summary>
    /// API 访问凭证认证开关
    /// true：外部调用 API 需携带 X-Auth-Key 请求头认证
    /// false：关闭认证，任意请求均可访问
    /// </summary>
    public bool EnableApiAuth { get; set; } = true;

    /// <summary>
    /// 是否启用调试窗口
    /// </summary>
    public bool EnableDebugWindow { get; set; }
}
