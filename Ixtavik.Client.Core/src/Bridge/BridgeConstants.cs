namespace Ixtavik.Client.Core.Bridge;

/// <summary>
/// 桥接相关常量。
/// </summary>
public static class BridgeConstants
{
    /// <summary>
    /// JavaScript 侧桥接对象的默认挂载名。
    /// </summary>
    public const string AppBridge = "__AppBridge__";
}
