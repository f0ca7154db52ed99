/*
 * Android platform loader that drives a native SDK through static calls on a Java class. Awake
 * asks the SDK to initialise with the Chinese language name, InitCompleted answers with sdkReady,
 * and InitSdkCallback stores the uid and loads the next scene. Escape or CloseApplication quits.
 */
using System;
using UnityEngine;

public class NetDragonLoader : MonoBehaviour
{
	private const string SDK_JAVA_CLASS = "com.melnetro.nd.NdAdapter";
	public static string uid = null;	


	public void Awake() {
		CallSdkApi("initSdk", Language.Chinese.ToString());
	}

	private static void CallSdkApi(string apiName, params object[] args) {
		Debug.Log ("Unity3D " + apiName + " calling...");

		using (var pluginClass = new AndroidJavaClass(SDK_JAVA_CLASS)) {
            pluginClass.CallStatic(apiName, args);
        }
	}		
	
	public void InitCompleted(String param){	
		CallSdkApi("sdkReady");
	}		
	
	public void InitSdkCallback(string data) {
		Debug.Log ("called InitSdkCallback() data: " + data);
		
		// The data must hold at least two ';'-separated fields; the second is taken as the uid.
		string[] datas = data.Split(";".ToCharArray());
		uid = datas[1];
		
		Debug.Log ("Uid:" + uid);	
		
		Session.LoadNextSceneAfterPlatformLoader();	
	}
	
	private void Update() {
        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();
    }
    
    public void CloseApplication(string dummy)
    {
        Debug.Log("CloseApplication received");
        Application.Quit();
    }	
}
