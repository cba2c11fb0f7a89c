// Stand-in for the Unity engine: JsonUtility. ToJson / FromJson of the fields
// Unity serializes (public or [SerializeField], not static / readonly / [NonSerialized]); nested
// [Serializable] classes and structs, arrays and List<T>, enums as numbers; UnityEngine.Object
// references are written as {"instanceID":n} and not resolved when read. Parsing uses System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || obj is IList)
                throw new ArgumentException("JSON must represent an object type.");
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            // This stub lets ScriptableObject types through and creates and fills a new instance
            // of them, unlike Unity, whose FromJson rejects every UnityEngine.Object type,
            // ScriptableObject included; in Unity those types must be filled with
            // FromJsonOverwrite.
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Cloner.CreateInstance(type);
            using (var doc = Parse(json)) ReadInto(target, doc.RootElement, 0);
            return target;
        }

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // ---------------------------------------------------------------- fields
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var f)) return f;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (var t in chain)
                    foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (fi.IsNotSerialized || fi.IsLiteral || fi.IsInitOnly) continue;
                        if (!(fi.IsPublic || fi.IsDefined(typeof(SerializeField), true))) continue;
                        if (!IsSerializable(fi.FieldType)) continue;
                        list.Add(fi);
                    }
                var arr = list.ToArray();
                s_Fields[type] = arr;
                return arr;
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && IsSerializable(e); }
            if (t.IsInterface || t.IsAbstract) return false;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || t.IsSerializable;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable;
        }

        // ---------------------------------------------------------------- write
        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent, int depth)
        {
            sb.Append('{');
            bool first = true;
            if (depth <= 10)
                foreach (var f in Fields(obj.GetType()))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    NewLine(sb, pretty, indent + 1);
                    WriteString(sb, f.Name);
                    sb.Append(pretty ? ": " : ":");
                    WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, indent + 1, depth + 1);
                }
            if (!first) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type declared, bool pretty, int indent, int depth)
        {
            if (declared.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            switch (v)
            {
                case string s: WriteString(sb, s); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case float f: sb.Append(FormatFloat(f)); return;
                case double d: sb.Append(double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : "0"); return;
                case char c: sb.Append(((int)c).ToString(CultureInfo.InvariantCulture)); return;
            }
            if (declared == typeof(string)) { sb.Append("\"\""); return; }
            if (declared.IsPrimitive || declared == typeof(decimal)) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(declared))
            {
                var o = v as Object;
                sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
                return;
            }
            if (declared.IsArray || (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = declared.IsArray ? declared.GetElementType() : declared.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v is IList list)
                    foreach (var item in list)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, item, et, pretty, indent + 1, depth + 1);
                    }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (v == null) v = Cloner.CreateInstance(declared);
            WriteObject(sb, v, pretty, indent, depth);
        }

        static string FormatFloat(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) return "0.0";
            var s = f.ToString("R", CultureInfo.InvariantCulture);
            return s;
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---------------------------------------------------------------- read
        static void ReadInto(object target, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object || depth > 10) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (!TryGetProperty(e, f, out var pv)) continue;
                if (TryConvert(pv, f.FieldType, f.GetValue(target), depth, out var value)) f.SetValue(target, value);
            }
        }

        static bool TryGetProperty(JsonElement e, FieldInfo f, out JsonElement value)
        {
            if (e.TryGetProperty(f.Name, out value)) return true;
            foreach (Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
                if (e.TryGetProperty(a.oldName, out value)) return true;
            return false;
        }

        static bool TryConvert(JsonElement e, Type t, object existing, int depth, out object value)
        {
            value = null;
            try
            {
                if (t == typeof(string)) { if (e.ValueKind == JsonValueKind.String) { value = e.GetString(); return true; } if (e.ValueKind == JsonValueKind.Null) { value = ""; return true; } return false; }
                if (t == typeof(bool)) { if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) { value = e.GetBoolean(); return true; } if (e.ValueKind == JsonValueKind.Number) { value = e.GetDouble() != 0; return true; } return false; }
                if (t.IsEnum)
                {
                    if (e.ValueKind == JsonValueKind.Number) { value = Enum.ToObject(t, e.GetInt64()); return true; }
                    if (e.ValueKind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out var ev)) { value = ev; return true; }
                    return false;
                }
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    if (e.ValueKind != JsonValueKind.Number) return false;
                    if (t == typeof(float)) value = (float)e.GetDouble();
                    else if (t == typeof(double)) value = e.GetDouble();
                    else if (t == typeof(decimal)) value = e.GetDecimal();
                    else if (t == typeof(char)) value = (char)e.GetInt32();
                    else if (e.TryGetInt64(out var l)) value = Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                    else if (e.TryGetUInt64(out var ul)) value = Convert.ChangeType(ul, t, CultureInfo.InvariantCulture);
                    else value = Convert.ChangeType(Math.Truncate(e.GetDouble()), t, CultureInfo.InvariantCulture);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(t)) return false; // references are not resolved
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = new List<object>();
                    foreach (var item in e.EnumerateArray())
                        items.Add(TryConvert(item, et, null, depth + 1, out var iv) ? iv : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    if (t.IsArray)
                    {
                        var arr = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                        value = arr;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var item in items) list.Add(item);
                        value = list;
                    }
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object) return false;
                object inst = t.IsValueType ? (existing ?? Activator.CreateInstance(t)) : (existing ?? Cloner.CreateInstance(t));
                ReadInto(inst, e, depth + 1);
                value = inst;
                return true;
            }
            catch (FormatException) { return false; }
            catch (InvalidOperationException) { return false; }
            catch (OverflowException) { return false; }
        }
    }
}
