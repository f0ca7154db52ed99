/*
 * Android platform loader. After 3 s it swaps the initial background for the login view and
 * initialises the payment SDK. OnInitCallback stores the init data and starts login;
 * OnLoginCallback decodes the JSON reply and, on code 0, marks the user logged in and loads the
 * next scene. A nonzero code quits unless an earlier login succeeded, and Escape quits.
 */
using System.Collections;
using System.Collections.Generic;
using ZenvaLor.Integrations;
using UnityEngine;

using Hashtable = System.Collections.Hashtable;

public class UCLoader : MonoBehaviour {
	public static string initData;
	public static bool loggedIn;
    public GameObject initialBack;
    public GameObject loginBack;
    public GameObject leftPicture;
    public GameObject rightPicture;
	public static string loginData = null;
    // Use this for initialization
    void Start ()
    {
		StartCoroutine (Loading ());
	}
	
    IEnumerator Loading()
	{
		yield return new WaitForSeconds(3f);
		NGUITools.SetActive(initialBack, false);
		NGUITools.SetActive(loginBack, true);
		NGUITools.SetActive(leftPicture, true);
		NGUITools.SetActive(rightPicture, true);
		UCPaymentService.InitSDK ();
	}

	void Login()
	{
		UCPaymentService.login ();
	}

	void OnInitCallback (string data)
	{
		Debug.Log ("OnInitCallback: " + data);
		initData = data;
		Login ();
	}

	void OnLoginCallback (string data)
	{
        Debug.Log ("OnLoginCallback received");

		loginData = data;
		
		Hashtable ht = (Hashtable)JSON.JsonDecode(data);
		
		string callbackType = (string)ht["callbackType"];
		
		// The unbox needs the code stored as an int; any other numeric type throws.
		int resultCode = (int)ht["code"];
		
		if (resultCode == 0)
		{
			loggedIn = true;
			
			Session.LoadNextSceneAfterPlatformLoader();			
		}
		else
        {
			if (!loggedIn)
			    Application.Quit();
        }
	}

	void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();
    }
}
