// Stand-in for the Unity engine: what Object.Instantiate does. A GameObject tree is copied with all
// its components; serialized fields (public, or [SerializeField] private; engine components: all
// fields not [NonSerialized]) are copied by reflection, arrays / lists and [Serializable] classes
// and structs deeply, and references to objects inside the copied tree point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPosRot, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNullOrDestroyed(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, worldStays, hasPosRot, pos, rot).clone;
            if (original is Component comp)
            {
                var r = CloneTree(comp.gameObject, parent, worldStays, hasPosRot, pos, rot);
                return (Object)r.map[comp];
            }
            return CloneAsset(original);
        }

        static Object CloneAsset(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)CreateInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
            }
            else if (original is Material mat)
            {
                copy = new Material(mat);
                map[original] = copy;
            }
            else
            {
                copy = original.ShallowCopy();
                map[original] = copy;
                CopyFields(original, copy, map); // deep copies of serialized arrays / nested data
            }
            copy.m_Name = original.m_Name + "(Clone)";
            if (copy is ScriptableObject so) ScriptableObject.Register(so);
            return copy;
        }

        internal static (GameObject clone, Dictionary<object, object> map) CloneTree(GameObject src, Transform parent, bool worldStays, bool hasPosRot, Vector3 pos, Quaternion rot)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();

            GameObject Build(GameObject s, Transform dstParent)
            {
                var d = new GameObject(s.m_Name, true);
                d.layer = s.layer;
                d.tag = s.tag;
                d.isStatic = s.isStatic;
                d.hideFlags = s.hideFlags;
                d.m_ActiveSelf = s.m_ActiveSelf;
                map[s] = d;
                if (s.m_Transform is RectTransform && !(d.m_Transform is RectTransform)) d.AddComponent(typeof(RectTransform));
                s.m_Transform.CopyTransformStateTo(d.m_Transform);
                map[s.m_Transform] = d.m_Transform;
                if (dstParent != null) { d.m_Transform.m_Parent = dstParent; dstParent.m_Children.Add(d.m_Transform); }
                foreach (var sc in s.m_Components)
                {
                    if (sc is Transform || sc.m_Destroyed) continue;
                    var dc = (Component)CreateInstance(sc.GetType());
                    d.AttachComponent(dc);
                    map[sc] = dc;
                    pairs.Add((sc, dc));
                }
                foreach (var ch in s.m_Transform.m_Children) Build(ch.m_GameObject, d.m_Transform);
                return d;
            }

            var root = Build(src, null);
            foreach (var (s, d) in pairs)
            {
                if (s is Behaviour sb) ((Behaviour)d).m_Enabled = sb.m_Enabled;
                CopyFields(s, d, map);
                d.EngineOnCloned(s);
            }
            root.m_Name = src.m_Name + "(Clone)";

            // place the copy
            var rt = root.m_Transform;
            if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); }
            if (hasPosRot)
            {
                rt.position = pos;
                rt.rotation = rot;
            }
            else if (parent == null || worldStays)
            {
                rt.position = src.m_Transform.position;
                rt.rotation = src.m_Transform.rotation;
                if (parent != null)
                {
                    var ps = parent.lossyScale; var ws = src.m_Transform.lossyScale;
                    rt.m_LocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
                }
            }
            EngineLoop.EnterScene(root);
            return (root, map);
        }

        internal static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---------------------------------------------------------------- serialized fields
        static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsBookkeepingType(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_FieldCache)
            {
                if (s_FieldCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsBookkeepingType(t); t = t.BaseType)
                {
                    bool engineType = t.Assembly == s_EngineAssembly;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        bool serialized = engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
                        if (!serialized) continue;
                        list.Add(f);
                    }
                }
                var arr = list.ToArray();
                s_FieldCache[type] = arr;
                return arr;
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static bool IsPlainValue(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (IsPlainValue(declared)) return v;
            if (typeof(Object).IsAssignableFrom(declared))
            {
                if (v == null) return null;
                return map.TryGetValue(v, out var mapped) ? mapped : v;
            }
            if (typeof(Delegate).IsAssignableFrom(declared)) return Skip;
            if (depth > 10) return Skip;
            if (declared.IsArray)
            {
                if (declared.GetArrayRank() != 1) return Skip;
                var et = declared.GetElementType();
                if (!IsSerializableType(et)) return Skip;
                if (v == null) return Array.CreateInstance(et, 0);
                var sa = (Array)v;
                var da = Array.CreateInstance(et, sa.Length);
                for (int i = 0; i < sa.Length; i++)
                {
                    var e = CopyValue(sa.GetValue(i), et, map, depth + 1);
                    da.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return da;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = declared.GetGenericArguments()[0];
                if (!IsSerializableType(et)) return Skip;
                var dl = (IList)Activator.CreateInstance(declared);
                if (v == null) return dl;
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, et, map, depth + 1);
                    dl.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return dl;
            }
            // A field of interface or abstract type is skipped here, so the copy keeps whatever
            // its constructor gave it. Unity copies such a field when it is marked
            // [SerializeReference].
            if (!IsSerializableType(declared)) return Skip;
            if (declared.IsValueType)
            {
                if (declared.Assembly == s_EngineAssembly && !HasReferenceFields(declared)) return v; // Vector3, Color...
                object copy = Activator.CreateInstance(declared);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // [Serializable] class: a new instance holding copies (Unity never keeps null for these)
            var runtimeType = v?.GetType() ?? declared;
            // The copy takes the value's own runtime type, so a subclass instance survives. Unity,
            // without [SerializeReference], stores such a field by its declared type only. With
            // [SerializeReference], Unity keeps a null as null and keeps one shared instance. Here
            // a null field of a concrete type gets a fresh instance, and each field gets its own
            // copy.
            if (runtimeType.IsAbstract || !declared.IsAssignableFrom(runtimeType)) return Skip;
            var inst = CreateInstance(runtimeType);
            if (v != null) CopyFields(v, inst, map, depth + 1);
            return inst;
        }

        static bool HasReferenceFields(Type t)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType) return true;
            return false;
        }

        static bool IsSerializableType(Type t)
        {
            if (IsPlainValue(t)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                return !et.IsArray && !(et.IsGenericType && et.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(et);
            }
            if (t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.Assembly == s_EngineAssembly) return t.IsValueType || t.IsSerializable;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable; // [System.Serializable]
        }
    }
}
