namespace Ixtavik.Client.Core.DbContextLocator;

/// <summary>
/// 店铺数据库上下文定位器标记
/// </summary>
public interface IShopDbContextLocator
{
}
