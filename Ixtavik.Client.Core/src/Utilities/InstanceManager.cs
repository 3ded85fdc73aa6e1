/*
 * Keeps a list of running client processes in a JSON file in the system temp folder, so instances
 * that share that folder read and write the same record. Each public method loads the whole list,
 * changes it, and saves it back. Registering and listing also drop entries whose process is gone,
 * while unregistering removes only the current process. Failures are written to the console rather
 * than thrown. GetRunningInstances is the exception: it has no handler, so the I/O errors that
 * LoadInstances lets through reach its caller.
 */
using System.Diagnostics;
using Newtonsoft.Json;

namespace Ixtavik.Client.Core.Utilities;

/// <summary>
/// 实例管理器 - 管理多个客户端实例的信息（平台无关）
/// </summary>
public class InstanceManager
{
    /// <summary>
    /// 实例信息
    /// </summary>
    public class InstanceInfo
    {
        public int ProcessId { get; set; }
        public int ApiPort { get; set; }
        public DateTime StartTime { get; set; }
        public string WorkingAccount { get; set; } = "未登录";
        /// <summary>
        /// Set from the local machine when an entry is created in this process; an entry read back
        /// from the file keeps the value stored there.
        /// </summary>
        public string MachineName { get; set; } = Environment.MachineName;
    }

    /// <summary>
    /// Fixed file name, so every instance that uses the same temp folder shares the one list.
    /// </summary>
    private static readonly string InstanceFilePath =
        Path.Combine(Path.GetTempPath(), "Ixtavik.Instances.json");

    /// <summary>
    /// 注册当前实例
    /// </summary>
    public static void RegisterInstance(int port, string account = "未登录")
    {
        try
        {
            // A file that cannot be parsed yields an empty list, and the save that follows then
            // overwrites it with only this instance; a read error is thrown and nothing is saved.
            var instances = LoadInstances();

            // 清理已退出的实例
            instances.RemoveAll(i => !IsProcessRunning(i.ProcessId));

            // 添加当前实例
            var instance = new InstanceInfo
            {
                ProcessId = Process.GetCurrentProcess().Id,
                ApiPort = port,
                StartTime = DateTime.Now,
                WorkingAccount = account
            };

            instances.Add(instance);
            SaveInstances(instances);
            Console.WriteLine("[InstanceManager] ✅ Registered instance: PID=" + Process.GetCurrentProcess().Id + ", Port=" + port);
        }
        catch (Exception ex)
        {
            Console.WriteLine("[InstanceManager] ❌ Failed to register instance: " + ex.Message);
        }
    }

    /// <summary>
    /// 注销当前实例
    /// </summary>
    public static void UnregisterInstance()
    {
        try
        {
            var instances = LoadInstances();
            var currentPid = Process.GetCurrentProcess().Id;

            // Only the current PID is removed; entries of other exited processes stay until the
            // next register or listing.
            instances.RemoveAll(i => i.ProcessId == currentPid);
            SaveInstances(instances);
            Console.WriteLine("[InstanceManager] ✅ Unregistered instance: PID=" + currentPid);
        }
        catch (Exception ex)
        {
            Console.WriteLine("[InstanceManager] ❌ Failed to unregister instance: " + ex.Message);
        }
    }

    /// <summary>
    /// 更新当前实例的账号信息
    /// </summary>
    public static void UpdateAccount(string account)
    {
        try
        {
            var instances = LoadInstances();
            var currentPid = Process.GetCurrentProcess().Id;
            var instance = instances.FirstOrDefault(i => i.ProcessId == currentPid);

            // If the current process was never registered, the account is not recorded and the
            // file stays as it was.
            if (instance != null)
            {
                instance.WorkingAccount = account;
                SaveInstances(instances);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("[InstanceManager] ❌ Failed to update account: " + ex.Message);
        }
    }

    /// <summary>
    /// 获取所有运行中的实例
    /// </summary>
    public static List<InstanceInfo> GetRunningInstances()
    {
        var instances = LoadInstances();

        // 清理已退出的实例
        instances.RemoveAll(i => !IsProcessRunning(i.ProcessId));
        // Listing also writes the pruned list back, so a read rewrites the file.
        SaveInstances(instances);

        return instances;
    }

    private static List<InstanceInfo> LoadInstances()
    {
        try
        {
            if (File.Exists(InstanceFilePath))
            {
                var json = File.ReadAllText(InstanceFilePath);
                // A file that holds JSON null yields an empty list instead of null, so callers can
                // always call RemoveAll and Add on the result.
                return JsonConvert.DeserializeObject<List<InstanceInfo>>(json) ?? [];
            }
        }
        catch (Exception ex) when (ex is not IOException)
        {
            // Reached only for non-I/O errors such as bad JSON, after which the method falls
            // through to an empty list.
            Console.WriteLine("[InstanceManager] \u26a0\ufe0f Failed to load instances: " + ex.Message);
        }

        return [];
    }

    private static void SaveInstances(List<InstanceInfo> instances)
    {
        try
        {
            var json = JsonConvert.SerializeObject(instances, Formatting.Indented);
            File.WriteAllText(InstanceFilePath, json);
        }
        catch (Exception ex)
        {
            Console.WriteLine("[InstanceManager] \u26a0\ufe0f Failed to save instances: " + ex.Message);
        }
    }

    private static bool IsProcessRunning(int pid)
    {
        try
        {
            // GetProcessById throws when no process has that id, and the catch turns that into
            // false; a process that exists but has exited also gives false.
            using var process = Process.GetProcessById(pid);
            return !process.HasExited;
        }
        catch
        {
            return false;
        }
    }
}
