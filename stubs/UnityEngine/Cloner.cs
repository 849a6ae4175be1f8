// Stand-in for the Unity engine's Instantiate: clones a hierarchy and copies the serialised fields of
// each component by Unity's rules (public or [SerializeField], not [NonSerialized]; primitives, strings,
// enums, Unity structs, object references, [Serializable] classes deep, arrays and lists of those).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                // Only GameObjects and Components clone here, unlike Unity, whose Instantiate also
                // copies other objects such as materials or ScriptableObjects.
                throw new ArgumentException("Instantiate takes a GameObject or a Component here: " + original);
            }
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            var t = copy.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            if (copy.activeInHierarchy)
            {
                EngineHost.Activate(copy);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.active = source.active;
            go.layer = source.layer;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            map[source] = go;
            var st = source.transform;
            if (st is RectTransform srt)
            {
                // Of the RectTransform only the anchored position, size delta and minimum anchor
                // carry over, unlike Unity, which also copies the maximum anchor, the pivot and
                // the rest.
                go.AddComponent<RectTransform>();
                var rt = (RectTransform)go.transform;
                rt.anchoredPosition = srt.anchoredPosition;
                rt.sizeDelta = srt.sizeDelta;
                rt.anchorMin = srt.anchorMin;
            }
            var t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (var comp in source.components)
            {
                if (comp is Transform || comp.destroyed)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(comp.GetType(), true);
                nc.Attach(go);
                map[comp] = nc;
            }
            foreach (var child in st.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.active = false;
                cc.transform.SetParent(t, false);
                cc.active = child.gameObject.active;
            }
            return go;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (shown && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }
            return IsElement(t);
        }

        static bool IsElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType || t == typeof(object))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (type.IsArray)
            {
                if (value == null)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                var src = (Array)value;
                var dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    dst.SetValue(CopyValue(src.GetValue(i), type.GetElementType(), map), i);
                }
                return dst;
            }
            if (type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                if (value != null)
                {
                    var element = type.GetGenericArguments()[0];
                    foreach (var item in (IList)value)
                    {
                        list.Add(CopyValue(item, element, map));
                    }
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = value as Object;
                return o != null && map.TryGetValue(o, out var mapped) ? mapped : value;
            }
            if (type.IsValueType || type == typeof(string))
            {
                return value;
            }
            var copy = New(type);
            if (value != null)
            {
                // Nested [Serializable] classes copy to any depth here, unlike Unity, which stops
                // serialising such nesting at ten levels.
                CopyFields(value, copy, map);
            }
            return copy;
        }

        /// <summary>A [Serializable] class made as Unity's serialiser makes it: field initialisers run.</summary>
        internal static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Gives null [Serializable] class fields and arrays of a new object their default instances, as the serialiser would.</summary>
        internal static void FillSerializable(Object c)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) == null && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : New(f.FieldType));
                }
            }
        }
    }
}
