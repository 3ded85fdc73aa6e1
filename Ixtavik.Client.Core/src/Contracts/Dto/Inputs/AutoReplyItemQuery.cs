using Ixtavik.WebSocket.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace Ixtavik.Client.Core.Contracts.Dto.Inputs
{
    /// <summary>
    /// 自动回复列表查询参数
    /// </summary>
    public class AutoReplyItemQuery : PageInput
    {
        /// <summary>
        /// 回复类型筛选
        /// </summary>
        public ArType? ArType { get; set; }

        /// <summary>
        /// 关键词搜索（匹配Name、GroupName、Keyword）
        /// </summary>
        public string Keyword { get; set; } = string.Empty;

        /// <summary>
        /// 启用状态筛选
        /// </summary>
        public bool? Enable { get; set; }
    }

    /// <summary>
    /// 分页参数基类
    /// </summary>
    public class PageInput
    {
        /// <summary>
        /// 当前页码（1-100）
        /// </summary>
        [Range(1, 100, ErrorMessage = "页码只能在 1 到 100 之间")]
        public int Page { get; set; } = 1;

        /// <summary>
        /// 每页显示数量（1-500）
        /// </summary>
        [Range(1, 500, ErrorMessage = "每页条数只能在 1 到 500 之间")]
        public int PageSize { get; set; } = 20;
    }
}
