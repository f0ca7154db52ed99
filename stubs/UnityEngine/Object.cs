// Stands in for UnityEngine.Object: identity, name, Unity's destroyed-equals-null rule, Destroy, Instantiate and the Find calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;

        int id = ++nextId;
        string objName = "";
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name
        {
            // The name is still returned after the object is destroyed, whereas Unity throws a
            // MissingReferenceException when the name of a destroyed object is read.
            get { return objName; }
            set { objName = value; }
        }

        internal Object ShallowCopy()
        {
            Object o = (Object)MemberwiseClone();
            o.id = ++nextId;
            o.destroyed = false;
            return o;
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null) return false;
            return this == o;
        }

        public override int GetHashCode() { return id; }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null) return (object)y == null || y.destroyed;
            if ((object)y == null) return x.destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component) go = ((Component)target).gameObject;
            if (go) go.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return InstanceCloner.Instantiate(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return InstanceCloner.Instantiate(original, position, rotation);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (wantGo) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return (Object[])Engine.TypedArray(type, found, typeof(Object));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }
}
