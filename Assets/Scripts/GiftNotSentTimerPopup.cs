/*
 * Popup that closes itself when its gift timer reports that it has finished.
 */
using UnityEngine;

public class GiftNotSentTimerPopup : IngamePopup {
    public GiftTimer timer;

	protected override void ManualStart() {
		timer.onTimerFinish = () => {
			this.Close();
		};
	}
}
