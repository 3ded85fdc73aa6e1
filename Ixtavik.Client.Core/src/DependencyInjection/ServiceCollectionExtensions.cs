/*
 * Registers every concrete class in the scanned assemblies that implements ITransient, IScoped or
 * ISingleton, giving it the lifetime that its marker names. All public overloads end in the one
 * that takes a built AppHostOptions. That overload collects the loaded non-dynamic assemblies
 * whose name starts with Ixtavik, adds the core assembly and the caller's assemblies, and
 * publishes the options as IOptions<AppHostOptions>. Each class is registered as itself, and each
 * of its other interfaces is forwarded to that registration. Lazy<T> is registered so that T is
 * resolved on first use of Value, and the registrations are logged when EnableDiLog is set.
 */
using System.Reflection;
using Ixtavik.Client.Core.DependencyInjection.Logging;
using Ixtavik.Client.Core.DependencyInjection.Options;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Ixtavik.Client.Core.DependencyInjection;

/// <summary>
/// DI 服务扩展方法
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// 添加 Ixtavik Client Core（自动扫描带 Ixtavik 前缀的程序集），使用默认配置选项
    /// </summary>
    /// <param name="services">服务集合</param>
    /// <param name="additionalAssemblies">额外要扫描的程序集</param>
    public static IServiceCollection AddIxtavikClientCore(this IServiceCollection services,
        params Assembly[] additionalAssemblies)
    {
        // Naming configure: null selects the delegate overload, which then starts from plain
        // defaults.
        return services.AddIxtavikClientCore(configure: null, additionalAssemblies: additionalAssemblies);
    }

    /// <summary>
    /// 添加 Ixtavik Client Core（自动扫描带 Ixtavik 前缀的程序集），支持通过委托配置选项
    /// </summary>
    /// <param name="services">服务集合</param>
    /// <param name="configure">额外的配置委托（最高优先级）</param>
    /// <param name="additionalAssemblies">额外要扫描的程序集</param>
    public static IServiceCollection AddIxtavikClientCore(this IServiceCollection services,
        Action<AppHostOptions>? configure,
        params Assembly[] additionalAssemblies)
    {
        // 优先级：configure 委托 > 默认值
        var options = new AppHostOptions();
        // Options on this path come only from property initialisers and the delegate; no
        // appsettings file is read here.
        configure?.Invoke(options);

        return services.AddIxtavikClientCore(options, additionalAssemblies);
    }

    /// <summary>
    /// 添加 Ixtavik Client Core（自动扫描带 Ixtavik 前缀的程序集），支持预构建选项实例
    /// 适用于需在依赖注入之前加载配置的场景（如调用方先读取 appsettings.json）
    /// </summary>
    /// <param name="services">服务集合</param>
    /// <param name="options">已构建好的选项实例</param>
    /// <param name="additionalAssemblies">额外要扫描的程序集</param>
    public static IServiceCollection AddIxtavikClientCore(this IServiceCollection services,
        AppHostOptions options,
        params Assembly[] additionalAssemblies)
    {
        // 自动扫描所有已加载的 Ixtavik 前缀程序集（排除动态生成的代理/内部实现程序集，避免生成类型扫描失败）
        var ixtavikAssemblies = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic)
            .Where(a => a.GetName().Name?.StartsWith("Ixtavik") ?? false)
            .ToList();

        // 确保包含 Ixtavik.Client.Core 自身的类型
        var coreAssembly = typeof(ITransient).Assembly;
        // Added at the front only if the prefix scan missed it, so the core assembly is never
        // scanned twice; scanning it twice would register each of its classes twice.
        if (!ixtavikAssemblies.Contains(coreAssembly))
            ixtavikAssemblies.Insert(0, coreAssembly);

        // 合并调用方程序集
        if (additionalAssemblies != null && additionalAssemblies.Length > 0)
            foreach (var a in additionalAssemblies.Where(a => !ixtavikAssemblies.Contains(a)))
                ixtavikAssemblies.Add(a);

        // 注册选项（IOptions 方式，预构建实例）
        services.AddSingleton(Microsoft.Extensions.Options.Options.Create(options));

        // 扫描并注册服务
        return services.ScanAndRegister(options.EnableDiLog, ixtavikAssemblies.ToArray());
    }

    /// <summary>
    /// 扫描并注册服务
    /// </summary>
    /// <param name="services">服务集合</param>
    /// <param name="enableDiLog">是否启用 DI 注册日志</param>
    /// <param name="assemblies">要扫描的程序集</param>
    private static IServiceCollection ScanAndRegister(this IServiceCollection services, 
        bool enableDiLog,
        params Assembly[] assemblies)
    {
        // AddIxtavikClientCore always passes at least the core assembly, so this fallback is never
        // reached from there.
        if (assemblies.Length == 0)
            assemblies = [Assembly.GetExecutingAssembly()];

        // Only non-abstract classes are candidates; interfaces, abstract bases and structs are
        // dropped before the marker checks.
        var types = assemblies
            .SelectMany(a => a.GetTypes())
            .Where(t => t is { IsClass: true, IsAbstract: false })
            .ToList();

        var logs = new List<ServiceRegistrationLog>();

        // 注册 Lazy<T> 工厂（延迟加载代理依赖）
        services.AddTransient(typeof(Lazy<>), typeof(LazyFactory<>));

        // Markers are handled in this order, so a class implementing both ITransient and
        // ISingleton is added twice. The container resolves a single service from its last
        // registration, so the singleton one wins.
        RegisterByLifetime(services, types, typeof(ITransient), ServiceLifetime.Transient, logs);
        RegisterByLifetime(services, types, typeof(IScoped), ServiceLifetime.Scoped, logs);
        RegisterByLifetime(services, types, typeof(ISingleton), ServiceLifetime.Singleton, logs);

        // 写入启动日志（EnableDiLog=true 时生效）
        ServiceRegistrationLogger.Write(logs, enableDiLog);

        return services;
    }

    private static void RegisterByLifetime(IServiceCollection services,
        IEnumerable<Type> types,
        Type lifetimeMarker,
        ServiceLifetime lifetime,
        List<ServiceRegistrationLog> logs)
    {
        // IsAssignableFrom also matches classes that get the marker through a base class or
        // through another interface that extends it.
        var implementations = types.Where(t => lifetimeMarker.IsAssignableFrom(t));

        foreach (var impl in implementations)
        {
            // GetInterfaces returns inherited interfaces as well. A class implementing IFoo and
            // IDisposable therefore gets forwards for both, and only the three markers are left
            // out.
            var serviceInterfaces = impl.GetInterfaces()
                .Where(i => !IsLifetimeMarker(i))
                .ToList();

            // Both branches register the class as itself first, because every forward resolves
            // that registration. When the class has no other interface, the forwarding loop has
            // nothing to add.
            if (!serviceInterfaces.Any())
            {
                // 注册实现本身
                RegisterService(services, impl, impl, lifetime, logs);
            }
            else
            {
                // 注册实现本身（解析目标）
                RegisterService(services, impl, impl, lifetime, logs);

                // 对每个接口，转发到具体实现类
                foreach (var iface in serviceInterfaces)
                    RegisterForward(services, iface, impl, lifetime, logs);
            }
        }
    }

    private static bool IsLifetimeMarker(Type type)
    {
        return type == typeof(ITransient) ||
               type == typeof(IScoped) ||
               type == typeof(ISingleton);
    }

    private static void RegisterService(IServiceCollection services,
        Type serviceType, Type implementationType, ServiceLifetime lifetime, List<ServiceRegistrationLog> logs)
    {
        // A type-based descriptor lets the container build the class through its constructor and
        // inject the constructor's dependencies.
        services.Add(new ServiceDescriptor(serviceType, implementationType, lifetime));
        logs.Add(new ServiceRegistrationLog(serviceType, implementationType, lifetime));
    }

    /// <summary>
    /// 接口转发：解析接口时委托给具体实现类
    /// </summary>
    private static void RegisterForward(IServiceCollection services,
        Type serviceType, Type implementationType, ServiceLifetime lifetime, List<ServiceRegistrationLog> logs)
    {
        // The factory resolves the concrete registration. With Singleton or Scoped, the interface
        // and the class therefore give the same instance, e.g. IFoo and Foo share one Foo
        // singleton. With Transient, each resolution builds a new one.
        services.Add(new ServiceDescriptor(serviceType, sp => sp.GetRequiredService(implementationType), lifetime));
        logs.Add(new ServiceRegistrationLog(serviceType, implementationType, lifetime));
    }

    /// <summary>
    /// Lazy&lt;T&gt; 工厂实现
    /// </summary>
    private class LazyFactory<T>(IServiceProvider serviceProvider) : Lazy<T>(serviceProvider.GetRequiredService<T>) where T : class;
}
