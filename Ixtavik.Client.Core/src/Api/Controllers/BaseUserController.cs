/*
 * Exposes user create, read, update and delete over HTTP as an abstract base that a concrete
 * controller subclasses to get routes under api/ followed by that controller's name. Each action
 * hands its work to the injected IUserService and wraps the outcome in the ApiResponse envelope.
 * The actions reject requests themselves only in three cases: GetUser returns 404 when the service
 * gives back null, and CreateUser and UpdateUser return 400 on invalid model state before calling
 * the service. All actions are virtual, so a subclass can replace any of them.
 */
using Ixtavik.Client.Core.Contracts;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Contracts.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Ixtavik.Client.Core.Api.Controllers;

/// <summary>
/// 用户管理控制器
/// 继承此类：
/// <code>
/// public class UserController : BaseUserController { }
/// </code>
/// </summary>
[ApiController]
[Route("api/[controller]")]
[Produces("application/json")]
public abstract class BaseUserController : ControllerBase
{
    /// <summary>
    /// Protected, so overriding actions in a subclass can call the same service.
    /// </summary>
    protected readonly IUserService _userService;

    /// <summary>
    /// The constructor is protected because the class is abstract; the subclass constructor
    /// receives IUserService from dependency injection and passes it up.
    /// </summary>
    protected BaseUserController(IUserService userService)
    {
        _userService = userService;
    }

    /// <summary>
    /// 获取所有用户列表
    /// </summary>
    /// <returns>用户列表</returns>
    /// <response code="200">查询成功，返回用户列表</response>
    /// <response code="500">服务器内部错误</response>
    [HttpGet]
    [ProducesResponseType(typeof(ApiResponse<object>), StatusCodes.Status200OK)]
    public virtual async Task<IActionResult> GetUsers()
    {
        var users = await _userService.GetAllAsync();
        // The list is typed as object in the envelope, matching the ApiResponse<object> declared
        // for 200.
        return Ok(ApiResponse<object>.Ok(users, "查询成功"));
    }

    /// <summary>
    /// 根据ID获取用户详情
    /// </summary>
    /// <param name="id">用户ID</param>
    /// <returns>用户详情</returns>
    /// <response code="200">查询成功，返回用户详情</response>
    /// <response code="404">用户不存在</response>
    /// <response code="500">服务器内部错误</response>
    [HttpGet("{id}")]
    [ProducesResponseType(typeof(ApiResponse<UserDto>), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiResponse), StatusCodes.Status404NotFound)]
    public virtual async Task<IActionResult> GetUser(int id)
    {
        var user = await _userService.GetByIdAsync(id);
        // A null from GetByIdAsync is the only signal of a missing user, and it is turned into 404
        // with code USER_NOT_FOUND.
        if (user == null)
        {
            return NotFound(ApiResponse.Fail("用户不存在", "USER_NOT_FOUND"));
        }

        return Ok(ApiResponse<UserDto>.Ok(user, "查询成功"));
    }

    /// <summary>
    /// 创建新用户
    /// </summary>
    /// <param name="dto">用户创建数据</param>
    /// <returns>创建成功的用户</returns>
    /// <response code="201">创建成功，返回用户信息</response>
    /// <response code="400">请求数据验证失败</response>
    /// <response code="500">服务器内部错误</response>
    [HttpPost]
    [ProducesResponseType(typeof(ApiResponse<UserDto>), StatusCodes.Status201Created)]
    [ProducesResponseType(typeof(ApiResponse), StatusCodes.Status400BadRequest)]
    public virtual async Task<IActionResult> CreateUser([FromBody] CreateUserDto dto)
    {
        // With [ApiController], invalid bodies are normally answered with 400 before the action
        // runs, so this branch takes effect only when that automatic response is turned off.
        if (!ModelState.IsValid)
        {
            return BadRequest(ApiResponse.Fail("数据验证失败", "VALIDATION_ERROR"));
        }

        var user = await _userService.CreateAsync(dto);
        // CreatedAtAction points the Location header at GetUser; for a subclass named
        // UserController and a new Id of 42, it becomes api/User/42 with status 201.
        return CreatedAtAction(nameof(GetUser), new { id = user.Id }, ApiResponse<UserDto>.Ok(user, "创建用户成功"));
    }

    /// <summary>
    /// 更新用户信息
    /// </summary>
    /// <param name="id">用户ID</param>
    /// <param name="dto">更新数据</param>
    /// <returns>更新结果</returns>
    /// <response code="200">更新成功</response>
    /// <response code="400">请求数据验证失败</response>
    /// <response code="404">用户不存在</response>
    /// <response code="500">服务器内部错误</response>
    [HttpPut("{id}")]
    [ProducesResponseType(typeof(ApiResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiResponse), StatusCodes.Status404NotFound)]
    public virtual async Task<IActionResult> UpdateUser(int id, [FromBody] UpdateUserDto dto)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest(ApiResponse.Fail("数据验证失败", "VALIDATION_ERROR"));
        }

        // The 200 reply follows whenever UpdateAsync completes; the id goes to the service without
        // being checked here.
        await _userService.UpdateAsync(id, dto);
        return Ok(ApiResponse.Ok("更新用户成功"));
    }

    /// <summary>
    /// 删除用户
    /// </summary>
    /// <param name="id">用户ID</param>
    /// <returns>删除结果</returns>
    /// <response code="200">删除成功</response>
    /// <response code="404">用户不存在</response>
    /// <response code="500">服务器内部错误</response>
    [HttpDelete("{id}")]
    [ProducesResponseType(typeof(ApiResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiResponse), StatusCodes.Status404NotFound)]
    public virtual async Task<IActionResult> DeleteUser(int id)
    {
        // As with update, success is reported once DeleteAsync returns; no lookup is made first.
        await _userService.DeleteAsync(id);
        return Ok(ApiResponse.Ok("删除用户成功"));
    }

    /// <summary>
    /// 检查用户名是否存在
    /// </summary>
    /// <param name="name">用户名</param>
    /// <returns>是否存在</returns>
    /// <response code="200">检查成功</response>
    /// <response code="500">服务器内部错误</response>
    [HttpGet("check-name/{name}")]
    [ProducesResponseType(typeof(ApiResponse<bool>), StatusCodes.Status200OK)]
    public virtual async Task<IActionResult> CheckUserName(string name)
    {
        var exists = await _userService.UserNameExistsAsync(name);
        // No message is passed, so the envelope carries only the bool.
        return Ok(ApiResponse<bool>.Ok(exists));
    }
}
