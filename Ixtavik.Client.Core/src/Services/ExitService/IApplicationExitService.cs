namespace Ixtavik.Client.Core.Services.ExitService
{
    /// <summary>
    /// 应用程序退出服务接口
    /// </summary>
    public interface IApplicationExitService
    {
        /// <summary>
        /// 执行退出操作
        /// </summary>
        /// <param name="context">退出上下文</param>
        void Exit(ExitContext context);
    }
}
