// Stands in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI...): calls go by Java class name to C# stand-ins of the Java side (JavaSide), registered here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    // The Java side of one object, or, for the object a class is registered with, of its static members.
    // Stand-ins subclass it; this base keeps fields, logs method calls and answers them with null.
    public class JavaSide
    {
        public readonly string ClassName;
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public JavaSide(string className) { ClassName = className; }

        // What `new AndroidJavaObject(ClassName, args)` makes.
        public virtual JavaSide New(object[] args) { return new JavaSide(ClassName); }

        public virtual object Call(string method, object[] args)
        {
            Debug.Log("[java] " + ClassName + "." + method + "(" + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString())) + ")");
            // Every method answers null after the log, whereas in Unity a call to a method the
            // Java class lacks throws.
            return null;
        }

        public virtual object Get(string field)
        {
            object v;
            fields.TryGetValue(field, out v);
            return v;
        }

        public virtual void Set(string field, object value) { fields[field] = value; }
        public override string ToString() { return ClassName; }
    }

    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, JavaSide> classes = new Dictionary<string, JavaSide>();
        private static readonly List<object> handles = new List<object>();
        private readonly string className;
        internal readonly JavaSide side;

        static AndroidJavaObject()
        {
            RegisterJavaClass(new JavaString(null));
            RegisterJavaClass(new JavaHashMap());
            RegisterJavaClass(new JavaSide("com.unity3d.player.UnityPlayer"));
        }

        // Makes `statics` the Java class named by its ClassName (replacing an earlier one).
        public static void RegisterJavaClass(JavaSide statics) { classes[statics.ClassName] = statics; }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (Statics != null)
                side = Statics.New(ToJava(args));
            else
                Debug.Log("[java] no stand-in for class " + className);
        }

        internal AndroidJavaObject(string className, JavaSide side) { this.className = className; this.side = side; }

        // The class registered under the full name, else under the simple name after the package.
        private JavaSide Statics
        {
            get
            {
                JavaSide statics;
                if (!classes.TryGetValue(className, out statics))
                    classes.TryGetValue(className.Substring(className.LastIndexOf('.') + 1), out statics);
                return statics;
            }
        }

        // A member of a class without a stand-in: logged, answered with null.
        private object Unsupported(string member)
        {
            Debug.Log("[java] no stand-in for " + className + "." + member);
            return null;
        }

        // Java objects go over as their Java side.
        internal static object[] ToJava(object[] args)
        {
            args = args ?? new object[0];
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject o = args[i] as AndroidJavaObject;
                result[i] = o != null ? (object)(o.side ?? o.Statics) : args[i];
            }
            return result;
        }

        internal static T FromJava<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            JavaSide side = value as JavaSide;
            if (side != null && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(side.ClassName, side);
            if (side is JavaString && typeof(T) == typeof(string))
                return (T)(object)((JavaString)side).Value;
            return (T)Convert.ChangeType(value, typeof(T));
        }

        private object Invoke(JavaSide target, string method, object[] args) { return target != null ? target.Call(method, ToJava(args)) : Unsupported(method); }
        private object Read(JavaSide target, string field) { return target != null ? target.Get(field) : Unsupported(field); }

        public void Call(string methodName, params object[] args) { Invoke(side ?? Statics, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Invoke(Statics, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return FromJava<T>(Invoke(Statics, methodName, args)); }

        public T GetStatic<T>(string fieldName) { return FromJava<T>(Read(Statics, fieldName)); }

        public void SetStatic<T>(string fieldName, T val)
        {
            JavaSide statics = Statics;
            if (statics != null)
                statics.Set(fieldName, ToJava(new object[] { val })[0]);
            else
                Unsupported(fieldName);
        }

        // JNI handles: a raw pointer is an index into this table, one slot per object.
        private static int Slot(object o) { return handles.FindIndex(h => ReferenceEquals(h, o)); }

        internal static IntPtr Handle(object o)
        {
            if (o == null)
                return IntPtr.Zero;
            int i = Slot(o);
            if (i < 0)
            {
                handles.Add(o);
                i = handles.Count - 1;
            }
            return new IntPtr(i + 1);
        }

        internal static object FromHandle(IntPtr p)
        {
            int i = p.ToInt32() - 1;
            return i >= 0 && i < handles.Count ? handles[i] : null;
        }

        /// <summary>
        /// The pointer is a slot number in this table, not a JNI reference as in Unity.
        /// </summary>
        public IntPtr GetRawObject() { return Handle((object)side ?? this); }
        public IntPtr GetRawClass() { return Handle((object)Statics ?? className); }

        // Lets go of this object's handle; the slot stays empty so that other handles keep their numbers.
        public void Dispose()
        {
            int i = Slot((object)side ?? this);
            if (i >= 0)
                handles[i] = null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// No class lookup happens here, whereas Unity's constructor throws for a missing class.
        /// </summary>
        public AndroidJavaClass(string className) : base(className, (JavaSide)null) { }
    }

#pragma warning disable CS8981 // Unity's own lower-case name
    public struct jvalue
    {
        internal object value;
    }
#pragma warning restore CS8981

    public static class AndroidJNIHelper
    {
        private sealed class MethodRef { public string name; }

        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            // The class and signature are ignored and each call adds a new handle, whereas Unity
            // resolves the method by name and signature on that class.
            return AndroidJavaObject.Handle(new MethodRef { name = methodName });
        }

        internal static string MethodName(IntPtr methodID)
        {
            MethodRef m = AndroidJavaObject.FromHandle(methodID) as MethodRef;
            return m != null ? m.name : null;
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            object[] java = AndroidJavaObject.ToJava(args);
            jvalue[] result = new jvalue[java.Length];
            for (int i = 0; i < java.Length; i++)
            {
                result[i].value = java[i];
            }
            return result;
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            JavaSide target = AndroidJavaObject.FromHandle(obj) as JavaSide;
            string method = AndroidJNIHelper.MethodName(methodID);
            if (target == null || method == null)
            {
                Debug.Log("[java] CallObjectMethod on an unknown object or method");
                return IntPtr.Zero;
            }
            object[] values = Array.ConvertAll(args ?? new jvalue[0], v => v.value);
            return AndroidJavaObject.Handle(target.Call(method, values));
        }
    }

    // java.lang.String
    internal sealed class JavaString : JavaSide
    {
        public readonly string Value;

        public JavaString(string value) : base("java.lang.String") { Value = value; }

        public override JavaSide New(object[] args) { return new JavaString(args.Length > 0 && args[0] != null ? args[0].ToString() : ""); }

        public override string ToString() { return Value; }
    }

    // java.util.HashMap
    internal sealed class JavaHashMap : JavaSide
    {
        private readonly Dictionary<object, object> map = new Dictionary<object, object>();

        public JavaHashMap() : base("java.util.HashMap") { }

        public override JavaSide New(object[] args) { return new JavaHashMap(); }

        public override object Call(string method, object[] args)
        {
            if (method != "put")
                return base.Call(method, args);
            map[Key(args[0])] = args[1];
            // Java's put returns the key's earlier value, but this stub always gives null, and get
            // falls to the logging base, which also gives null.
            return null;
        }

        // A Java string and a C# string of the same text are one key.
        private static object Key(object k)
        {
            JavaString s = k as JavaString;
            return s != null ? s.Value : k ?? "";
        }
    }
}
