// 替代件：代替外部包 Ixtavik.WebSocket.Models 的领域模型，仅含本项目实体、仓储与控制器用到的成员。
using Ixtavik.WebSocket.Models.Enums;

namespace Ixtavik.WebSocket.Models.Domain
{
    /// <summary>自动回复条目</summary>
    public class AutoReplyItem
    {
        /// <summary>编号</summary>
        public virtual long IdNo { get; set; }

        /// <summary>回复类型</summary>
        public ArType ArType { get; set; }

        /// <summary>关键词</summary>
        public string Keyword { get; set; }

        /// <summary>回复内容</summary>
        public string ReplyContent { get; set; }

        /// <summary>启用状态（1 启用，0 停用）</summary>
        public int Enable { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>修改时间</summary>
        public DateTime ModifyTime { get; set; }
    }

    /// <summary>自动回复日志</summary>
    public class AutoReplyLog
    {
        /// <summary>编号</summary>
        public virtual long IdNo { get; set; }

        /// <summary>会话 ID</summary>
        public string SessionId { get; set; }

        /// <summary>消息内容</summary>
        public string MsgContent { get; set; }

        /// <summary>是否回复成功</summary>
        public bool IsSuccess { get; set; }

        /// <summary>操作是否成功</summary>
        public virtual bool IsActionSucc { get; set; }

        /// <summary>操作结果</summary>
        public virtual string ActionResult { get; set; }

        /// <summary>子账号列表</summary>
        public virtual string SubAccountIdList { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>修改时间</summary>
        public DateTime ModifyTime { get; set; }
    }

    /// <summary>订单IM消息</summary>
    public class OrderImMsg
    {
        /// <summary>编号</summary>
        public virtual long IdNo { get; set; }

        /// <summary>订单号</summary>
        public string Tid { get; set; }

        /// <summary>店铺ID</summary>
        public string ShopId { get; set; }

        /// <summary>是否有效（作废后为 false）</summary>
        public bool Enable { get; set; }

        /// <summary>状态</summary>
        public CommonStatus Status { get; set; }

        /// <summary>处理结果说明</summary>
        public string ResultMsg { get; set; }

        /// <summary>创建时间</summary>
        public DateTime CreateTime { get; set; }
    }

    /// <summary>自动发货配置</summary>
    public class AutoShipConfig
    {
    }

    /// <summary>自动补发货配置</summary>
    public class AutoShipReshipConfig
    {
    }

    /// <summary>自动回复配置</summary>
    public class AutoReplyConfig
    {
    }
}

namespace Ixtavik.WebSocket.Models.Dto
{
    /// <summary>订单IM消息 DTO 基类</summary>
    public class OrderImMsgBase
    {
    }

    /// <summary>替换关键词 DTO 基类</summary>
    public class ReplaceKeywordBase
    {
    }

    /// <summary>系统配置 DTO 基类（平台的自动回复配置）</summary>
    public class SystemConfigBase : Domain.AutoReplyConfig
    {
    }
}

namespace Ixtavik.WebSocket.Models.Enums
{
    /// <summary>自动回复类型</summary>
    public enum ArType
    {
        /// <summary>关键词回复</summary>
        Keyword = 0,

        /// <summary>首次回复</summary>
        FirstReply = 1
    }

    /// <summary>通用状态</summary>
    public enum CommonStatus
    {
        /// <summary>正常</summary>
        Normal = 0,

        /// <summary>已删除</summary>
        Deleted = 1
    }
}
