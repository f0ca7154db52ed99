/*
 * Shows a single text string, passed to Init, in Message.
 */
using UnityEngine;

public class MessagePopup : IngamePopup
{
    public UILabel Message;

    internal void Init(string headerText)
    {
        Message.text = headerText;
    }
}
