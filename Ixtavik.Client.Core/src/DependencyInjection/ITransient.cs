namespace Ixtavik.Client.Core.DependencyInjection;

/// <summary>
/// 瞬时生命周期标记：实现此接口的类由程序集扫描注册为瞬时服务
/// </summary>
public interface ITransient
{
}
