namespace Ixtavik.Client.Core.Services.ExitService
{
    /// <summary>
    /// 应用程序退出上下文
    /// </summary>
    public class ExitContext
    {
    }
}
