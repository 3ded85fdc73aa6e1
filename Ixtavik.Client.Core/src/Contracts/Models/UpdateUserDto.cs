using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Ixtavik.Client.Core.Contracts.Models
{
    /// <summary>
    /// 更新用户请求DTO
    /// </summary>
    public class UpdateUserDto
    {
        /// <summary>用户名（可选）</summary>
        [StringLength(50, ErrorMessage = "用户名长度不能超过50个字符")]
        public string? Name { get; set; }

        /// <summary>邮箱（可选）</summary>
        [EmailAddress(ErrorMessage = "邮箱格式不正确")]
        public string? Email { get; set; }

        /// <summary>电话号码（可选）</summary>
        [StringLength(20, ErrorMessage = "电话号码长度不能超过20个字符")]
        public string? Phone { get; set; }

        /// <summary>是否激活（可选）</summary>
        public bool? IsActive { get; set; }
    }
}
