// Stand-in for Unity's serialisation rules (UnityEngine): which fields Unity keeps, the defaults a
// deserialised component gets, and Instantiate's deep copy with references remapped into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{

    internal static class Cloner
    {
        static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<FieldInfo>> s_allFields = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly HashSet<string> s_engineInternal = new HashSet<string>
        {
            "m_gameObject", "m_destroyed", "m_isAsset", "m_children", "m_parent", "m_components", "m_scene",
            "m_awoken", "m_started", "m_onEnableCalled", "m_coroutines"
        };

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Unity does not serialise an array or list whose element type is itself an array or
            // list, but this check and the list check below accept them, so int[][] or List<int[]>
            // counts as serialised here.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Assembly == s_engine) return t.IsValueType || t.IsSerializable || t.GetConstructor(Type.EmptyTypes) != null;
            return t.IsSerializable && !t.IsGenericTypeDefinition && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        /// <summary>The fields Unity serialises: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("<")) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializableType(f.FieldType)) list.Add(f);
                }
            s_fields[type] = list;
            return list;
        }

        /// <summary>Fields copied by Instantiate: Unity's rules for game types; all state but the hierarchy for engine types.</summary>
        static List<FieldInfo> CopiedFields(Type type)
        {
            if (s_allFields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly != s_engine) { list.AddRange(SerializedFields(t).FindAll(f => f.DeclaringType == t)); continue; }
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !s_engineInternal.Contains(f.Name)) list.Add(f);
            }
            s_allFields[type] = list;
            return list;
        }

        /// <summary>As after Unity's deserialisation: strings "", arrays empty, lists and serializable classes made.</summary>
        internal static void FillSerializedDefaults(object obj) => Fill(obj, 0);

        static void Fill(object obj, int depth)
        {
            // In this stub, objects nested more than six levels below the component are created
            // but left unfilled. Unity's serialiser keeps going to its depth limit of 10 and warns
            // when a type goes past it.
            if (depth > 6) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(obj) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t != obj.GetType())
                {
                    var inner = Activator.CreateInstance(t, true);
                    Fill(inner, depth + 1);
                    f.SetValue(obj, inner);
                }
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var map0 = new Dictionary<object, object>();
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map0[original] = copy;
                CopyFields(original, copy, map0);
                copy.name = original.name + "(Clone)";
                copy.m_isAsset = false;
                return copy;
            }

            var map = new Dictionary<object, object>();
            var clone = Engine.BuildAsset(() => CloneTree(srcGo, map));
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
            clone.name = srcGo.name + "(Clone)";

            // Into the scene: registered, placed, then woken as Unity does after deserialisation.
            var all = new List<GameObject>();
            Gather(clone.transform, all);
            foreach (var go in all)
            {
                go.m_isAsset = false;
                go.m_scene = Engine.TargetScene;
                foreach (var c in go.m_components) c.m_isAsset = false;
                Engine.Register(go);
            }
            if (parent != null)
            {
                bool active = clone.m_activeSelf;
                clone.m_activeSelf = false;
                clone.transform.SetParent(parent, worldPositionStays);
                clone.m_activeSelf = active;
            }
            foreach (var go in all)
                foreach (var c in go.m_components.ToArray())
                    if (c is MonoBehaviour) Engine.OnComponentAdded(c);
            return original is GameObject ? clone : (Object)map[original];
        }

        static void Gather(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.m_children) Gather(c, list);
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (var c in src.m_components)
            {
                if (c.m_destroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    if (c is RectTransform) go.AddComponent(typeof(RectTransform));
                    copy = go.transform;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_gameObject = go;
                    copy.m_isAsset = true;
                    go.m_components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (var child in src.transform.m_children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in CopiedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if (src is Transform st) ((Transform)dst).CopyFrom(st);
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is Delegate d) return Rebind(d, map);
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.IsValueType)
            {
                if (CopiedFields(t).Count == 0) return v;
                object boxed = Activator.CreateInstance(t);
                foreach (var f in CopiedFields(t)) f.SetValue(boxed, CopyValue(f.GetValue(v), map));
                return boxed;
            }
            if (t.Assembly == s_engine || t.IsSerializable)
            {
                object copy = Activator.CreateInstance(t, true);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                Delegate nd = part;
                if (part.Target != null && map.TryGetValue(part.Target, out var target))
                    nd = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, nd);
            }
            return result;
        }
    }
}
