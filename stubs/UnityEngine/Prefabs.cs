// Stand-in for Unity's serialization as Instantiate uses it: the serialized fields of every
// component (public and not [NonSerialized], or [SerializeField]) are copied to the clone, plain
// [Serializable] classes, arrays and lists deeply, references inside the copied hierarchy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefabs
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialize on this type (base classes included).</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skipping every name containing '<' drops auto-property backing fields, so
                    // one marked [field: SerializeField] is not copied here, though Unity
                    // serializes it.
                    if (fi.IsInitOnly || fi.GetCustomAttribute<NonSerializedAttribute>() != null || fi.Name.Contains('<')) continue;
                    if (!fi.IsPublic && fi.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(fi.FieldType)) continue;
                    list.Add(fi);
                }
            return fieldCache[type] = list.ToArray();
        }

        /// <summary>A new instance as Unity's serializer makes one: by the parameterless constructor, else with none of
        /// the class's own constructors run but the nearest base's (so an engine object is still set up, enabled).</summary>
        public static object New(Type t)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (t.IsValueType || t.GetConstructor(any, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
            var o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.GetConstructor(any, null, Type.EmptyTypes, null) is ConstructorInfo c) { c.Invoke(o, null); break; }
            return o;
        }

        public static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        public static bool IsPlainSerializable(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !t.IsAbstract && !t.IsInterface && t.GetCustomAttribute<SerializableAttribute>() != null && !t.IsGenericType && ElementType(t) == null && !typeof(Delegate).IsAssignableFrom(t);

        static bool Serializable(Type t)
        {
            var e = ElementType(t);
            if (e != null) return ElementType(e) == null && Serializable(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t);
        }

        /// <summary>Copies a serialized value, mapping objects of the source hierarchy to their clones.</summary>
        public static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null string, list, array or plain [Serializable] field stays null in the clone,
            // whereas Unity's serializer keeps no null for these and gives the clone an empty
            // value or a new default instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var e = ElementType(type);
            if (e != null)
            {
                var src = (IList)value;
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(e, src.Count);
                    for (int i = 0; i < src.Count; i++) arr.SetValue(Copy(src[i], e, map), i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in src) list.Add(Copy(item, e, map));
                return list;
            }
            if (value.GetType().IsPrimitive || value is string || value is Enum) return value;
            if (IsPlainSerializable(value.GetType()))
            {
                // The copy takes the value's runtime type, so a subclass instance stays a
                // subclass, while Unity's serializer, without [SerializeReference], writes such a
                // field as its declared type.
                var copy = value.GetType().IsValueType ? value : New(value.GetType());
                foreach (var fi in SerializedFields(value.GetType())) fi.SetValue(copy, Copy(fi.GetValue(value), fi.FieldType, map));
                return copy;
            }
            return value;
        }

        public static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Any other object becomes a new instance with none of its serialized fields
                // copied, unlike Unity, which copies an asset's serialized data into the clone.
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var clone = Clone(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                    foreach (var fi in SerializedFields(from.GetType()))
                        fi.SetValue(pair.Value, Copy(fi.GetValue(from), fi.FieldType, map));
            foreach (var pair in map)
                if (pair.Key is Component from) ((Component)pair.Value).CloneFrom(from, map);
            if (parent != null) clone.transform.SetParent(parent, position.HasValue);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Awaken(clone);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false, source.transform is RectTransform);
            map[source] = go;
            go.tag = source.tag; go.layer = source.layer; go.activeSelfValue = source.activeSelfValue;
            var st = source.transform;
            go.transform.localPosition = st.localPosition; go.transform.localRotation = st.localRotation; go.transform.localScale = st.localScale;
            map[st] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || !c) continue;
                var copy = (Component)New(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                var cc = Clone(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Awake and OnEnable down a new hierarchy (scene load or Instantiate).</summary>
        public static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Player.Awaken(c);
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }
    }
}
