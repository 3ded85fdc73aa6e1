namespace Ixtavik.Client.Core.DependencyInjection;

/// <summary>
/// 单例生命周期标记：实现此接口的类由程序集扫描注册为单例服务
/// </summary>
public interface ISingleton
{
}
