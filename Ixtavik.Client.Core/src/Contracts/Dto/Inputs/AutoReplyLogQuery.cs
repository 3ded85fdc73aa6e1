namespace Ixtavik.Client.Core.Contracts.Dto.Inputs
{
    /// <summary>
    /// 自动回复日志查询参数
    /// </summary>
    public class AutoReplyLogQuery : PageInput
    {
        /// <summary>买家昵称（模糊匹配）</summary>
        public string? BuyerNick { get; set; }

        /// <summary>消息内容（模糊匹配）</summary>
        public string? MsgContent { get; set; }

        /// <summary>开始时间（含）</summary>
        public DateTime? StartTime { get; set; }

        /// <summary>结束时间（含）</summary>
        public DateTime? EndTime { get; set; }

        /// <summary>会话ID</summary>
        public string? SessionId { get; set; }
    }
}
