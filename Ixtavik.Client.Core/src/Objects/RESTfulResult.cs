namespace Ixtavik.Client.Core.Objects
{
    /// <summary>通用RESTful结果</summary>
    /// <typeparam name="T"></typeparam>
    public class RESTfulResult<T>
    {
        /// <summary>返回状态码</summary>
        public int? StatusCode { get; set; } = null;

        /// <summary>返回的数据</summary>
        public T? Data { get; set; } = default;

        /// <summary>处理是否成功</summary>
        public bool Succeeded { get; set; } = false;

        /// <summary>错误数据</summary>
        public object? Errors { get; set; } = null;

        /// <summary>额外数据</summary>
        public object? Extras { get; set; } = null;

        /// <summary>时间戳</summary>
        public long Timestamp { get; set; } = 0;
    }
}
