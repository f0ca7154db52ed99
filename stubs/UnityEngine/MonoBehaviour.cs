// Stands in for UnityEngine.MonoBehaviour, plus the reflection cache that finds its messages (Awake, Update, SendMessage targets...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// MonoBehaviour keeps its coroutines and lifecycle flags for the engine, and MessageTable
    /// finds message methods by name through reflection, caching each type's lookups, misses
    /// included, then calls them with exceptions logged and starts any IEnumerator result as a
    /// coroutine.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = MessageTable.Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, MessageTable.Arguments(m, value));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.methodName == methodName) CoroutineRunner.Stop(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) CoroutineRunner.Stop(c);
        }
    }

    static class MessageTable
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // The method of that name with at most one parameter, declared on the type or a base below MonoBehaviour, any visibility.
        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> table;
            if (!cache.TryGetValue(type, out table)) cache[type] = table = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (table.TryGetValue(name, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0) break;
                    }
                }
            }
            table[name] = found;
            return found;
        }

        internal static object[] Arguments(MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            Type pt = ps[0].ParameterType;
            if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
            return new[] { value };
        }

        // Calls the message on one behaviour; returns false when it has no such method. Exceptions are logged.
        internal static bool Call(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                // A message written as a coroutine (IEnumerator Start) runs as one, as in Unity.
                IEnumerator routine = m.Invoke(mb, Arguments(m, value)) as IEnumerator;
                if (routine != null) CoroutineRunner.Start(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static bool Call(MonoBehaviour mb, string name) { return Call(mb, name, null); }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && Call(mb, name, value)) received = true;
            }
            return received;
        }
    }
}
