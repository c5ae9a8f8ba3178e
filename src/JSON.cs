/*
 * JSON text to and from the plain collections the scripts use, through System.Text.Json. Decode
 * gives Hashtable for objects, ArrayList for arrays, string, bool, null, int for whole numbers that
 * fit (long for larger ones) and double for numbers with a fraction; bad text gives null. Encode
 * takes any IDictionary, IList, string, bool, number or null; other values are written as their
 * ToString text.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSON
{
    /// <summary>
    /// Malformed text makes Parse throw JsonException, which becomes null. Other exceptions reach
    /// the caller.
    /// </summary>
    public static object JsonDecode(string json)
    {
        try
        {
            // ToValue copies everything into new Hashtable, ArrayList and string objects, so the
            // result stays valid after the document is disposed.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToValue(doc.RootElement);
            }
        }
        catch (System.Text.Json.JsonException)
        {
            return null;
        }
    }

    public static string JsonEncode(object json)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteValue(writer, json);
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    private static object ToValue(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    // A repeated property name keeps its last value, because the indexer
                    // overwrites.
                    table[p.Name] = ToValue(p.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(ToValue(item));
                }
                return list;
            case JsonValueKind.String:
                return e.GetString();
            // The narrowest type is tried first: 5 gives int, 3000000000 gives long, 1.5 gives
            // double.
            case JsonValueKind.Number:
                int i;
                if (e.TryGetInt32(out i))
                {
                    return i;
                }
                long l;
                if (e.TryGetInt64(out l))
                {
                    return l;
                }
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            // Null and Undefined both map to null.
            default:
                return null;
        }
    }

    private static void WriteValue(Utf8JsonWriter writer, object value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
        }
        else if (value is string)
        {
            writer.WriteStringValue((string)value);
        }
        else if (value is bool)
        {
            writer.WriteBooleanValue((bool)value);
        }
        else if (value is IDictionary)
        {
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                // Keys are written through ToString, so an int key 1 becomes the property "1".
                writer.WritePropertyName(entry.Key.ToString());
                WriteValue(writer, entry.Value);
            }
            writer.WriteEndObject();
        }
        else if (value is IList)
        {
            writer.WriteStartArray();
            foreach (object item in (IList)value)
            {
                WriteValue(writer, item);
            }
            writer.WriteEndArray();
        }
        else if (value is int || value is long || value is short || value is byte || value is sbyte || value is ushort || value is uint)
        {
            writer.WriteNumberValue(Convert.ToInt64(value));
        }
        else if (value is ulong)
        {
            writer.WriteNumberValue((ulong)value);
        }
        else if (value is float)
        {
            writer.WriteNumberValue((float)value);
        }
        else if (value is double || value is decimal)
        {
            // decimal goes through double, so digits beyond double precision are lost.
            writer.WriteNumberValue(Convert.ToDouble(value));
        }
        else
        {
            // Any other value becomes a string: a char 'a' gives "a", and an enum value gives its
            // name.
            writer.WriteStringValue(value.ToString());
        }
    }
}
