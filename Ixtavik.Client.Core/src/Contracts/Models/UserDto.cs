namespace Ixtavik.Client.Core.Contracts.Models
{
    /// <summary>
    /// 用户数据传输对象
    /// </summary>
    public class UserDto
    {
        /// <summary>用户ID</summary>
        public int Id { get; set; }

        /// <summary>用户名</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>邮箱</summary>
        public string Email { get; set; } = string.Empty;

        /// <summary>电话号码</summary>
        public string? Phone { get; set; }

        /// <summary>是否激活</summary>
        public bool IsActive { get; set; }
    }
}
