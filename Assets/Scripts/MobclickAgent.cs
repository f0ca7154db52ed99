/*
 * Bridges Unity to a static Java analytics class through Unity's Android JNI wrappers. Each static
 * method forwards to a matching static Java method, passing the current Unity activity first
 * wherever the Java side takes a context. SingletonHolder's static constructor creates the Java
 * class handle and the activity the first time Agent or Context is read. Start turns on debug
 * logging and reports a resume.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public sealed class MobclickAgent : MonoBehaviour
{
	private const string WRAPPER_SDK_TYPE = "Unity";
	private const string WRAPPER_SDK_VERSION = "1.0";
	public static string gameVersion;
	
	// Must be instantiated on init(main thread)
	static class SingletonHolder
	{
		public static AndroidJavaClass instance_mobclick;
		public static AndroidJavaObject instance_context;
		
		/// <summary>
		/// Runs once, on first access to either field. It registers the wrapper type and version
		/// with the Java class, then reads the activity from UnityPlayer.currentActivity, disposing
		/// the UnityPlayer class handle afterwards.
		/// </summary>
		static SingletonHolder()
		{
			instance_mobclick = new AndroidJavaClass("com.umeng.analytics.MobclickAgent");
			instance_mobclick.CallStatic("setWrapper", new object[]{WRAPPER_SDK_TYPE, WRAPPER_SDK_VERSION});
			using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				instance_context = up.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
	
	public MobclickAgent()
	{
	}
	
	void Start()
	{
		MobclickAgent.setLogEnabled(true);
		onResume();
	}
	
	/// <summary>
	/// Releases the Java references behind both shared handles; the static constructor does not run
	/// again to recreate them.
	/// </summary>
	public void Dispose(){
		Agent.Dispose();
		Context.Dispose();
	}

	static AndroidJavaClass Agent { get { return SingletonHolder.instance_mobclick; } }
	static AndroidJavaObject Context { get { return SingletonHolder.instance_context; } }
	
	public static void onResume() {
		Agent.CallStatic("onResume", new object[] { Context });
	}
	
	public static void onPause() {
		Agent.CallStatic("onPause", new object[] { Context });
	}
	
	public static void onEvent(string tag) {
		Agent.CallStatic("onEvent", new object[] { Context, tag });
	}
	
	public static void onEvent(string tag, string label) {
		Agent.CallStatic("onEvent", new object[] { Context, tag, label });
	}
	
	public static void onEvent(string tag, string label, int acc) {
		Agent.CallStatic("onEvent", new object[] { Context, tag, label, acc });
	}
	
	public static void onEvent(string id, Dictionary<string, string> dic) {
		Agent.CallStatic("onEvent", new object[] { Context, id, ToJavaHashMap(dic) });
	}
	
	public static void onEventDuration(string id, long duration) {
		Agent.CallStatic("onEventDuration", new object[] { Context, id, duration });
	}
	
	public static void onEventDuration(string id, string label, long duration) {
		Agent.CallStatic("onEventDuration", new object[] { Context, id, label, duration });
	}
	
	public static void onEventDuration(string id, Dictionary<string, string> dic, long duration) {
		Agent.CallStatic("onEventDuration", new object[] { Context, id, ToJavaHashMap(dic), duration });
	}

	public static void setContinueSessionMillis(long milliseconds){
		Agent.CallStatic("setSessionContinueMillis", new object[] { milliseconds });
	}

	public static void setLogEnabled(bool enabled){
		Agent.CallStatic("setDebugMode", new object[] { enabled });
	}

	public static void flush(){
		Agent.CallStatic("flush", new object[] { Context });
	}

	public static void setEnableLocation(bool reportLocation){
		Agent.CallStatic("setAutoLocation", new object[] { reportLocation });
	}

	private static AndroidJavaObject ToJavaHashMap(Dictionary<String, String> dic) {
		// Builds the map with raw JNI calls to put(Object, Object), looking up the method ID once
		// and reusing one argument array for every pair. Each key and value becomes a
		// java.lang.String. Disposing the C# wrappers after put leaves the strings held by the
		// HashMap's own Java references. A null dictionary throws at the foreach.
		AndroidJavaObject jo = new AndroidJavaObject("java.util.HashMap");
		IntPtr method_Put = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "put",
                    "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
		object[] args = new object[2];
		foreach (KeyValuePair<string, string> kvp in dic) {
            using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", kvp.Key))
            using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", kvp.Value)) {
                    args[0] = k;
                    args[1] = v;
                    AndroidJNI.CallObjectMethod(jo.GetRawObject(), method_Put, AndroidJNIHelper.CreateJNIArgArray(args));
                }
            }
        return jo;
	}
}
