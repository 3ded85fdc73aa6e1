namespace Ixtavik.Client.Core.Logging;

/// <summary>
/// 日志上下文提供器。
/// </summary>
public interface ILogContextProvider
{
    /// <summary>
    /// 日志文件路径。
    /// </summary>
    string LogPath { get; }

    /// <summary>
    /// 版本号。
    /// </summary>
    string Version { get; }
}
