using System;
using Ixtavik.WebSocket.Models.Dto;
using Ixtavik.WebSocket.Models.Enums;

namespace Ixtavik.XhsMsgWebSocket.Model.Dto
{
	/// <summary>
	/// 小红书订单IM消息
	/// </summary>
	public class XhsOrderImMsg : OrderImMsgBase
	{
		/// <summary>
		/// 访客信息
		/// </summary>
		public string Uid { get; set; }

		/// <summary>
		/// 请求状态码
		/// </summary>
		public CommonStatus Status { get; set; }

		/// <summary>
		/// 响应时间（本地时间）
		/// </summary>
		public DateTime CreateTimeLocal { get; set; }

		/// <summary>
		/// 错误数据信息
		/// </summary>
		public string ResultMsg { get; set; }
	}
}
