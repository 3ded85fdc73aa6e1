namespace Ixtavik.Client.Core.Logging;

/// <summary>
/// 日志类型枚举。
/// </summary>
public enum LogType
{
    /// <summary>
    /// 运行日志
    /// </summary>
    RunLog = 0,

    /// <summary>
    /// 用户日志
    /// </summary>
    UserLog = 1,
}
