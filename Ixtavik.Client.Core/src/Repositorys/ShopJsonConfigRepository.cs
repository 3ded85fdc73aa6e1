/*
 * Keeps one typed configuration object as a JSON string under a single key in the shop config
 * store inherited from ShopConfigRepository, using Newtonsoft.Json. GetAsync returns null when the
 * stored value is blank or malformed, while GetOrDefaultAsync falls back to the first
 * DefaultDataAsync record, or a new TConfig, and writes that fallback back. Writers either replace
 * the whole object or patch named top-level properties on a JObject built from the stored JSON or
 * the same fallback. Every read and write goes through GetValueAsync and SetValueAsync with the
 * subclass's ConfigKey.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtavik.Client.Core.Repositorys
{
    /// <summary>
    /// 基于JSON存储的配置仓储基类。
    /// 适用于结构化配置（如页面表格状态、筛选器、版本策略等），以一个 JSON 对象作为配置值，
    /// 通过框架内的仓储学项目，提供更安全、更清晰的读写接口。
    /// </summary>
    /// <typeparam name="TConfig">配置对象类型，要求可实例化（有无参构造函数）并可序列化。</typeparam>
    /// <typeparam name="TShopDbContextLocator">
    /// 数据库上下文定位器类型，用于定位当前使用的 DbContext 所属的店铺数据库或框架级数据库，
    /// 一般由具体仓储子类的泛型参数传入，例如 AppConfigRepository&lt;TShopDbContextLocator&gt; 即可传 TShopDbContextLocator。
    /// </typeparam>
    public abstract class ShopJsonConfigRepository<TConfig, TShopDbContextLocator> : ShopConfigRepository<TShopDbContextLocator>
        where TConfig : class, new()
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>
        /// 配置项的 Key，对应 ShopConfig 表中的 Key 字段。
        /// 由具体的仓储子类提供实际值，建议与业务语义相关，例如："Grid.PlatformOrder"、"VersionPolicy.PlatformOrder" 等。
        /// </summary>
        protected abstract string ConfigKey { get; }

        /// <summary>
        /// 提供本配置的默认值列表，用于首次初始化时补充相关配置项。
        /// </summary>
        public abstract override Task<IEnumerable<ShopConfig<TShopDbContextLocator>>> DefaultDataAsync();

        /// <summary>
        /// 初始化新的 JSON 配置仓储，并注入存储文件路径提供者。
        /// </summary>
        /// <param name="pathProvider">仓储基础文件路径提供者。</param>
        public ShopJsonConfigRepository(IRepositoryPathProvider pathProvider) : base(pathProvider)
        {
        }

        /// <summary>
        /// 通过 DefaultDataAsync 中返回的第一条 ShopConfig 记录，尝试从其值中解析出相应的默认配置对象。
        /// 解析失败或未提供默认值时返回 null。
        /// </summary>
        /// <returns>默认配置实例，或 null。</returns>
        private async Task<TConfig?> ExtractDefaultConfigAsync()
        {
            // Only the first default record is read, and its Key is not compared with ConfigKey.
            ShopConfig<TShopDbContextLocator>? defaultConfigData = (await DefaultDataAsync()).FirstOrDefault();
            if (defaultConfigData != null)
            {
                try
                {
                    // The JSON literal null deserializes to null here, and callers then fall back
                    // to new TConfig().
                    return JsonConvert.DeserializeObject<TConfig>(defaultConfigData.Value);
                }
                catch (JsonException)
                {
                    // A malformed default is treated as if no default were given, so no exception
                    // is thrown.
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取配置对象；若不存在或解析失败则返回 null。
        /// 不会触发默认值初始化逻辑。
        /// </summary>
        /// <returns>配置实例或 null。</returns>
        public async Task<TConfig?> GetAsync()
        {
            string? rawValue = await GetValueAsync(ConfigKey);
            // Whitespace-only stored values count as missing.
            if (string.IsNullOrWhiteSpace(rawValue))
            {
                return null;
            }

            try
            {
                // Only JsonException is caught, so any other exception still propagates.
                return JsonConvert.DeserializeObject<TConfig>(rawValue);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取配置对象；如不存在或解析失败，则尝试使用 DefaultDataAsync 提供的默认值进行初始化。
        /// 若无默认值则创建一个新的 TConfig 实例作为兜底。
        /// 初始化后的配置会自动写入数据库，便于后续统一管理。
        /// </summary>
        /// <returns>配置实例（有默认值或新建实例）。</returns>
        public async Task<TConfig> GetOrDefaultAsync()
        {
            string? rawValue = await GetValueAsync(ConfigKey);
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                try
                {
                    TConfig? existing = JsonConvert.DeserializeObject<TConfig>(rawValue);
                    // A stored null literal deserializes to null, so it falls through to the
                    // default path and gets overwritten.
                    if (existing != null)
                    {
                        return existing;
                    }
                }
                catch (JsonException)
                {
                    // 解析失败时，忽略并走默认值逻辑。
                }
            }

            // 否则尝试使用 DefaultDataAsync 的值
            TConfig defaultConfig = await ExtractDefaultConfigAsync() ?? new TConfig();
            // The fallback is saved on every miss, so later reads find a stored value. If the
            // stored JSON was unreadable, this overwrites that text. The affected-row count is
            // discarded.
            _ = await SaveAsync(defaultConfig);
            return defaultConfig;
        }

        /// <summary>
        /// 将整个配置对象序列化后保存到数据库中（覆盖旧值）。
        /// 建议在业务层先获取配置、局部修改后再调用保存，以避免误覆盖其他字段。
        /// </summary>
        /// <param name="config">需要保存的配置对象。</param>
        /// <returns>封装影响行数。</returns>
        public async Task<int> SaveAsync(TConfig config)
        {
            string json = JsonConvert.SerializeObject(config);
            // The output is compact JSON of the whole object, and it replaces every field stored
            // under ConfigKey.
            return await SetValueAsync(ConfigKey, json, null);
        }

        /// <summary>
        /// 根据字段名更新单个字段的值：先读取完整配置，解析为 JObject；
        /// 对指定字段名写入新值后，再序列化回 JSON 并保存到数据库。
        /// </summary>
        /// <param name="fieldName">配置对象内的字段名（与类属性名或 JSON 字段名一致）。</param>
        /// <param name="value">新的字段值，可为基础类型或复杂对象（会自动转换为 JObject 节点）。</param>
        /// <returns>封装影响行数。</returns>
        public async Task<int> UpdateFieldAsync(string fieldName, object? value)
        {
            string? rawValue = await GetValueAsync(ConfigKey);
            JObject jObject;

            if (string.IsNullOrWhiteSpace(rawValue))
            {
                TConfig defaultConfig = await ExtractDefaultConfigAsync() ?? new TConfig();
                // With nothing stored, the patch starts from the default object, so the fields
                // that are not being updated keep their default values.
                jObject = JObject.FromObject(defaultConfig);
            }
            else
            {
                try
                {
                    // Text that is not valid JSON, or is not a JSON object, makes Parse throw. The
                    // default object is then used, and the old text is lost on save.
                    jObject = JObject.Parse(rawValue);
                }
                catch (JsonException)
                {
                    TConfig defaultConfig = await ExtractDefaultConfigAsync() ?? new TConfig();
                    jObject = JObject.FromObject(defaultConfig);
                }
            }

            // fieldName must match a JSON property name exactly. For example, if the stored value
            // is {"PageSize":20}, then ("PageSize", 50) gives {"PageSize":50}, but ("pageSize",
            // 50) adds a second property. A null value writes JSON null.
            jObject[fieldName] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            // JObject.ToString writes indented JSON, unlike SaveAsync. Both forms deserialize the
            // same way.
            return await SetValueAsync(ConfigKey, jObject.ToString(), null);
        }

        /// <summary>
        /// 批量更新多个字段的值：先读取完整配置并解析为 JObject，
        /// 将传入字典中的字段逐一写入对应节点，最后序列化回 JSON 并保存。
        /// 用于一次性提交对配置对象的多处修改，避免多次读写数据库。
        /// </summary>
        /// <param name="fields">字段名与值的字典；key 为配置对象中的字段名，value 为待写入的值。</param>
        /// <returns>封装影响行数。</returns>
        public async Task<int> UpdateFieldsAsync(Dictionary<string, object?> fields)
        {
            // The base object is chosen by the same rules as in UpdateFieldAsync: stored JSON if
            // it parses, otherwise the default.
            string? rawValue = await GetValueAsync(ConfigKey);
            JObject jObject;

            if (string.IsNullOrWhiteSpace(rawValue))
            {
                TConfig defaultConfig = await ExtractDefaultConfigAsync() ?? new TConfig();
                jObject = JObject.FromObject(defaultConfig);
            }
            else
            {
                try
                {
                    jObject = JObject.Parse(rawValue);
                }
                catch (JsonException)
                {
                    TConfig defaultConfig = await ExtractDefaultConfigAsync() ?? new TConfig();
                    jObject = JObject.FromObject(defaultConfig);
                }
            }

            // Fields are applied in dictionary order onto one JObject. An empty dictionary still
            // writes the base object back.
            foreach (KeyValuePair<string, object?> item in fields)
            {
                jObject[item.Key] = item.Value == null ? JValue.CreateNull() : JToken.FromObject(item.Value);
            }

            // All changes are stored in a single write.
            return await SetValueAsync(ConfigKey, jObject.ToString(), null);
        }
    }
}
