// Stand-in for JsonOrg (Kii Cloud SDK's org.json port): reading and writing JSON text with System.Text.Json.
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace JsonOrg
{
    internal static class JsonText
    {
        // Numbers become int, long or double; objects JsonObject, arrays JsonArray.
        internal static object Parse(string json)
        {
            // System.Text.Json rejects single-quoted or unquoted strings and comments, so such
            // text throws JsonException here, where org.json's lenient tokener reads it.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return FromElement(doc.RootElement);
            }
        }

        static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject o = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        o.Put(p.Name, FromElement(p.Value));
                    }
                    return o;
                case JsonValueKind.Array:
                    JsonArray a = new JsonArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        a.Put(FromElement(item));
                    }
                    return a;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.TryGetInt32(out i))
                        return i;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    // A JSON null becomes a plain null here, where org.json gives its NULL
                    // sentinel object instead.
                    return null;
            }
        }

        internal static string Write(object value)
        {
            MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms))
            {
                WriteValue(w, value);
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void WriteValue(Utf8JsonWriter w, object value)
        {
            JsonObject o = value as JsonObject;
            JsonArray a = value as JsonArray;
            if (o != null)
            {
                w.WriteStartObject();
                foreach (string key in o.m_keys)
                {
                    w.WritePropertyName(key);
                    WriteValue(w, o.m_values[key]);
                }
                w.WriteEndObject();
            }
            else if (a != null)
            {
                w.WriteStartArray();
                foreach (object item in a.m_values)
                {
                    WriteValue(w, item);
                }
                w.WriteEndArray();
            }
            else if (value == null)
                w.WriteNullValue();
            else if (value is string)
                w.WriteStringValue((string)value);
            else if (value is bool)
                w.WriteBooleanValue((bool)value);
            else if (value is float || value is double || value is decimal)
                w.WriteNumberValue(Convert.ToDouble(value));
            else if (value is IConvertible && !(value is char) && !(value is DateTime))
                w.WriteNumberValue(Convert.ToInt64(value));
            else
                w.WriteStringValue(value.ToString());
        }
    }
}
