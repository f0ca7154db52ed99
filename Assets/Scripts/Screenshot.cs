using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Takes a screenshot into the persistent data folder and flashes a short notice with the file
/// name; GuiBasePrefabs keeps one instance for every later shot.
/// </summary>
public class Screenshot : IngamePopup
{
	private const float NoticeTime = 1.5f;

	public UILabel FileLabel;

	private float hideAt = -1f;

	internal void StartScreenshot()
	{
		string file = Path.Combine(Application.persistentDataPath, "screenshot-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".png");
		Application.CaptureScreenshot(file);
		FileLabel.text = file;
		hideAt = Time.realtimeSinceStartup + NoticeTime;
		persistent = true;
		StartAnimation();
	}

	protected override void ManualUpdate()
	{
		if (hideAt > 0f && Time.realtimeSinceStartup >= hideAt)
		{
			hideAt = -1f;
			SlowHide();
		}
	}
}
