/*
 * Authenticates API requests by comparing the X-Auth-Key header with a token the process creates
 * once. ApiToken is a static auto-property, so it is filled before the type is first used and is
 * shared by every handler instance. It holds 16 random bytes written as 32 uppercase hex
 * characters. When EnableApiAuth is true, a request whose header differs from that token fails.
 * When the header matches, or when auth is off, the request succeeds with a principal that carries
 * no claims.
 */
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using Ixtavik.Client.Core.DependencyInjection.Options;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Ixtavik.Client.Core.Security;

/// <summary>
/// API 访问凭证认证处理器（"ClientToken" 方案）
/// EnableApiAuth 为 true 时，请求头 X-Auth-Key 须等于本进程的 API 令牌；为 false 时所有请求均通过
/// </summary>
public class TokenAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    /// <summary>凭证请求头名称</summary>
    public const string HeaderName = "X-Auth-Key";

    /// <summary>API 令牌（进程启动时随机生成一次，由桥接对象交给前端）</summary>
    public static string ApiToken { get; } = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

    private readonly AppHostOptions _hostOptions;

    public TokenAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
        UrlEncoder encoder, IOptions<AppHostOptions> hostOptions)
        : base(options, logger, encoder)
    {
        _hostOptions = hostOptions.Value;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // The header is a StringValues, and comparing it with a string is exact and ordinal. A
        // missing header, a header sent twice, or a token in lowercase hex therefore fails.
        if (_hostOptions.EnableApiAuth && Request.Headers[HeaderName] != ApiToken)
            return Task.FromResult(AuthenticateResult.Fail("API 访问凭证无效"));

        // Passing the scheme name as the authentication type makes IsAuthenticated true, even
        // though the identity has no claims.
        var principal = new ClaimsPrincipal(new ClaimsIdentity(Scheme.Name));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name)));
    }
}
