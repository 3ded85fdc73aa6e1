namespace Ixtavik.Client.Core.DependencyInjection;

/// <summary>
/// 作用域生命周期标记：实现此接口的类由程序集扫描注册为作用域服务
/// </summary>
public interface IScoped
{
}
