using System;
using UnityEngine;

/// <summary>
/// Asks a question; the confirm button runs the action and closes, the close button only closes.
/// Without a button text only the close button is shown.
/// </summary>
public class ConfirmPopup : IngamePopup
{
	public UILabel Message;
	public UIButton ConfirmButton;
	public UILabel ConfirmLabel;

	private Action confirmAction;

	internal void Init(string headerText, string buttonText, Action newConfirmAction)
	{
		Message.text = headerText;
		confirmAction = newConfirmAction;
		bool hasConfirm = !string.IsNullOrEmpty(buttonText);
		NGUITools.SetActive(ConfirmButton.gameObject, hasConfirm);
		if (hasConfirm)
		{
			ConfirmLabel.text = buttonText;
			UIEventListener.Get(ConfirmButton.gameObject).onClick = delegate(GameObject go)
			{
				Close();
				if (confirmAction != null)
				{
					confirmAction();
				}
			};
		}
	}
}
