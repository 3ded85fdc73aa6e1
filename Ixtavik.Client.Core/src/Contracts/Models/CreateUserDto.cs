using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Ixtavik.Client.Core.Contracts.Models
{
    /// <summary>
    /// 创建用户请求DTO
    /// </summary>
    public class CreateUserDto
    {
        /// <summary>用户名（必填，1-50字符）</summary>
        [Required(ErrorMessage = "用户名不能为空")]
        [StringLength(50, ErrorMessage = "用户名长度不能超过50个字符")]
        public string Name { get; set; } = string.Empty;

        /// <summary>邮箱（必填，格式验证）</summary>
        [Required(ErrorMessage = "邮箱不能为空")]
        [EmailAddress(ErrorMessage = "邮箱格式不正确")]
        public string Email { get; set; } = string.Empty;

        /// <summary>电话号码（可选，最长20字符）</summary>
        [StringLength(20, ErrorMessage = "电话号码长度不能超过20个字符")]
        public string? Phone { get; set; }
    }
}
