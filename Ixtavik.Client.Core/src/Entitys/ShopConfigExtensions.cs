/*
 * Typed getters and setters over a shop config entry whose Value is stored as text. Getters parse
 * Value and fall back to a caller-supplied default, or to null for dates, when parsing fails.
 * Setters write a text form that the matching getter reads back, and stamp ModifyTime with local
 * time. The generic parameter only follows the entity's locator type.
 */
using Ixtavik.Client.Core.DbContextLocator;
using System;

namespace Ixtavik.Client.Core.Entitys
{
    /// <summary>
    /// ShopConfig 扩展方法（用于便捷读写常见类型的配置值）
    /// 约定：Value 存文本；此处添加类型转换及默认值支持
    /// </summary>
    public static class ShopConfigExtensions
    {
        /// <summary>获取 bool 值（"true"/"1" 均视为 true）</summary>
        public static bool GetBoolValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Only "true" in any case or exactly "1" count as true; "yes", "2" or " true" with
            // spaces give false. A null Value throws here instead of returning false.
            return config.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ||
                   config.Value.Equals("1", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>获取 int 值（解析失败返回 defaultValue）</summary>
        public static int GetIntValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, int defaultValue = 0)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Parsing uses the current culture and accepts surrounding whitespace; "12.5" or an
            // out-of-range "3000000000" returns defaultValue, which is 0 when omitted.
            return int.TryParse(config.Value, out var result) ? result : defaultValue;
        }

        /// <summary>获取 long 值（解析失败返回 defaultValue）</summary>
        public static long GetLongValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, long defaultValue = 0)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            return long.TryParse(config.Value, out var result) ? result : defaultValue;
        }

        /// <summary>获取 double 值（解析失败返回 defaultValue）</summary>
        public static double GetDoubleValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, double defaultValue = 0)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Parsing without a format provider follows the current culture, so a decimal
            // separator written under one culture may fail under another and yield defaultValue.
            return double.TryParse(config.Value, out var result) ? result : defaultValue;
        }

        /// <summary>获取 decimal 值（解析失败返回 defaultValue）</summary>
        public static decimal GetDecimalValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, decimal defaultValue = 0)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            return decimal.TryParse(config.Value, out var result) ? result : defaultValue;
        }

        /// <summary>获取 DateTime 值（解析失败返回 null）</summary>
        public static DateTime? GetDateTimeValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Parses with the current culture and returns null on failure rather than a default
            // date.
            return DateTime.TryParse(config.Value, out var result) ? result : null;
        }

        /// <summary>设置 bool 值（自动更新 ModifyTime）</summary>
        public static void SetBoolValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, bool value)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Writes lowercase true or false, which GetBoolValue reads back.
            config.Value = value ? "true" : "false";
            // ModifyTime is stamped in local time, matching the CreateTime default used by
            // UserInfo.
            config.ModifyTime = DateTime.Now;
        }

        /// <summary>设置 int 值（自动更新 ModifyTime）</summary>
        public static void SetIntValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, int value)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Example: SetIntValue(-5) stores "-5", which GetIntValue returns as -5.
            config.Value = value.ToString();
            config.ModifyTime = DateTime.Now;
        }

        /// <summary>设置 DateTime 值（自动更新 ModifyTime）</summary>
        public static void SetDateTimeValue<TShopDbContextLocator>(this ShopConfig<TShopDbContextLocator> config, DateTime value)
            where TShopDbContextLocator : class, IShopDbContextLocator
        {
            // Only second precision is stored, so a time with 750 milliseconds reads back at the
            // whole second; HH gives 24-hour time.
            config.Value = value.ToString("yyyy-MM-dd HH:mm:ss");
            config.ModifyTime = DateTime.Now;
        }
    }
}
