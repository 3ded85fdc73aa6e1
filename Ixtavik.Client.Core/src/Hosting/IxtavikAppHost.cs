/*
 * Abstract host that builds a .NET Generic Host with dependency injection and a Kestrel web API on
 * a free localhost port. Subclasses supply the controller assemblies, the API title and global DB
 * setup. Calls must follow this order: StartPhase1Async builds the host without starting it, then
 * runs InitGlobalDbAsync. StartShopApiAsync then starts Kestrel once and registers the port with
 * InstanceManager. ShutdownAsync unregisters, stops and disposes the host, after which Services
 * throws again. Dispose only disposes the host; it does not stop it or unregister it.
 */
using Ixtavik.Client.Core.Api.Converters;
using Ixtavik.Client.Core.Api;
using Ixtavik.Client.Core.DependencyInjection;
using Ixtavik.Client.Core.DependencyInjection.Options;
using Ixtavik.Client.Core.Security;
using Ixtavik.Client.Core.Utilities;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace Ixtavik.Client.Core.Hosting
{
    /// <summary>
    /// Client 通用应用宿主
    /// 
    /// 各客户端通过子类提供平台程序集与全局 DB 初始化，实现与平台解耦
    /// </summary>
    public abstract class IxtavikAppHost : IDisposable
    {
        #region 受保护的抽象成员

        /// <summary>
        /// 获取平台 Controller 所在的程序集列表（用于注册为 Application Parts）
        /// </summary>
        protected abstract Assembly[] GetPlatformAssemblies();

        /// <summary>
        /// API 文档标题（Swagger 展示名称）
        /// </summary>
        protected abstract string ApiTitle { get; }

        /// <summary>
        /// 初始化平台全局 DB 及窗口工厂注入
        ///（Phase 1 调用，完成后再启动 Generic Host）
        /// </summary>
        protected abstract Task InitGlobalDbAsync(IServiceProvider services);

        #endregion

        #region 受保护的虚拟方法

        /// <summary>
        /// （可选）配置额外的 DI 服务，子类可覆盖
        /// </summary>
        protected virtual void ConfigureServices(IServiceCollection services) { }

        #endregion

        #region Services

        /// <summary>
        /// DI 服务提供者（Phase 1 完成后可用）
        /// </summary>
        public IServiceProvider Services
        {
            get
            {
                // _host is null before StartPhase1Async and again after ShutdownAsync, so Services
                // throws in both states.
                return _host?.Services
                    ?? throw new InvalidOperationException("[IxtavikAppHost] Phase 1 尚未完成。请先调用 StartPhase1Async()。");
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Assigned by StartPhase1Async and set back to null by ShutdownAsync.
        /// </summary>
        private IHost? _host;             // Generic Host（初始化 DI 容器）
        private int _apiPort;
        /// <summary>
        /// Prevents a second StartAsync or registration, and tells ShutdownAsync whether there is
        /// an InstanceManager entry to remove.
        /// </summary>
        private bool _isHostStarted;      // Generic Host 是否已启动
        /// <summary>
        /// Lets repeated Dispose calls return without disposing the host twice.
        /// </summary>
        private bool _disposed;

        #endregion

        #region 端口 / URL

        /// <summary>当前 API 端口（Phase 1 完成后有效）</summary>
        public int ApiPort => _apiPort;

        /// <summary>当前 API 基础 URL，例如 http://localhost:9001</summary>
        public string ApiBaseUrl => $"http://localhost:{_apiPort}";

        #endregion

        #region 启动 / 关闭

        /// <summary>
        /// Phase 1：初始化全局服务和平台 DB
        /// </summary>
        /// <param name="configure">可选：自定义 AppHostOptions（覆盖配置文件中的配置）</param>
        public async Task StartPhase1Async(Action<AppHostOptions>? configure = null)
        {
            // 1. 分配端口
            _apiPort = PortManager.GetAvailablePort();

            // 2. 加载配置
            var hostOptions = AppHostOptionsLoader.Load(AppDomain.CurrentDomain.BaseDirectory, configure);

            // 3. 构建 Generic Host（仅构建 DI 容器，不启动 Kestrel）
            _host = Host.CreateDefaultBuilder()
                .ConfigureServices(services =>
                {
                    // GetPlatformAssemblies is called here and again for the MVC application
                    // parts, so a subclass should return the same assemblies on each call.
                    services.AddIxtavikClientCore(hostOptions, GetPlatformAssemblies());
                    // The subclass hook runs after the core registrations. With Microsoft DI, a
                    // single-service resolution returns the last registration, so the subclass can
                    // replace core services here.
                    ConfigureServices(services);
                })
                .ConfigureWebHostDefaults(webBuilder => webBuilder
                    .UseKestrel(options => options.ListenLocalhost(_apiPort))
                    .ConfigureLogging(logging => logging.ClearProviders().SetMinimumLevel(LogLevel.Warning))
                    .ConfigureServices(services =>
                    {
                        // An AuthorizeFilter with no policy requires an authenticated user on
                        // every controller action, except actions marked to allow anonymous
                        // access.
                        var mvcBuilder = services.AddControllers(options =>
                        {
                            // 全局授权过滤器
                            options.Filters.Add(new Microsoft.AspNetCore.Mvc.Authorization.AuthorizeFilter());
                        })
                        .AddNewtonsoftJson(options =>
                        {
                            // Serializes property names in camelCase, so a property named ApiPort
                            // appears as apiPort in responses.
                            options.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                            options.SerializerSettings.Converters.Add(new EmptyStringDateTimeConverter());
                            // 忽略 null 值
                            options.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                            // Dates are written as text with seconds precision and no time zone
                            // offset.
                            options.SerializerSettings.DateFormatString = "yyyy-MM-dd HH:mm:ss";
                        });

                        // Registers each platform assembly so MVC discovers controllers defined
                        // outside the entry assembly.
                        foreach (var asm in GetPlatformAssemblies())
                            mvcBuilder.AddApplicationPart(asm);

                        // CORS 策略
                        services.AddCors(options =>
                            options.AddDefaultPolicy(policy =>
                                policy.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));

                        // Swagger
                        if (hostOptions.EnableSwagger)
                            services.AddIxtavikSwagger(ApiTitle, "v1");

                        // 鉴权
                        services.AddAuthentication("ClientToken")
                            .AddScheme<AuthenticationSchemeOptions, TokenAuthenticationHandler>(
                                "ClientToken", null);
                        // AddAuthentication("ClientToken") makes that scheme the default, so the
                        // global authorize filter authenticates through
                        // TokenAuthenticationHandler.
                        services.AddAuthorization();
                    })
                    .Configure(app =>
                    {
                        // 全局异常处理：NullReferenceException → 403，其他 → 500
                        app.UseExceptionHandler(errApp =>
                        {
                            // Runs for any unhandled request exception. A NullReferenceException
                            // becomes 403 with a login prompt; anything else becomes 500 carrying
                            // the exception's own message.
                            errApp.Run(async ctx =>
                            {
                                var feature = ctx.Features.Get<IExceptionHandlerFeature>();
                                var ex = feature?.Error;
                                var isNullRef = ex is NullReferenceException;
                                ctx.Response.StatusCode = isNullRef ? StatusCodes.Status403Forbidden : StatusCodes.Status500InternalServerError;
                                ctx.Response.ContentType = "application/json";
                                var msg = isNullRef ? "请先登录账号" : (ex?.Message ?? "未知错误");
                                // Serialized with System.Text.Json rather than the MVC Newtonsoft
                                // settings. The camelCase names come from the anonymous type
                                // itself, and null fields such as innerMessage are still written
                                // out.
                                var body = System.Text.Json.JsonSerializer.Serialize(new
                                {
                                    isSuccess = false,
                                    message = msg,
                                    exceptionType = ex?.GetType().FullName,
                                    stackTrace = ex?.StackTrace,
                                    innerMessage = ex?.InnerException?.Message,
                                });
                                await ctx.Response.WriteAsync(body);
                            });
                        });

                        // Middleware order: CORS, then routing, then authentication before
                        // authorization. Authorization sits between routing and endpoints so it
                        // can read the matched endpoint's metadata.
                        app.UseCors();
                        app.UseRouting();
                        app.UseAuthentication();
                        app.UseAuthorization();
                        if (hostOptions.EnableSwagger)
                            app.UseIxtavikSwagger("v1");
                        // Endpoints are mapped last, after every middleware that must see the
                        // request.
                        app.UseEndpoints(endpoints => endpoints.MapControllers());
                    }))
                .Build();

            // 5. 初始化平台全局 DB 和窗口工厂
            await InitGlobalDbAsync(_host.Services);
        }

        /// <summary>
        /// Phase 2：启动 Web API（启动 Kestrel + 注册到 InstanceManager）
        /// </summary>
        public async Task StartShopApiAsync()
        {
            // Phase 2 needs the host built in phase 1, including the port it chose.
            if (_host == null)
                throw new InvalidOperationException("[IxtavikAppHost] 请先调用 StartPhase1Async()。");

            // A second call after a successful start does nothing.
            if (!_isHostStarted)
            {
                // This starts Kestrel listening on the port chosen in phase 1. If it throws,
                // neither the registration nor the started flag below is set.
                await _host.StartAsync();
                // The port is registered only after the server is actually listening, labeled as
                // not logged in.
                InstanceManager.RegisterInstance(_apiPort, "未登录");
                _isHostStarted = true;
                Console.WriteLine($"[IxtavikAppHost] ✅ API 已启动 http://localhost:{_apiPort}");
            }
        }

        /// <summary>
        /// 单店铺关闭时调用（当前无操作）
        /// </summary>
        public Task StopShopApiAsync() => Task.CompletedTask;

        /// <summary>
        /// 关闭整个宿主（Phase 4）
        /// </summary>
        public async Task ShutdownAsync()
        {
            // Does nothing when phase 1 never ran or shutdown already happened.
            if (_host != null)
            {
                // 只有 Phase 2 启动过 Kestrel 才需要取消注册；Phase 1 宿主没有 API，直接释放即可
                if (_isHostStarted)
                    InstanceManager.UnregisterInstance();
                // Gives hosted services and open requests up to five seconds to finish before
                // disposal.
                await _host.StopAsync(TimeSpan.FromSeconds(5));
                _host.Dispose();
                // Clearing the field makes a repeated ShutdownAsync a no-op and makes Services
                // throw afterwards.
                _host = null;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            // Disposes without StopAsync or InstanceManager unregistration. Call ShutdownAsync
            // first for an orderly stop.
            _host?.Dispose();
        }

        #endregion
    }
}
