// Stand-in for Boomlagoon.JSON as the game spells it (JsonObject, JSONValue, JSONArray): read with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }

    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public long Long { get; set; }
        public JsonObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        internal JSONValue(JSONValueType type)
        {
            Type = type;
        }

        public JSONValue(string str)
        {
            Type = str == null ? JSONValueType.Null : JSONValueType.String;
            Str = str;
        }

        public JSONValue(double number)
        {
            Type = JSONValueType.Number;
            Number = number;
            Long = (long)number;
        }

        public JSONValue(long number)
        {
            Type = JSONValueType.Number;
            Number = number;
            Long = number;
        }

        public JSONValue(JsonObject obj)
        {
            Type = obj == null ? JSONValueType.Null : JSONValueType.Object;
            Obj = obj;
        }

        public JSONValue(JSONArray array)
        {
            Type = array == null ? JSONValueType.Null : JSONValueType.Array;
            Array = array;
        }

        public JSONValue(bool boolean)
        {
            Type = JSONValueType.Boolean;
            Boolean = boolean;
        }

        public static implicit operator JSONValue(string str) { return new JSONValue(str); }
        public static implicit operator JSONValue(double number) { return new JSONValue(number); }
        public static implicit operator JSONValue(int number) { return new JSONValue((long)number); }
        public static implicit operator JSONValue(long number) { return new JSONValue(number); }
        public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }
        public static implicit operator JSONValue(JsonObject obj) { return new JSONValue(obj); }
        public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }

        public override string ToString()
        {
            return JsonText.Write(this);
        }

        internal static JSONValue FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.Add(property.Name, FromElement(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? new JSONValue(l) : new JSONValue(element.GetDouble());
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                default:
                    return new JSONValue(JSONValueType.Null);
            }
        }
    }

    public class JsonObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        // Null when the text is not a JSON object (a leading /*json*/ comment is skipped).
        public static JsonObject Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                using (JsonDocument document = JsonDocument.Parse(text, options))
                {
                    return document.RootElement.ValueKind == JsonValueKind.Object ? JSONValue.FromElement(document.RootElement).Obj : null;
                }
            }
            catch (JsonException e)
            {
                UnityEngine.Debug.LogError("JsonObject.Parse: " + e.Message);
                return null;
            }
        }

        public void Add(string key, JSONValue value)
        {
            values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public JSONValue GetValue(string key)
        {
            JSONValue value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public string GetString(string key)
        {
            // A missing key gives an empty string here without a message. Boomlagoon's JSONObject
            // also logs an error.
            JSONValue value = GetValue(key);
            return value == null ? string.Empty : value.Str;
        }

        public double GetNumber(string key)
        {
            JSONValue value = GetValue(key);
            return value == null ? double.NaN : value.Number;
        }

        public long GetLong(string key)
        {
            JSONValue value = GetValue(key);
            return value == null ? 0 : value.Long;
        }

        public JsonObject GetObject(string key)
        {
            JSONValue value = GetValue(key);
            return value == null ? null : value.Obj;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return JsonText.Write(this);
        }
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        public void Add(JSONValue value)
        {
            values.Add(value);
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return JsonText.Write(this);
        }
    }

    // Compact JSON text; non-ASCII characters are kept as they are.
    internal static class JsonText
    {
        public static string Write(JSONValue value)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true }))
            {
                Write(writer, value);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void Write(Utf8JsonWriter writer, JSONValue value)
        {
            switch (value == null ? JSONValueType.Null : value.Type)
            {
                case JSONValueType.String:
                    writer.WriteStringValue(value.Str);
                    break;
                case JSONValueType.Number:
                    if (value.Number == value.Long)
                        writer.WriteNumberValue(value.Long);
                    else if (double.IsNaN(value.Number) || double.IsInfinity(value.Number))
                        writer.WriteNullValue();
                    else
                        writer.WriteNumberValue(value.Number);
                    break;
                case JSONValueType.Boolean:
                    writer.WriteBooleanValue(value.Boolean);
                    break;
                case JSONValueType.Object:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, JSONValue> pair in value.Obj)
                    {
                        writer.WritePropertyName(pair.Key);
                        Write(writer, pair.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case JSONValueType.Array:
                    writer.WriteStartArray();
                    foreach (JSONValue item in value.Array)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                default:
                    writer.WriteNullValue();
                    break;
            }
        }
    }
}
