// Stand-in for the Unity engine's JsonUtility: the serialised fields by Unity's rules, objects made
// without running a constructor, and malformed text rejected with ArgumentException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType());
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                using (var doc = JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    return (T)Read(doc.RootElement, typeof(T));
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            catch (InvalidOperationException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        static void Write(StringBuilder sb, object value, Type type)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        sb.Append(first ? "" : ",");
                        first = false;
                        Write(sb, item, element);
                    }
                }
                sb.Append(']');
            }
            else if (type == typeof(string))
            {
                sb.Append(JsonSerializer.Serialize((string)value ?? ""));
            }
            else if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                sb.Append(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                // Any engine object reaches this branch, including the root object passed to
                // ToJson. A MonoBehaviour or ScriptableObject given to ToJson directly therefore
                // comes out as only its instanceID in this stub. Unity instead writes that
                // object's serialized fields.
                sb.Append("{\"instanceID\":").Append(value is Object o && o ? o.id : 0).Append('}');
            }
            else
            {
                sb.Append('{');
                bool first = true;
                if (value == null)
                {
                    value = Cloner.New(type);
                }
                foreach (var f in Cloner.SerializedFields(type))
                {
                    sb.Append(first ? "\"" : ",\"").Append(f.Name).Append("\":");
                    first = false;
                    Write(sb, f.GetValue(value), f.FieldType);
                }
                sb.Append('}');
            }
        }

        static object Read(JsonElement e, Type type)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in e.EnumerateArray())
                    {
                        items.Add(Read(item, element));
                    }
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : null;
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, e.GetInt32());
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // When FromJson is asked for a MonoBehaviour or ScriptableObject type, this stub
                // returns null. Unity throws an ArgumentException for such a target type.
                return null;
            }
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            if (e.ValueKind != JsonValueKind.Object)
            {
                return obj;
            }
            foreach (var f in Cloner.SerializedFields(type))
            {
                if (e.TryGetProperty(f.Name, out var v))
                {
                    f.SetValue(obj, Read(v, f.FieldType));
                }
            }
            return obj;
        }
    }
}
