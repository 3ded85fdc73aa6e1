namespace Ixtavik.Client.Core.Contracts.Dto.Inputs
{
    /// <summary>
    /// 订单IM消息查询参数
    /// </summary>
    public class OrderImMsgQuery : PageInput
    {
        /// <summary>订单号</summary>
        public string? Tid { get; set; }

        /// <summary>店铺ID</summary>
        public string? ShopId { get; set; }

        /// <summary>开始时间（含）</summary>
        public DateTime? StartTime { get; set; }

        /// <summary>结束时间（含）</summary>
        public DateTime? EndTime { get; set; }
    }
}
