// Stands in for Unity's serialization as used by Object.Instantiate: a deep copy of a GameObject hierarchy with references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class InstanceCloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<KeyValuePair<FieldInfo, bool>>> copied = new Dictionary<Type, List<KeyValuePair<FieldInfo, bool>>>();
        static readonly object Skip = new object();

        static bool IsBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // Public or [SerializeField] instance fields, not [NonSerialized], of the type and its bases below the engine's own classes.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list;
            if (serialized.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; !IsBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (IsSerialized(f)) list.Add(f);
            serialized[type] = list;
            return list;
        }

        // What Instantiate copies: serialized fields of project classes, every field of the engine's own component classes (their native state).
        static List<KeyValuePair<FieldInfo, bool>> CopiedFields(Type type)
        {
            List<KeyValuePair<FieldInfo, bool>> list;
            if (copied.TryGetValue(type, out list)) return list;
            list = new List<KeyValuePair<FieldInfo, bool>>();
            for (Type t = type; !IsBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (engine ? !f.IsStatic && !f.IsLiteral : IsSerialized(f)) list.Add(new KeyValuePair<FieldInfo, bool>(f, engine));
            }
            copied[type] = list;
            return list;
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)go == null && (object)comp == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                OwnContainers(copy);
                return copy;
            }
            GameObject src = go ?? comp.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.holdDepth++;
            try
            {
                root = CopyTree(src, null, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                root.name = src.name + "(Clone)";
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation;
                }
            }
            finally
            {
                Engine.holdDepth--;
            }
            Engine.SyncTree(root);
            return (object)go != null ? root : (Object)map[comp];
        }

        // An asset's copy gets its own arrays, lists and dictionaries (a Material's properties), holding the same items.
        static void OwnContainers(object copy)
        {
            for (Type t = copy.GetType(); !IsBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    object v = f.GetValue(copy);
                    if (f.IsStatic || f.IsLiteral || v == null) continue;
                    if (v is Array) f.SetValue(copy, ((Array)v).Clone());
                    else if (v is ICollection && v.GetType().IsGenericType && v.GetType().Namespace == "System.Collections.Generic")
                        f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                }
            }
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            dst.activeSelfValue = src.activeSelfValue;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null) dst.transform.SetParent(parent, false);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                map[c] = nc;
                if (c is Behaviour) ((Behaviour)nc).enabled = ((Behaviour)c).enabled;
                if (nc is MonoBehaviour) Engine.Adopt((MonoBehaviour)nc);
            }
            foreach (Transform child in src.transform.children.ToArray()) CopyTree(child.gameObject, dst.transform, map);
            return dst;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (KeyValuePair<FieldInfo, bool> f in CopiedFields(from.GetType()))
            {
                object v = CopyValue(f.Key.GetValue(from), map, f.Value, 0);
                if (v != Skip) f.Key.SetValue(to, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool keep, int depth)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            Array a = v as Array;
            if (a != null && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, keep, depth + 1);
                    // An element that cannot be copied (a Skip) stays the original's own object,
                    // shared by both copies, and lists below do the same. Unity does not serialize
                    // an array or list whose element type it cannot serialize, so its copy leaves
                    // such a field at its initial value.
                    na.SetValue(e == Skip ? a.GetValue(i) : e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, keep, depth + 1);
                    nl.Add(e == Skip ? item : e);
                }
                return nl;
            }
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            if (t.IsDefined(typeof(SerializableAttribute), false) && !system && !(v is Delegate) && depth < 7)
            {
                object nv = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in SerializedFields(t))
                {
                    object e = CopyValue(f.GetValue(v), map, keep, depth + 1);
                    if (e != Skip) f.SetValue(nv, e);
                }
                return nv;
            }
            return keep ? v : Skip;
        }
    }
}
