using UnityEngine;

/// <summary>
/// The loading screen (Loader and Loading scenes): a spinner, "downloading"/"loading" captions
/// and a progress bar; the background fills the screen.
/// </summary>
public class LoadingCommon : MonoBehaviour
{
	public UISprite Loading;
	public GameObject DownloadingLabel;
	public GameObject LoadingLabel;
	public UISlider Progress;
	public UISprite Background;

	protected void LoadingCommonManualStart()
	{
		GuiBase.UpdateResizeKoef();
		Progress.value = 0f;
		NGUITools.SetActive(DownloadingLabel, false);
		NGUITools.SetActive(LoadingLabel, true);
	}

	protected void SetDownloadProgress(long downloadedBytes, long totalSize)
	{
		Progress.value = totalSize > 0 ? Mathf.Clamp01((float)downloadedBytes / totalSize) : 1f;
	}

	protected void SyncFullScreen()
	{
		GuiBase.UpdateResizeKoef();
		Background.width = (int)(GuiBase.screenWidth / GuiBase.resizeKoef);
		Background.height = (int)(GuiBase.screenHeight / GuiBase.resizeKoef);
	}
}

namespace ProjectCommon
{
}
