/*
 * Popup for joining a multiplayer game by typed IP and port. On start it binds the name, race, IP
 * and port selectors to saved preference keys, with the current Multiplayer IP and port as
 * defaults for the last two, and registers ClearCallbacks to run on close. Play disables the
 * button and shows the loading object. It then either hands the connection attempt to Multiplayer
 * with FailedToConnect as the callback, or, when the port does not parse or the attempt is
 * refused, restores the button at once and shows an error popup.
 */
using System;
using UnityEngine;

public class ConnectIpPopup : IngamePopup {
	public RaceSelector myRace;
	public NameSelector nameSelector;
	protected override void ManualStart()
	{
		this.nameSelector.SetPrefsKey("PlayerName");
		this.myRace.SetPrefsKey("SelectedRace", true);
		this.serverIp.SetPrefsKey("SelectedIp", Multiplayer.serverIp);
		this.serverPort.SetPrefsKey("SelectedPort", Multiplayer.ServerPort.ToString());
		this.StopLoading();
		// Closing calls ClearOnFailedToConnectCallback, the counterpart of the FailedToConnect
		// callback handed to Multiplayer in Play.
		this.onClose = new Action(this.ClearCallbacks);
	}

	private void ClearCallbacks()
	{
		Multiplayer.ClearOnFailedToConnectCallback();
	}

	public void Play()
	{
		// The play button stays disabled until the attempt fails (FailedToConnect runs StopLoading).
		this.StartLoading();
		int port;
		// TryParse fails on empty, non-numeric or out-of-int-range text such as "7777a", and the
		// else branch reports that raw text.
		if (Int32.TryParse(this.serverPort.GetValue(), out port))
		{
			// A false return means the attempt never started, so loading is undone here; otherwise
			// the button stays disabled until FailedToConnect calls StopLoading.
			if (!Multiplayer.ConnectToIP(this.serverIp.GetValue(), port, this.nameSelector.GetName(), this.myRace.GetRace(), this.FailedToConnect))
			{
				this.StopLoading();
				Debug.LogError("Cannot connect");
				GuiBase.ConfirmPopup("Cannot connect", string.Empty, null);
			}
		}
		else
		{
			this.StopLoading();
			Debug.LogError("Wrong port " + this.serverPort.GetValue());
			GuiBase.ConfirmPopup("Wrong port " + this.serverPort.GetValue(), string.Empty, null);
		}
	}

	private void StopLoading()
	{
		UIUtils.SetEnabled(this.playButton, true);
		NGUITools.SetActive(this.loadingObject, false);
	}

	private void StartLoading()
	{
		UIUtils.SetEnabled(this.playButton, false);
		NGUITools.SetActive(this.loadingObject, true);
	}

	private void FailedToConnect(NetworkConnectionError info, string errorText)
	{
		// Unity's overloaded == treats a destroyed component as null, so a callback arriving after
		// the popup is gone returns before touching its widgets.
		if (this == null)
		{
			Debug.LogWarning("Callback is null!");
			return;
		}
		this.StopLoading();
		// A non-NoError code and a non-empty text each open a popup, so both can appear; the key
		// is "NetworkConnectionError" plus the enum name, e.g.
		// "NetworkConnectionErrorConnectionFailed".
		if (info != NetworkConnectionError.NoError)
		{
			GuiBase.ConfirmPopup(Localization.Get("NetworkConnectionError" + info), string.Empty, null);
		}
		if (!string.IsNullOrEmpty(errorText))
		{
			GuiBase.ConfirmPopup(errorText, string.Empty, null);
		}
	}
	public StringValueSelector serverIp;
	public StringValueSelector serverPort;
	public UIButton playButton;
	public GameObject loadingObject;
}
