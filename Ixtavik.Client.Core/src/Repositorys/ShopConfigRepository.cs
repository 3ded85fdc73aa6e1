/*
 * Keeps shop settings as key/value rows in a local SQLite database, one entity per key as
 * maintained by the upsert in SetValueAsync. Reads go through the base repository's lookup
 * helpers, and SetValueAsync first looks a key up and then chooses update or insert. Single-key
 * deletion and clearing run raw SQL against the table named by TableName, so that constant must
 * match the table the entity is stored in. The prefix and dictionary queries load every row first
 * and then filter or reshape it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.SQLite;
using Ixtavik.SQLite.Extensions;

namespace Ixtavik.Client.Core.Repositorys
{
    /// <summary>
    /// 店铺配置仓储（SQLite）
    /// <br />提供店铺配置的CRUD操作
    /// </summary>
    public class ShopConfigRepository<TShopDbContextLocator> : SQLiteRepository<ShopConfig<TShopDbContextLocator>>
        where TShopDbContextLocator : class, IShopDbContextLocator
    {
        /// <summary>
        /// 配置表名
        /// </summary>
        private const string TableName = "ShopConfig";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pathProvider">路径提供者</param>
        public ShopConfigRepository(IRepositoryPathProvider pathProvider)
            : base(pathProvider.GetRepositoryPath())
        {
        }

        #region 保存配置项
        /// <summary>
        /// 根据配置键名获取配置值
        /// </summary>
        /// <param name="key">配置键名</param>
        /// <returns>配置值，不存在返回null</returns>
        public async Task<string> GetValueAsync(string key)
        {
            // A missing key and a key whose stored Value is null both yield null.
            var config = await FirstOrDefaultAsync(x => x.Key == key);
            return config?.Value;
        }

        /// <summary>
        /// 根据配置键名获取配置值，如果不存在返回默认值
        /// </summary>
        /// <param name="key">配置键名</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>配置值或默认值</returns>
        public async Task<string> GetValueOrDefaultAsync(string key, string defaultValue)
        {
            var value = await GetValueAsync(key);
            // The default therefore also replaces a stored null, while an empty string is returned
            // as stored.
            return value ?? defaultValue;
        }

        /// <summary>
        /// 根据配置键名获取完整的配置实体
        /// </summary>
        /// <param name="key">配置键名</param>
        /// <returns>配置实体，不存在返回null</returns>
        public async Task<ShopConfig<TShopDbContextLocator>> GetConfigAsync(string key)
        {
            return await FirstOrDefaultAsync(x => x.Key == key);
        }

        /// <summary>
        /// 保存或更新配置（如果存在则更新，不存在则创建）
        /// </summary>
        /// <param name="key">配置键名</param>
        /// <param name="value">配置值</param>
        /// <param name="remark">备注说明</param>
        /// <returns>影响的行数</returns>
        public async Task<int> SetValueAsync(string key, string value, string? remark = null)
        {
            // One timestamp is taken so a new row gets equal CreateTime and ModifyTime, both in
            // local time.
            var now = DateTime.Now;
            var existing = await GetConfigAsync(key);

            if (existing != null)
            {
                // 更新现有配置
                existing.Value = value;
                // Remark is always overwritten, so calling without a remark clears an existing
                // one.
                existing.Remark = remark;
                // CreateTime is left as it was; only ModifyTime moves forward on update.
                existing.ModifyTime = now;
                return await UpdateAsync(existing);
            }
            else
            {
                // 创建新配置
                var config = new ShopConfig<TShopDbContextLocator>
                {
                    Key = key,
                    Value = value,
                    Remark = remark,
                    CreateTime = now,
                    ModifyTime = now
                };
                return await InsertAsync(config);
            }
        }

        /// <summary>
        /// 批量保存或更新配置
        /// </summary>
        /// <param name="configs">配置字典（键：配置键名，值：配置值）</param>
        /// <returns>成功处理的配置数量</returns>
        public async Task<int> SetValuesAsync(Dictionary<string, string> configs)
        {
            // The result counts keys handled, not rows changed: {"a":"1","b":"2"} returns 2
            // whether each key was inserted or updated.
            var count = 0;
            foreach (var kvp in configs)
            {
                // Each key is saved by a separate call with no remark, so existing remarks are
                // cleared, and an exception stops the loop with earlier keys already saved.
                await SetValueAsync(kvp.Key, kvp.Value);
                count++;
            }
            return count;
        }
        #endregion

        #region 删除配置项
        /// <summary>
        /// 删除指定配置
        /// </summary>
        /// <param name="key">配置键名</param>
        /// <returns>是否删除成功</returns>
        public async Task<bool> DeleteConfigAsync(string key)
        {
            // Checking first lets a missing key return false without running the DELETE.
            var config = await GetConfigAsync(key);
            if (config == null)
                return false;

            // The key is bound to the ? parameter, and the statement removes every row with that
            // key, not only the one found above.
            const string Sql = $"DELETE FROM {TableName} WHERE Key = ?";
            var result = await ConnectionAsync.ExecuteAsync(Sql, key);
            return result > 0;
        }
        #endregion

        #region 查询配置项
        /// <summary>
        /// 检查配置键名是否存在
        /// </summary>
        /// <param name="key">配置键名</param>
        /// <returns>是否存在</returns>
        public async Task<bool> ExistsAsync(string key)
        {
            return await AnyAsync(x => x.Key == key);
        }

        /// <summary>
        /// 获取所有配置
        /// </summary>
        /// <returns>配置列表</returns>
        public async Task<List<ShopConfig<TShopDbContextLocator>>> GetAllConfigsAsync()
        {
            return await QueryAllAsync();
        }

        /// <summary>
        /// 获取所有配置（字典格式）
        /// </summary>
        /// <returns>配置字典</returns>
        public async Task<Dictionary<string, string>> GetAllConfigsAsDictionaryAsync()
        {
            var configs = await GetAllConfigsAsync();
            // ToDictionary throws if two rows share a key, so duplicate keys make this call fail.
            return configs.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// 根据前缀获取配置列表
        /// </summary>
        /// <param name="keyPrefix">键名前缀</param>
        /// <returns>配置列表</returns>
        public async Task<List<ShopConfig<TShopDbContextLocator>>> GetConfigsByPrefixAsync(string keyPrefix)
        {
            var all = await GetAllConfigsAsync();
            // StartsWith with a string argument compares culture-sensitively; an empty prefix
            // returns every row.
            return all.Where(x => x.Key.StartsWith(keyPrefix)).ToList();
        }
        #endregion

        #region 清空配置项
        /// <summary>
        /// 清空所有配置
        /// </summary>
        /// <returns>影响的行数</returns>
        public async Task<int> ClearAllAsync()
        {
            // Removes every configuration row and returns how many were deleted.
            const string Sql = $"DELETE FROM {TableName}";
            return await ConnectionAsync.ExecuteAsync(Sql);
        }
        #endregion

        /// <summary>
        /// 获取最近修改的配置
        /// </summary>
        /// <param name="count">获取最近配置数量（默认10）</param>
        /// <returns>最近配置列表</returns>
        public async Task<List<ShopConfig<TShopDbContextLocator>>> GetRecentlyModifiedAsync(int count = 10)
        {
            // Newest ModifyTime comes first, and a count of 0 returns an empty list.
            return await Entities
                .OrderByDescending(x => x.ModifyTime)
                .Take(count)
                .ToListAsync();
        }
    }
}
