namespace Ixtavik.Client.Core.Logging;

/// <summary>
/// 日志仓储工厂接口
/// </summary>
public interface ILogEntryRepositoryFactory
{
    /// <summary>
    /// 获取或创建当前店铺的日志仓储实例
    /// </summary>
    /// <param name="logPath">日志路径（为空时取当前店铺的路径）</param>
    /// <returns>店铺日志仓储实例</returns>
    Task<ShopLogEntryRepository> GetOrCreateAsync(string? logPath = null);
}
