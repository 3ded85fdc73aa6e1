/*
 * Walks through ShopConfigRepository usage against one example locator type. It covers plain
 * string reads and writes, bool, int, decimal and DateTime accessors, batch writes, prefix and
 * recency queries, existence checks and deletion. The examples share one repository and build on
 * one another: InitializeAsync must run first, and later examples read keys that earlier ones
 * wrote. ConfigService shows the same repository behind a typed service that seeds missing
 * defaults and maps three auto_reply_ keys to AutoReplyConfig.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Repositorys;

namespace Ixtavik.Client.Core.Examples
{
    /// <summary>
    /// ShopConfig（店铺配置键值表）使用示例
    /// </summary>
    public class ShopConfigExample
    {
        /// <summary>
        /// One repository shared by all ten examples, so every example reads and writes the same
        /// key/value store.
        /// </summary>
        private readonly ShopConfigRepository<ExampleShopDbContextLocator> _configRepo;

        public ShopConfigExample(IRepositoryPathProvider pathProvider)
        {
            // The private nested locator type is the generic argument, which keeps these examples
            // on their own locator type.
            _configRepo = new ShopConfigRepository<ExampleShopDbContextLocator>(pathProvider);
        }

        /// <summary>
        /// 示例1：初始化配置表
        /// </summary>
        public async Task Example1_InitializeAsync()
        {
            // Must complete before any read or write, which is why RunAllExamplesAsync calls this
            // first.
            await _configRepo.InitializeAsync();
            Console.WriteLine("✅ 配置仓储初始化完成");
        }

        /// <summary>
        /// 示例2：基本读写
        /// </summary>
        public async Task Example2_BasicReadWriteAsync()
        {
            // 写入配置
            await _configRepo.SetValueAsync("shop_name", "测试店铺", "店铺名称");

            // 读取配置
            string shopName = await _configRepo.GetValueAsync("shop_name");
            // GetValueAsync is declared to return a non-null string. GetValueOrDefaultAsync below
            // is the variant for keys that may be absent.
            Console.WriteLine($"店铺名称: {shopName}");

            // 读取不存在的配置，返回默认值
            string syncInterval = await _configRepo.GetValueOrDefaultAsync("data_sync_interval", "30");
            // data_sync_interval is never written in this example, so the printed value is
            // whatever GetValueOrDefaultAsync returns for a missing key, with "30" passed as the
            // fallback.
            Console.WriteLine($"同步间隔: {syncInterval} 分钟");
        }

        /// <summary>
        /// 示例3：布尔类型配置
        /// </summary>
        public async Task Example3_BooleanConfigAsync()
        {
            // 设置布尔值
            await _configRepo.SetValueAsync("auto_reply_enabled", "true", "自动回复开关");

            // 读取布尔值
            var autoReplyConfig = await _configRepo.GetConfigAsync("auto_reply_enabled");
            // GetConfigAsync returns the whole entity or null, so every typed read is guarded by a
            // null check.
            if (autoReplyConfig != null)
            {
                // The value was stored as the text "true". The typed getter interprets that
                // string.
                bool enabled = autoReplyConfig.GetBoolValue();
                Console.WriteLine($"自动回复已{(enabled ? "启用" : "禁用")}");
            }

            // 修改布尔值
            var config = await _configRepo.GetConfigAsync("auto_reply_enabled");
            // Fetched again so the update works on a fresh entity and not on the instance read
            // above.
            if (config != null)
            {
                // Setting the typed value only changes the in-memory entity. Nothing is saved
                // until UpdateAsync runs on the next line.
                config.SetBoolValue(false);
                await _configRepo.UpdateAsync(config);
                Console.WriteLine("✅ 自动回复已禁用");
            }
        }

        /// <summary>
        /// 示例4：数值类型配置
        /// </summary>
        public async Task Example4_NumericConfigAsync()
        {
            // 设置并读取整数值
            await _configRepo.SetValueAsync("auto_reply_delay", "5", "自动回复延迟时间（秒）");

            // Stored as the text "5". GetIntValue receives 3 as the fallback argument.
            var delayConfig = await _configRepo.GetConfigAsync("auto_reply_delay");
            if (delayConfig != null)
            {
                int delay = delayConfig.GetIntValue(3);
                Console.WriteLine($"自动回复延迟: {delay} 秒");
            }

            // 设置并读取小数值
            await _configRepo.SetValueAsync("auto_free_shipping_threshold", "99.99", "自动包邮金额阈值");

            // auto_free_shipping_threshold starts with "auto_" but not "auto_reply_", so the
            // prefix query in Example7 does not return it.
            var thresholdConfig = await _configRepo.GetConfigAsync("auto_free_shipping_threshold");
            if (thresholdConfig != null)
            {
                decimal threshold = thresholdConfig.GetDecimalValue(100m);
                Console.WriteLine($"包邮阈值: ¥{threshold}");
            }
        }

        /// <summary>
        /// 示例5：日期时间类型配置
        /// </summary>
        public async Task Example5_DateTimeConfigAsync()
        {
            // 设置日期时间
            var now = DateTime.Now;
            // The value is written as text with seconds precision, so any fraction of a second is
            // dropped before storage.
            await _configRepo.SetValueAsync("last_sync_time", now.ToString("yyyy-MM-dd HH:mm:ss"), "最后同步时间");

            // 读取日期时间
            var syncConfig = await _configRepo.GetConfigAsync("last_sync_time");
            if (syncConfig != null)
            {
                // Returns a nullable DateTime, so the caller checks HasValue before formatting.
                DateTime? lastSync = syncConfig.GetDateTimeValue();
                if (lastSync.HasValue)
                {
                    Console.WriteLine($"最后同步时间: {lastSync.Value:yyyy-MM-dd HH:mm:ss}");
                }
            }

            // 修改日期时间
            var config = await _configRepo.GetConfigAsync("last_sync_time");
            if (config != null)
            {
                // Goes through the typed setter rather than SetValueAsync, then persists with
                // UpdateAsync like Example3.
                config.SetDateTimeValue(DateTime.Now);
                await _configRepo.UpdateAsync(config);
                Console.WriteLine("✅ 同步时间已更新");
            }
        }

        /// <summary>
        /// 示例6：批量操作
        /// </summary>
        public async Task Example6_BatchOperationsAsync()
        {
            // 批量设置配置
            var configs = new Dictionary<string, string>
            {
                { "auto_reply_enabled", "true" },
                { "auto_reply_delay", "5" },
                { "auto_reply_max_count", "10" },
                { "notification_enabled", "true" },
                { "notification_sound_enabled", "false" }
            };

            // Five keys are passed, and the returned int is printed as the number of configs set.
            int updated = await _configRepo.SetValuesAsync(configs);
            Console.WriteLine($"✅ 批量设置了 {updated} 个配置");

            // 获取所有配置
            var allConfigs = await _configRepo.GetAllConfigsAsDictionaryAsync();
            Console.WriteLine($"\n当前共有 {allConfigs.Count} 个配置:");
            foreach (var kvp in allConfigs)
            {
                Console.WriteLine($"  {kvp.Key} = {kvp.Value}");
            }
        }

        /// <summary>
        /// 示例7：按前缀查询（按功能模块查询配置）
        /// </summary>
        public async Task Example7_PrefixQueryAsync()
        {
            // 获取所有自动回复相关配置
            var autoReplyConfigs = await _configRepo.GetConfigsByPrefixAsync("auto_reply_");
            Console.WriteLine("\n自动回复相关配置:");
            foreach (var config in autoReplyConfigs)
            {
                Console.WriteLine($"  {config.Key} = {config.Value}");
                // Remark is optional: the batch write in Example6 supplies none, so the remark
                // line prints only when one is present.
                if (!string.IsNullOrEmpty(config.Remark))
                {
                    Console.WriteLine($"    备注: {config.Remark}");
                }
            }

            // 获取所有通知相关配置
            var notificationConfigs = await _configRepo.GetConfigsByPrefixAsync("notification_");
            Console.WriteLine("\n通知相关配置:");
            foreach (var config in notificationConfigs)
            {
                Console.WriteLine($"  {config.Key} = {config.Value}");
            }
        }

        /// <summary>
        /// 示例8：获取最近修改的配置
        /// </summary>
        public async Task Example8_RecentlyModifiedAsync()
        {
            // Asks for at most five configs. Each one is printed with its ModifyTime.
            var recentConfigs = await _configRepo.GetRecentlyModifiedAsync(5);
            Console.WriteLine("\n最近修改的配置:");
            foreach (var config in recentConfigs)
            {
                Console.WriteLine($"  {config.Key}");
                Console.WriteLine($"    值: {config.Value}");
                Console.WriteLine($"    修改时间: {config.ModifyTime:yyyy-MM-dd HH:mm:ss}");
            }
        }

        /// <summary>
        /// 示例9：检查配置是否存在
        /// </summary>
        public async Task Example9_ExistenceCheckAsync()
        {
            // Example2 already wrote shop_name, so in RunAllExamplesAsync the create branch runs
            // only if ExistsAsync reports the key absent.
            bool exists = await _configRepo.ExistsAsync("shop_name");
            Console.WriteLine($"店铺名称配置{(exists ? "存在" : "不存在")}");

            if (!exists)
            {
                await _configRepo.SetValueAsync("shop_name", "默认店铺", "店铺名称");
                Console.WriteLine("✅ 已创建默认店铺名称配置");
            }
        }

        /// <summary>
        /// 示例10：删除配置
        /// </summary>
        public async Task Example10_DeleteConfigAsync()
        {
            // Deletes a key that Example6 wrote. The bool result is printed as success or failure.
            bool deleted = await _configRepo.DeleteConfigAsync("auto_reply_max_count");
            Console.WriteLine($"删除配置{(deleted ? "成功" : "失败")}");
        }

        /// <summary>
        /// 运行所有示例
        /// </summary>
        public async Task RunAllExamplesAsync()
        {
            // Runs the examples in a fixed order. Initialization comes first, and the delete comes
            // last so it does not remove a key that an earlier example still reads.
            Console.WriteLine("========== ShopConfig 使用示例 ==========\n");

            await Example1_InitializeAsync();
            Console.WriteLine();

            await Example2_BasicReadWriteAsync();
            Console.WriteLine();

            await Example3_BooleanConfigAsync();
            Console.WriteLine();

            await Example4_NumericConfigAsync();
            Console.WriteLine();

            await Example5_DateTimeConfigAsync();
            Console.WriteLine();

            await Example6_BatchOperationsAsync();
            Console.WriteLine();

            await Example7_PrefixQueryAsync();
            Console.WriteLine();

            await Example8_RecentlyModifiedAsync();
            Console.WriteLine();

            await Example9_ExistenceCheckAsync();
            Console.WriteLine();

            await Example10_DeleteConfigAsync();
            Console.WriteLine();

            Console.WriteLine("========== 所有示例运行完成 ==========");
        }

        /// <summary>
        /// 示例用的数据库定位器
        /// </summary>
        private class ExampleShopDbContextLocator : IShopDbContextLocator
        {
        }

        /// <summary>
        /// 实际应用场景：配置管理服务
        /// </summary>
        public class ConfigService
        {
            /// <summary>
            /// A separate repository instance from the example class's field, built the same way
            /// from the path provider.
            /// </summary>
            private readonly ShopConfigRepository<ExampleShopDbContextLocator> _configRepo;

            public ConfigService(IRepositoryPathProvider pathProvider)
            {
                _configRepo = new ShopConfigRepository<ExampleShopDbContextLocator>(pathProvider);
            }

            /// <summary>
            /// 初始化默认配置
            /// </summary>
            public async Task InitializeAsync()
            {
                // The repository is initialized before defaults are seeded, because seeding calls
                // ExistsAsync and SetValueAsync.
                await _configRepo.InitializeAsync();

                // 设置默认配置（如果不存在）
                await SetDefaultConfigsAsync();
            }

            /// <summary>
            /// 设置默认配置
            /// </summary>
            private async Task SetDefaultConfigsAsync()
            {
                // Seven default key/value pairs, each with a remark. The auto_reply_ defaults here
                // (false, 3, 5) match the fallbacks used in GetAutoReplyConfigAsync.
                var defaults = new Dictionary<string, (string Value, string Remark)>
                {
                    { "auto_reply_enabled", ("false", "自动回复开关") },
                    { "auto_reply_delay", ("3", "自动回复延迟时间（秒）") },
                    { "auto_reply_max_count", ("5", "自动回复最大次数") },
                    { "notification_enabled", ("true", "新消息通知开关") },
                    { "notification_sound_enabled", ("true", "通知声音开关") },
                    { "data_sync_interval", ("30", "数据同步间隔（分钟）") },
                    { "log_retention_days", ("30", "日志保留天数") }
                };

                foreach (var kvp in defaults)
                {
                    // Each key is written only when absent, so a value the user already changed is
                    // never overwritten by its default. That costs two repository calls per
                    // missing key.
                    if (!await _configRepo.ExistsAsync(kvp.Key))
                    {
                        await _configRepo.SetValueAsync(kvp.Key, kvp.Value.Value, kvp.Value.Remark);
                    }
                }
            }

            /// <summary>
            /// 获取自动回复配置
            /// </summary>
            public async Task<AutoReplyConfig> GetAutoReplyConfigAsync()
            {
                // The three reads run one after another. Each field falls back to the same default
                // as SetDefaultConfigsAsync when its key is missing.
                return new AutoReplyConfig
                {
                    Enabled = await GetBoolConfigAsync("auto_reply_enabled", false),
                    Delay = await GetIntConfigAsync("auto_reply_delay", 3),
                    MaxCount = await GetIntConfigAsync("auto_reply_max_count", 5)
                };
            }

            /// <summary>
            /// 保存自动回复配置
            /// </summary>
            public async Task SaveAutoReplyConfigAsync(AutoReplyConfig config)
            {
                // bool.ToString() yields "True" or "False". ToLower turns that into "true" or
                // "false", the same form the defaults are written in.
                await _configRepo.SetValueAsync("auto_reply_enabled", config.Enabled.ToString().ToLower(), null);
                // Both ints are written as their plain decimal text, the same form as the seeded
                // defaults.
                await _configRepo.SetValueAsync("auto_reply_delay", config.Delay.ToString(), null);
                await _configRepo.SetValueAsync("auto_reply_max_count", config.MaxCount.ToString(), null);
            }

            /// <summary>
            /// A missing key makes config null, so ?. yields null and the ?? returns defaultValue.
            /// </summary>
            private async Task<bool> GetBoolConfigAsync(string key, bool defaultValue)
            {
                var config = await _configRepo.GetConfigAsync(key);
                return config?.GetBoolValue() ?? defaultValue;
            }

            /// <summary>
            /// defaultValue is used twice: as GetIntValue's fallback when the entity exists, and
            /// through ?? when the key is missing.
            /// </summary>
            private async Task<int> GetIntConfigAsync(string key, int defaultValue)
            {
                var config = await _configRepo.GetConfigAsync(key);
                return config?.GetIntValue(defaultValue) ?? defaultValue;
            }
        }

        /// <summary>
        /// 自动回复配置
        /// </summary>
        public class AutoReplyConfig
        {
            /// <summary>
            /// Plain data holder filled by GetAutoReplyConfigAsync and read by
            /// SaveAutoReplyConfigAsync, one property per auto_reply_ key.
            /// </summary>
            public bool Enabled { get; set; }
            public int Delay { get; set; }
            public int MaxCount { get; set; }
        }
    }
}
