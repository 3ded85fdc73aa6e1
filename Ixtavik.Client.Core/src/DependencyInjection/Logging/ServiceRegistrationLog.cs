/*
 * Holds one registration as it appears in the DI log: the requested service type, the class that
 * fulfils it, its lifetime, and the assembly name that the log uses to group entries.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Ixtavik.Client.Core.DependencyInjection.Logging;

/// <summary>
/// 服务注册日志记录条目
/// </summary>
internal sealed class ServiceRegistrationLog
{
    /// <summary>
    /// 接口类型
    /// </summary>
    public Type ServiceType { get; }

    /// <summary>
    /// 实现类型
    /// </summary>
    public Type ImplementationType { get; }

    /// <summary>
    /// 生命周期
    /// </summary>
    public ServiceLifetime Lifetime { get; }

    /// <summary>
    /// 实现类所在程序集名称
    /// </summary>
    public string AssemblyName { get; }

    public ServiceRegistrationLog(Type serviceType, Type implementationType, ServiceLifetime lifetime)
    {
        ServiceType = serviceType;
        ImplementationType = implementationType;
        Lifetime = lifetime;
        // Falls back from the simple assembly name to the full display name, then to "Unknown", so
        // grouping by AssemblyName never sees null.
        AssemblyName = implementationType.Assembly.GetName().Name
                       ?? implementationType.Assembly.FullName
                       ?? "Unknown";
    }
}
