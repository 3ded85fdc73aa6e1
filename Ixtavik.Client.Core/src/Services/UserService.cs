/*
 * Keeps users in an in-memory list for the life of the process, and the class is marked
 * ISingleton. Every method takes the same lock around the list and returns a task that has already
 * completed. GetAllAsync returns a new list that holds the same UserDto objects, so a caller who
 * edits one changes the stored user.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Contracts.Models;
using Ixtavik.Client.Core.DependencyInjection;

namespace Ixtavik.Client.Core.Services;

/// <summary>
/// 用户服务（内存存储，进程内有效）
/// </summary>
public class UserService : IUserService, ISingleton
{
    private readonly List<UserDto> _users = [];
    private readonly object _lock = new();
    private int _lastId;

    public Task<List<UserDto>> GetAllAsync()
    {
        lock (_lock)
            return Task.FromResult(_users.ToList());
    }

    public Task<UserDto?> GetByIdAsync(int id)
    {
        lock (_lock)
            return Task.FromResult(_users.FirstOrDefault(u => u.Id == id));
    }

    public Task<UserDto> CreateAsync(CreateUserDto dto)
    {
        lock (_lock)
        {
            // Ids come from a counter that only grows inside the lock. For example, after creating
            // users 1, 2 and 3 and deleting 3, the next user gets 4, so a deleted id is not
            // reused.
            var user = new UserDto { Id = ++_lastId, Name = dto.Name, Email = dto.Email, Phone = dto.Phone, IsActive = true };
            _users.Add(user);
            return Task.FromResult(user);
        }
    }

    public Task UpdateAsync(int id, UpdateUserDto dto)
    {
        lock (_lock)
        {
            // 只更新传入的字段；用户不存在时不做任何操作
            var user = _users.FirstOrDefault(u => u.Id == id);
            if (user != null)
            {
                // A null field in the DTO means "keep the current value", so Phone cannot be set
                // back to null through this method.
                user.Name = dto.Name ?? user.Name;
                user.Email = dto.Email ?? user.Email;
                user.Phone = dto.Phone ?? user.Phone;
                user.IsActive = dto.IsActive ?? user.IsActive;
            }
        }
        return Task.CompletedTask;
    }

    public Task DeleteAsync(int id)
    {
        lock (_lock)
            _users.RemoveAll(u => u.Id == id);
        return Task.CompletedTask;
    }

    public Task<bool> UserNameExistsAsync(string name)
    {
        lock (_lock)
            return Task.FromResult(_users.Any(u => u.Name == name));
    }
}
