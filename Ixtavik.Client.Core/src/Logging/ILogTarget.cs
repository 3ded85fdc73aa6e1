namespace Ixtavik.Client.Core.Logging;

/// <summary>
/// 定义日志目标接口（写入器）。
/// </summary>
public interface ILogTarget
{
    /// <summary>
    /// 异步写入单条日志。
    /// </summary>
    /// <param name="logMessage">原始日志对象。</param>
    Task WriteAsync(LogMessage logMessage);
}
