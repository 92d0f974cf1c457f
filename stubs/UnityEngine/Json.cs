// Stand-in for Unity's JsonUtility with Unity's rules: public and [SerializeField] fields,
// [Serializable] nested classes, arrays and lists; field initialisers are kept for missing keys; no
// dictionaries. Parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return Read(doc.RootElement, type, Prefabs.New(type));
        }
        public static void FromJsonOverwrite(string json, object target)
        {
            using var doc = JsonDocument.Parse(json);
            Read(doc.RootElement, target.GetType(), target);
        }

        static object Read(JsonElement e, Type type, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : (type == typeof(string) ? null : existing);
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, e.GetInt32()) : Enum.Parse(type, e.GetString());
            if (type.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return Convert.ChangeType(type == typeof(float) || type == typeof(double) ? d : Math.Truncate(d), type, CultureInfo.InvariantCulture);
            }
            var element = Prefabs.ElementType(type);
            if (element != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray()) list.Add(Read(item, element, Prefabs.IsPlainSerializable(element) ? Prefabs.New(element) : null));
                if (!type.IsArray) return list;
                var arr = Array.CreateInstance(element, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            // Any UnityEngine.Object keeps its current value and none of its fields are read. This
            // includes a MonoBehaviour or ScriptableObject passed to FromJsonOverwrite, which
            // returns here with the target unchanged. Unity's FromJsonOverwrite does fill the
            // fields of such targets.
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (e.ValueKind != JsonValueKind.Object) return existing;
            object target = existing ?? Prefabs.New(type);
            foreach (var fi in Prefabs.SerializedFields(type))
                if (e.TryGetProperty(fi.Name, out var v))
                    fi.SetValue(target, Read(v, fi.FieldType, fi.GetValue(target) ?? (Prefabs.IsPlainSerializable(fi.FieldType) ? Prefabs.New(fi.FieldType) : null)));
            return target;
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object value, Type type)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)value ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (type == typeof(float)) { w.WriteNumberValue((float)value); return; }
            if (type == typeof(double)) { w.WriteNumberValue((double)value); return; }
            if (type.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            var element = Prefabs.ElementType(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null) foreach (var item in (IList)value) Write(w, item, element);
                w.WriteEndArray();
                return;
            }
            if (typeof(Object).IsAssignableFrom(type)) { w.WriteStartObject(); w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); return; }
            value ??= Prefabs.New(type);
            w.WriteStartObject();
            foreach (var fi in Prefabs.SerializedFields(type))
            {
                w.WritePropertyName(fi.Name);
                Write(w, fi.GetValue(value), fi.FieldType);
            }
            w.WriteEndObject();
        }
    }
}
