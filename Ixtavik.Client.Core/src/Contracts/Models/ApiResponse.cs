/*
 * Non-generic response envelope with object data. Its Ok and Fail hide the generic versions, so
 * callers get an ApiResponse back.
 */
using Microsoft.AspNetCore.Mvc;

namespace Ixtavik.Client.Core.Contracts.Models
{
    /// <summary>
    /// 统一 API 响应包装
    /// </summary>
    public class ApiResponse : ApiResponse<object>
    {
        /// <summary>成功响应（无数据）</summary>
        public static new ApiResponse Ok(string message = "操作成功")
        {
            return new ApiResponse { Success = true, Message = message };
        }

        /// <summary>失败响应</summary>
        public static new ApiResponse Fail(string message, string? errorCode = null)
        {
            // ErrorCode stays null unless given.
            return new ApiResponse { Success = false, Message = message, ErrorCode = errorCode };
        }
    }
}
