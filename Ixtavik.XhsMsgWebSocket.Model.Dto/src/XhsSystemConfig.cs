/*
 * Holds per-account reply settings, serialized with Newtonsoft.Json. The boolean reissue switches
 * are views over single bits of one ulong, ReissuriMessageTypeOption, so flipping a switch changes
 * that stored number and loading the number sets every switch at once. The comma-separated
 * DangerKeywords string is parsed lazily into a cached list. Assigning the string clears the
 * cache, and the list itself is excluded from JSON so only the string is persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtavik.WebSocket.Models.Dto;
using Newtonsoft.Json;

namespace Ixtavik.XhsMsgWebSocket.Model.Dto
{
	/// <summary>
	/// 小红书系统配置数据传输模型【配置结构版本1.0】
	/// </summary>
	public class XhsSystemConfig : SystemConfigBase
	{
		/// <summary>
		/// 开启智能消息干预
		/// </summary>
		public bool SkipReplyAfterIntervention { get; set; } = true;

		/// <summary>
		/// 首次回复继续匹配其他规则
		/// </summary>
		public bool FirstReplyContinueMatch { get; set; }

		/// <summary>
		/// 首次回复继续匹配未命中的消息
		/// </summary>
		public bool FirstReplyContinueNoMatch { get; set; } = true;

		/// <summary>
		/// 启用补发订单类型的位操作表示
		/// </summary>
		public ulong ReissuriMessageTypeOption { get; set; } = 0;

		/// <summary>
		/// 开启首次关键词重复回复
		/// </summary>
		public bool EnableTidReissue { get; set; } = true;

		/// <summary>
		/// 小红书完全匹配的关键词集合
		/// </summary>
		public List<XhsReplaceKeyword> ReplaceKeywordList { get; set; } = new List<XhsReplaceKeyword>();

		/// <summary>
		/// 启用付款后发货补发
		/// </summary>
		public bool EnablePaySend {
			// Reads bit 0 (value 1); for example an option value of 0b10011 makes this true.
			get { return (this.ReissuriMessageTypeOption & 0b1) != 0; }
			set {
				// Setting ORs the bit in and clearing ANDs with its complement, so every other
				// flag in the number is left unchanged; the ul suffix keeps the complement a
				// 64-bit unsigned mask.
				if (value)
					this.ReissuriMessageTypeOption |= 0b1;
				else
					this.ReissuriMessageTypeOption &= ~0b1ul;
			}
		}

		/// <summary>
		/// 启用确认收货补发
		/// </summary>
		public bool EnableConfirmSend {
			// Bit 1 (value 2).
			get { return (this.ReissuriMessageTypeOption & 0b10) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b10;
				else
					this.ReissuriMessageTypeOption &= ~0b10ul;
			}
		}

		/// <summary>
		/// 启用交易关闭补发
		/// </summary>
		public bool EnableRefundCreatedSend {
			// Bit 4 (value 16); bits 2 and 3 have no property here, and setters never touch them.
			get { return (this.ReissuriMessageTypeOption & 0b10000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b10000;
				else
					this.ReissuriMessageTypeOption &= ~0b10000ul;
			}
		}

		/// <summary>
		/// 启用用户昵称变更补发
		/// </summary>
		public bool EnableUnConfirmRestrictSend {
			// Bit 5 (value 32).
			get { return (this.ReissuriMessageTypeOption & 0b100000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b100000;
				else
					this.ReissuriMessageTypeOption &= ~0b100000ul;
			}
		}

		/// <summary>
		/// 启用商品风控（黑名单、评审小二风控）（可能拦截）
		/// </summary>
		public bool EnableBlackListRestrictAlertMsgSend {
			// Bit 6 (value 64).
			get { return (this.ReissuriMessageTypeOption & 0b1000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b1000000;
				else
					this.ReissuriMessageTypeOption &= ~0b1000000ul;
			}
		}

		/// <summary>
		/// 启用风控（同类风控&多次退款风控）（买家15天内成交因拍错重拍、退货、退款、补发货物、付款方式变更订单数）（同类风控）
		/// </summary>
		public bool EnableRefundCountRestrictAlertMsgSend {
			// Bit 7 (value 128).
			get { return (this.ReissuriMessageTypeOption & 0b10000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b10000000;
				else
					this.ReissuriMessageTypeOption &= ~0b10000000ul;
			}
		}

		/// <summary>
		/// 启用退款权益不可用风控
		/// </summary>
		public bool EnableRefundDisableSend {
			// Bit 8 (value 256).
			get { return (this.ReissuriMessageTypeOption & 0b100000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b100000000;
				else
					this.ReissuriMessageTypeOption &= ~0b100000000ul;
			}
		}

		/// <summary>
		/// 启用风控（一天内加购/删减/新增宝贝次数 大于等于 2 ）（直接拦截消息&素材消息）
		/// </summary>
		public bool EnableAldsLimitAlertSend {
			// Bit 9 (value 512).
			get { return (this.ReissuriMessageTypeOption & 0b1000000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b1000000000;
				else
					this.ReissuriMessageTypeOption &= ~0b1000000000ul;
			}
		}

		/// <summary>
		/// 启用退款成功补发
		/// </summary>
		public bool EnableRefundSuccessSend {
			// Bit 10 (value 1024).
			get { return (this.ReissuriMessageTypeOption & 0b10000000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b10000000000;
				else
					this.ReissuriMessageTypeOption &= ~0b10000000000ul;
			}
		}

		/// <summary>
		/// 启用发货主动推送补发
		/// </summary>
		public bool EnableSendConfirmSend {
			// Bit 11 (value 2048).
			get { return (this.ReissuriMessageTypeOption & 0b100000000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b100000000000;
				else
					this.ReissuriMessageTypeOption &= ~0b100000000000ul;
			}
		}

		/// <summary>
		/// 启用开启消息补发
		/// </summary>
		public bool EnableOpenSend {
			// Bit 12 (value 4096); starting from 0, enabling EnablePaySend and this switch gives
			// 4097.
			get { return (this.ReissuriMessageTypeOption & 0b1000000000000) != 0; }
			set {
				if (value)
					this.ReissuriMessageTypeOption |= 0b1000000000000;
				else
					this.ReissuriMessageTypeOption &= ~0b1000000000000ul;
			}
		}

		private string _dangerKeywords;
		/// <summary>
		/// 输入风险词库
		/// </summary>
		public string DangerKeywords {
			get => _dangerKeywords;
			set {
				_dangerKeywords = value;
				// Dropping the cache forces the next DangerKeywordsList read to reparse, so a
				// stale list is never returned after the string changes.
				_dangerKeywordsList = null;
			}
		}

		/// <summary>
		/// Null means not yet parsed for the current DangerKeywords value.
		/// </summary>
		private List<string> _dangerKeywordsList;
		/// <summary>
		/// 输入风险词库列表
		/// </summary>
		[JsonIgnore]
		public List<string> DangerKeywordsList {
			get {
				if (_dangerKeywordsList == null) {
					// A null or empty string yields an empty list rather than null. Otherwise the
					// string splits on both the ASCII and the full-width comma and empty pieces
					// are dropped, so "a,，b" gives ["a","b"]; spaces are not trimmed, so "a, b"
					// gives "a" and " b".
					if (String.IsNullOrEmpty(this.DangerKeywords))
						_dangerKeywordsList = new List<string>();
					else
						_dangerKeywordsList = this.DangerKeywords
							.Split(new[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries).ToList();
				}

				// The same list instance is returned until DangerKeywords is reassigned, so a
				// caller's edits to it are seen by later reads.
				return _dangerKeywordsList;
			}
		}
	}
}
