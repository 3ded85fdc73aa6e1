/*
 * Turns the collected registration entries into a text block and appends it to a per-day log file
 * in the application's base directory. Entries are grouped by assembly name in sorted order and
 * sorted by service type name within each group. Service types that appear more than once are
 * marked inline and listed again in a summary with every implementation. Any failure while
 * building or writing is swallowed so that registration goes on.
 */
using System.Text;

namespace Ixtavik.Client.Core.DependencyInjection.Logging;

/// <summary>
/// DI 服务注册日志输出器：将注册信息写入 {exe目录}/di-log-{yyyyMMdd}.log
/// </summary>
internal static class ServiceRegistrationLogger
{
    /// <summary>
    /// Evaluated on each access, so the date comes from the moment of writing. AppendAllText
    /// creates the file or adds to it, so several runs on the same day share one file.
    /// </summary>
    private static string LogPath =>
        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"di-log-{DateTime.Today:yyyyMMdd}.log");

    internal static void Write(IReadOnlyList<ServiceRegistrationLog> entries, bool enabled)
    {
        if (!enabled || entries.Count == 0) return;

        try
        {
            var sb = new StringBuilder();

            sb.AppendLine($"╔══════════════════════════════════════════════════════════════");
            sb.AppendLine($"║ DI 注册日志  {DateTime.Now:yyyy-MM-dd HH:mm:ss}  共 {entries.Count} 条");
            sb.AppendLine($"╚══════════════════════════════════════════════════════════════");

            // 收集重复注册的接口（同一接口被多次注册）
            var duplicateServices = entries
                .GroupBy(e => e.ServiceType)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToHashSet();

            var grouped = entries
                .GroupBy(e => e.AssemblyName)
                .OrderBy(g => g.Key);

            foreach (var group in grouped)
            {
                sb.AppendLine();
                sb.AppendLine($"  [{group.Key}]");

                foreach (var entry in group.OrderBy(e => e.ServiceType.Name))
                {
                    // Every class is logged once as itself and once per forwarded interface, so a
                    // type is flagged when two classes forward the same interface, e.g. IFoo from
                    // both A and B. It is also flagged when one class carries two lifetime markers
                    // and is registered as itself twice.
                    var isDuplicate = duplicateServices.Contains(entry.ServiceType);
                    var mark = isDuplicate ? " ⚠ 重复" : "";
                    // Lifetime and service name are padded on the right to 12 and 60 characters so
                    // the arrows line up; a longer name just pushes its arrow further right.
                    sb.AppendLine($"    {entry.Lifetime,-12} {entry.ServiceType.FullName,-60} → {entry.ImplementationType.FullName}{mark}");
                }
            }

            sb.AppendLine();

            // 重复注册汇总
            if (duplicateServices.Count > 0)
            {
                sb.AppendLine($"  ── 重复注册汇总（共 {duplicateServices.Count} 个接口有多个实现，GetRequiredService 取最后一条）──");
                // Each duplicated type is listed in name order, followed by all of its entries in
                // the order they were registered.
                foreach (var svc in duplicateServices.OrderBy(t => t.Name))
                {
                    sb.AppendLine($"    {svc.FullName}");
                    foreach (var impl in entries.Where(e => e.ServiceType == svc))
                        sb.AppendLine($"      → {impl.ImplementationType.FullName} [{impl.Lifetime}] ({impl.AssemblyName})");
                }
                sb.AppendLine();
            }

            File.AppendAllText(LogPath, sb.ToString(), Encoding.UTF8);
        }
        catch
        {
            // 日志写入失败不影响主流程
        }
    }
}
