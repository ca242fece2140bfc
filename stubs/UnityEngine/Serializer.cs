// Stand-in for the Unity engine's serializer: fills a new component's serialized fields as Unity
// does (null strings "", arrays and lists empty, [Serializable] classes new, engine objects null)
// and copies them, with references inside the copied hierarchy remapped, on Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static IEnumerable<FieldInfo> Fields(Type type, Type stopAt)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags)) yield return f;
        }

        private static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || t.GetCustomAttribute<EngineStateAttribute>() != null;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray
                && !(t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>) && typeof(IEnumerable).IsAssignableFrom(t))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static void Fill(object target) { Fill(target, target is Component ? typeof(Component) : typeof(object), 0); }

        private static void Fill(object target, Type stopAt, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType(), stopAt))
            {
                if (!IsSerialized(f) || IsEngineType(f.DeclaringType)) continue;
                object value = f.GetValue(target);
                if (value != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(target, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft) && ft != target.GetType())
                {
                    object inner = Activator.CreateInstance(ft, true);
                    Fill(inner, typeof(object), depth + 1);
                    f.SetValue(target, inner);
                }
            }
        }

        internal static void CopyTransform(Transform src, Transform dst)
        {
            dst.localPosition = src.localPosition;
            dst.localRotation = src.localRotation;
            dst.localScale = src.localScale;
            RectTransform a = src as RectTransform, b = dst as RectTransform;
            if (a != null && b != null)
            {
                b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta;
            }
        }

        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform) return;
            if (src is Behaviour) ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
            foreach (FieldInfo f in Fields(src.GetType(), typeof(Behaviour)).Where(f => f.DeclaringType != typeof(Component)))
            {
                if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                if (!IsSerialized(f) && !IsEngineType(f.DeclaringType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (uo != null) { Object mapped; return map.TryGetValue(uo, out mapped) ? mapped : uo; }
            Type t = value.GetType();
            // Value types are returned as they are, so a struct field is copied whole, even when
            // the struct lacks [Serializable] or has non-serialized fields; Unity's Instantiate
            // copies only what it serializes and resets the rest.
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType || value is Delegate || depth > 7) return value;
            if (t.IsArray)
            {
                Array src = (Array)value;
                // Arrays of rank two or more are shallow-cloned onto the copy here, whereas Unity
                // does not serialize them, so its clones do not carry them over.
                if (src.Rank != 1) return src.Clone();
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object o in src) dst.Add(CopyValue(o, map, depth + 1));
                return dst;
            }
            if (IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in Fields(t, typeof(object)))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    if (IsSerialized(f) || IsEngineType(f.DeclaringType)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            // Any other object, such as a Dictionary held in a public field, is handed back as the
            // same reference, so source and copy share it; Unity does not serialize such fields
            // and gives the clone its own value.
            return value;
        }
    }

    /// <summary>Marks a stand-in class whose whole state is copied on Instantiate, as Unity's native state is.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EngineStateAttribute : Attribute { }
}
