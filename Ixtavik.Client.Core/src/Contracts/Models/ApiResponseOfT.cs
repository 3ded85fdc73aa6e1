/*
 * Wraps every API result in one shape: a success flag, a message, an optional error code and
 * optional data. Ok sets Success to true and stores the data, leaving ErrorCode null. Fail sets
 * Success to false with the message and code, leaving Data at its default.
 */
namespace Ixtavik.Client.Core.Contracts.Models
{
    /// <summary>
    /// 统一 API 响应包装（带数据）
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    public class ApiResponse<T>
    {
        /// <summary>是否成功</summary>
        public bool Success { get; set; }

        /// <summary>提示信息</summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>错误码（成功时为 null）</summary>
        public string? ErrorCode { get; set; }

        /// <summary>数据</summary>
        public T? Data { get; set; }

        /// <summary>成功响应</summary>
        public static ApiResponse<T> Ok(T data, string message = "操作成功")
        {
            return new ApiResponse<T> { Success = true, Message = message, Data = data };
        }

        /// <summary>失败响应</summary>
        public static ApiResponse<T> Fail(string message, string? errorCode = null)
        {
            return new ApiResponse<T> { Success = false, Message = message, ErrorCode = errorCode };
        }
    }
}
