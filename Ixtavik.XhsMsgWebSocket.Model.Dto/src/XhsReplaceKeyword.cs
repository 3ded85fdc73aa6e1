using Ixtavik.WebSocket.Models.Dto;

namespace Ixtavik.XhsMsgWebSocket.Model.Dto
{
	/// <summary>
	/// 小红书完全匹配关键词
	/// </summary>
	public class XhsReplaceKeyword : ReplaceKeywordBase
	{
	}
}
