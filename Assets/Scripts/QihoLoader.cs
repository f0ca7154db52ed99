/*
 * Android platform loader that asks the current Unity activity to log in on Start. OnLogin keeps
 * the raw login data in a static field and loads the next scene; Escape or CloseApplication quits.
 */
using UnityEngine;

public class QihoLoader : MonoBehaviour
{	
	private AndroidJavaObject activity;
	public static string loginData = null;

	void Start () {
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

		activity.Call("login");
	}
	
	public void OnLogin(string logindata){
		Debug.Log("OnLogin received");
		loginData = logindata;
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
