namespace Ixtavik.Client.Core.DbContextLocator;

/// <summary>
/// 日志数据库上下文定位器标记
/// </summary>
public interface ILogsDbContextLocator
{
}
