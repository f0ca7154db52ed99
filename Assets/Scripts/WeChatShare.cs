/*
 * Sends share text to a static Java method through AndroidJavaClass; Init does nothing, so Share
 * needs no setup first.
 */
using UnityEngine;
using System;

public class WeChatShare {

	private static String SDK_JAVA_CLASS = "com.dalderio.WeixinShare.simcpux.WeixinShareAdapter";

	public static void Init()
	{
	}

	public static void Share(String shareText)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
		{
			jc.CallStatic("share", shareText);
		}
	}
}
