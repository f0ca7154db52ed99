/*
 * Popup for choosing friends to invite. SetFriends creates one button per friend in a three-column
 * grid and marks each one checked at once, so every friend starts selected. CheckboxCallback keeps
 * checkedFriends free of duplicates. The send button passes the checked list to inviteAction, if
 * it is set, and then closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InviteFriendsPopup : IngamePopup {
    public FriendButton extistingFriendButtonPrefab;
	public GameObject existingFriendsPanel;
	public UIButton sendGiftsButton;
	public UIScrollView scrollView;

	public Action<List<FriendInfo>> inviteAction;

	List<FriendInfo> friendList = new List<FriendInfo>();
	List<FriendInfo> checkedFriends = new List<FriendInfo> ();

	List<FriendButton> friendButtonsList = new List<FriendButton>();

	/// <summary>
	/// Grid layout in local units: 144 between columns and 190 between rows, starting at (-144,
	/// 90).
	/// </summary>
	int spacing = 144;
	int spacingY = 190;
	int paddingX = -144;
	int paddingY = 90;

	protected override void ManualStart() {
		UIEventListener.Get(sendGiftsButton.gameObject).onClick = _ => {
			this.SendInvitation();
		};
	}

	private void SendInvitation() {
		if (inviteAction != null) inviteAction(checkedFriends);
        this.Close();
	}

	internal void SetFriends(List<FriendInfo> newfriendList) {
		this.friendList = newfriendList;
		// Only the tracking list is replaced here; checkedFriends and any buttons already under
		// the panel stay as they were.
		friendButtonsList = new List<FriendButton> ();
		int i = 0;
		foreach (FriendInfo friendInfo in friendList) {
			AddFriendButton (i, friendInfo);
			i++;
		}
	}
	 
	void CheckboxCallback( FriendInfo friendInfo, bool Checked ) {
		if (Checked) {
			if (!checkedFriends.Contains(friendInfo)) {
				checkedFriends.Add (friendInfo);
			}
		} else {
			checkedFriends.Remove(friendInfo);
		}
	}

	private void AddFriendButton ( int x, FriendInfo friendInfo ) {
		FriendButton newButton = NGUITools.AddChild(existingFriendsPanel, extistingFriendButtonPrefab.gameObject).GetComponent<FriendButton>();
		SetPosition(newButton, x);

		newButton.CheckboxCallback( CheckboxCallback );
		newButton.SetFriendInfo( friendInfo );
		// Each friend is added to checkedFriends before CheckboxCheck receives the list, so every
		// new button gets a list that contains its own friend.
		CheckboxCallback( newButton.friendInfo, true );
		newButton.CheckboxCheck( checkedFriends );

		UIDragScrollView scrollDrag = newButton.gameObject.AddComponent<UIDragScrollView>();
		scrollDrag.scrollView = scrollView;
		
		friendButtonsList.Add (newButton);
	}

	private void SetPosition ( FriendButton friend, int x ) {
		// Slot 4 lands in column 1, row 1, at (-144 + 144, 90 - 190) = (0, -100), with z -1.
		friend.transform.localPosition = new Vector3 (paddingX + (x % 3) * spacing, paddingY - (x / 3) * spacingY,-1);
		friend.slotNumber = x;
	}
}
