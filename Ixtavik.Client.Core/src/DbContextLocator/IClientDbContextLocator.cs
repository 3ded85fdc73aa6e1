namespace Ixtavik.Client.Core.DbContextLocator;

/// <summary>
/// 客户端数据库上下文定位器标记
/// </summary>
public interface IClientDbContextLocator
{
}
