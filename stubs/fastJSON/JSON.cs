// Stand-in for the fastJSON library, handing on to the runtime's System.Text.Json: public fields,
// enums by name, and a list in the JSON replacing the field's default list.
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace fastJSON
{
    public class JSONParameters
    {
        /// <summary>
        /// Type extensions ($type and the like) are not written or read by this stand-in.
        /// </summary>
        public bool UseExtensions = true;
        public bool SerializeNullValues = true;
        public bool UseEscapedUnicode = true;
    }

    public static class JSON
    {
        private static JsonSerializerOptions Options(JSONParameters param, bool indented)
        {
            if (param.UseExtensions)
            {
                throw new NotSupportedException("JSON type extensions are not supported.");
            }
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                DefaultIgnoreCondition = param.SerializeNullValues ? JsonIgnoreCondition.Never : JsonIgnoreCondition.WhenWritingNull,
                Encoder = param.UseEscapedUnicode ? JavaScriptEncoder.Default : JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }

        public static string ToNiceJSON(object obj, JSONParameters param)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Options(param, true));
        }

        /// <summary>
        /// Throws with a message naming the line and position where the text broke.
        /// </summary>
        public static T ToObject<T>(string json, JSONParameters param)
        {
            return JsonSerializer.Deserialize<T>(json, Options(param, false));
        }
    }
}
