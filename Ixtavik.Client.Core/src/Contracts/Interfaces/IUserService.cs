using Ixtavik.Client.Core.Contracts.Models;

namespace Ixtavik.Client.Core.Contracts.Interfaces;

/// <summary>
/// 用户服务接口
/// </summary>
public interface IUserService
{
    /// <summary>
    /// 获取所有用户列表
    /// </summary>
    /// <returns>用户数据传输对象列表</returns>
    Task<List<UserDto>> GetAllAsync();

    /// <summary>
    /// 根据ID获取用户信息
    /// </summary>
    /// <param name="id">用户ID</param>
    /// <returns>用户数据传输对象，如果用户不存在则返回null</returns>
    Task<UserDto?> GetByIdAsync(int id);

    /// <summary>
    /// 创建新用户
    /// </summary>
    /// <param name="dto">用户创建数据传输对象，包含用户名和密码</param>
    /// <returns>创建成功的用户数据传输对象</returns>
    Task<UserDto> CreateAsync(CreateUserDto dto);

    /// <summary>
    /// 更新用户信息
    /// </summary>
    /// <param name="id">用户ID</param>
    /// <param name="dto">用户更新数据传输对象，包含要更新的密码信息</param>
    Task UpdateAsync(int id, UpdateUserDto dto);

    /// <summary>
    /// 删除用户
    /// </summary>
    /// <param name="id">用户ID</param>
    Task DeleteAsync(int id);

    /// <summary>
    /// 检查用户名是否存在
    /// </summary>
    /// <param name="name">要检查的用户名</param>
    /// <returns>如果用户名存在返回true，否则返回false</returns>
    Task<bool> UserNameExistsAsync(string name);
}
