/*
 * Extension methods that wire Swashbuckle into the embedded API. AddIxtavikSwagger registers one
 * OpenAPI document under the given version name, with generic-aware schema IDs and with XML doc
 * comments read from the output folder. UseIxtavikSwagger serves that JSON and the UI under
 * /swagger. Both methods take a version string, and the two values must match for the UI endpoint
 * to find the document.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ixtavik.Client.Core.Api
{
    /// <summary>
    /// Swagger 配置扩展方法
    /// </summary>
    public static class SwaggerConfiguration
    {
        /// <summary>
        /// 添加 Swagger 服务（含 XML 注释支持）
        /// </summary>
        public static IServiceCollection AddIxtavikSwagger(
            this IServiceCollection services,
            string title = "Ixtavik Client API",
            string version = "v1")
        {
            services.AddSwaggerGen(options =>
            {
                options.SwaggerDoc(version, new OpenApiInfo
                {
                    Title = title,
                    Version = version,
                    Description = "Ixtavik 客户端内嵌 API，支持从 Swagger 生成 TypeScript 类型定义"
                });

                options.CustomSchemaIds(SchemaIdSelector);
                LoadXmlComments(options);
            });

            return services;
        }

        /// <summary>
        /// 使用 Swagger UI
        /// </summary>
        public static IApplicationBuilder UseIxtavikSwagger(
            this IApplicationBuilder app,
            string version = "v1")
        {
            // {documentName} is filled with the name given to SwaggerDoc, so the defaults serve
            // /swagger/v1/swagger.json.
            app.UseSwagger(c => { c.RouteTemplate = "swagger/{documentName}/swagger.json"; });
            app.UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint($"/swagger/{version}/swagger.json", $"Ixtavik API {version}");
                c.RoutePrefix = "swagger";
            });

            return app;
        }

        private static string SchemaIdSelector(Type type)
        {
            // Non-generic types use their bare name, without namespace.
            if (!type.IsGenericType) return type.Name;

            // Example: ApiResponse<List<String>> has name ApiResponse`1, giving base ApiResponse.
            // Its argument List`1 recurses to List_String, so the ID is ApiResponse_List_String.
            var baseName = type.Name.Split('`')[0];
            var genericNames = type.GetGenericArguments().Select(SchemaIdSelector);
            return $"{baseName}_{string.Join("_", genericNames)}";
        }

        /// <summary>
        /// 加载 XML 文档注释
        /// </summary>
        /// <param name="options">Swagger 生成选项</param>
        private static void LoadXmlComments(SwaggerGenOptions options)
        {
            var basePath = AppContext.BaseDirectory;

            // 1) 加载基础目录下所有 Ixtavik.*.xml 注释文件（含 Controller 注释）
            foreach (var xmlPath in Directory.GetFiles(basePath, "Ixtavik.*.xml"))
                options.IncludeXmlComments(xmlPath, true);

            // 2) 补充：加载入口程序集 XML（自定义 Controller）
            var entryAssembly = Assembly.GetEntryAssembly();
            // Assembly.GetEntryAssembly can return null, for instance when called from unmanaged
            // code, so the entry XML is then skipped.
            if (entryAssembly != null)
            {
                // This file is added only if it exists, and it may already have been included by
                // the wildcard pass when its name starts with Ixtavik.
                var entryXmlPath = Path.Combine(basePath, $"{entryAssembly.GetName().Name}.xml");
                if (File.Exists(entryXmlPath))
                    options.IncludeXmlComments(entryXmlPath, true);
            }
        }
    }
}
