/*
 * Newtonsoft converter that reads and writes dates as yyyy-MM-dd HH:mm:ss and maps an empty or
 * null JSON string to DateTime.MinValue, or to null when the target is DateTime?.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Ixtavik.Client.Core.Api.Converters
{
    /// <summary>
    /// 空字符串转换为 DateTime 的 JSON 转换器
    /// 当值为空字符串时返回 DateTime.MinValue
    /// </summary>
    public class EmptyStringDateTimeConverter : IsoDateTimeConverter
    {
        public EmptyStringDateTimeConverter()
        {
            this.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                var value = reader.Value?.ToString();
                if (string.IsNullOrEmpty(value))
                {
                    return objectType == typeof(DateTime?) ? null : DateTime.MinValue;
                }
            }
            // Non-string tokens and non-empty strings are handled by the base ISO converter using
            // the format set in the constructor.
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
