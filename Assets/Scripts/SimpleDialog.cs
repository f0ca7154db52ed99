/*
 * Runs a dialog from a DialogConfig passed to ManualStart. It can close itself after a timeout
 * with DefaultAccept as the result, and it can pause the game while open, balancing PushPause with
 * PopPause in OnClose.
 */
using System;

using UnityEngine;


public class SimpleDialog : Dialog {
	float? expireTime;

	public void ManualStart(DialogConfig _config) {
		config = _config;
		if (config.Timeout > 0) {
			if (config.Pause) {
				// A paused game may stop game time, so real time is used, scaled by the game speed
				// (at least 1); for example, Timeout 10 at scale 2 gives 5 real seconds.
				expireTime = Time.realtimeSinceStartup + config.Timeout / Math.Max(1, The.gameLogic.GameTimeScale);
			} else {
				expireTime = Time.time + config.Timeout;
			}
		}
		
		OnCreate();
		Result = null;
		
		if (config.Pause) {
			The.gameLogic.PushPause(false, true);
		}
	}

	void Update() {
		base.Update();
		
		// expireTime stays null when Timeout is 0 or less, so such dialogs never time out.
		if (expireTime.HasValue && IsExpired()) {
			Result = config.DefaultAccept;
			Close();
		}
	}

	bool IsExpired() {
		if (config.Pause) {
			return Time.realtimeSinceStartup > expireTime;
		} else {
			return Time.time > expireTime;
		}
	}

	protected override void OnClose() {
		if (config.Pause) {
			The.gameLogic.PopPause();
		}
	}

	public void DefaultButtonClick() {
		// Sets the result and moves the expiry to the current game time, which Update then checks.
		expireTime = Time.time;
		Result = config.DefaultAccept;
	}
}
