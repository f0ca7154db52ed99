using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIInput))]
public class CustomChatInput : MonoBehaviour
{
    public ChatWindow chatWindow;
    public UITextList textList;
    public string roomName;

    private UIInput mInput;
    private bool mIgnoreNextEnter;

    private bool updateChat = true;

	// Use this for initialization
	void Start ()
	{
	    mInput = GetComponent<UIInput>();
	    Utils.Localize(mInput.label,"TapHereToStartTyping");
	    roomName = Localization.language;
	}

    void OnDisable()
    {
        updateChat = false;       
    }

    void OnEnable()
    {       
        updateChat = true;
    }

    /// <summary>
    /// Asks for new messages each second for as long as the coroutine runs; updateChat only pauses
    /// the request while this object is disabled.
    /// </summary>
    IEnumerator UpdateChatCoroutine()
    {
        while (true)
        {

            yield return new WaitForSeconds(1);

            if (updateChat)
            {
                Session.IntegrationService.GetChat(delegate(List<ChatMsg> msgs)
                {
                    foreach (ChatMsg msg in msgs)
                    {
                        AddMessage(msg);
                    }
                });
            }
        }
    }

    string LongToDate(long unixDate)
    {       
        DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // msg.time is taken as milliseconds since 1970 UTC and shown in local time.
        DateTime dt = epochDate.AddMilliseconds(unixDate).ToLocalTime();
        return dt.ToString("HH:mm:ss tt");
        
    }

    private void AddMessage(ChatMsg msg)
    {
        switch (msg.type)
        {
            case MsgType.MGame:
                // The [666666] colour tag greys the time; [-] goes back to the label colour.
                textList.Add("[666666][" + LongToDate(msg.time) + "][-] " + msg.text);
                break;

            case MsgType.Msg:
                textList.Add("[666666][" + LongToDate(msg.time) + "][-] " + msg.text);
                break;
           
            case MsgType.Join:
                textList.Add(Utils.LocalizeFormat("PlayerJoined", msg.text));
                break;
            default:
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Return opens the input unless it is already selected or the last Enter submitted an
        // empty line.
        if (Input.GetKeyUp(KeyCode.Return))
        {
            if (!mIgnoreNextEnter && !mInput.isSelected)
            {
                mInput.label.maxLineCount = 1;
                mInput.isSelected = true;
                if (FriendList.GetInstance() != null)
                {
                    FriendList.GetInstance().Maximize(false);
                }
            }
            mIgnoreNextEnter = false;
        }
    }

    public void OnSubmit()
    {
       
        if (textList != null)
        {
            // Colour codes are stripped so players cannot colour their own text.
            string text = NGUIText.StripSymbols(mInput.value);

            if (!string.IsNullOrEmpty(text))
            {
                SendChat(text, MsgType.Msg);
               
                mInput.value = "";
                mInput.isSelected = false;
                mIgnoreNextEnter = false;
            }
            else
            {
                // The Enter that submitted an empty line must not reopen the input in Update.
                mIgnoreNextEnter = true;
            }
        }
    }

    void SendChat(string text, MsgType type)
    {
       
        chatWindow.PlaySound(ChatWindow.SoundType.Send);

        Session.IntegrationService.SendChat(text, type, delegate(List<ChatMsg> responses)
        {
            foreach (ChatMsg msg in responses)
            {
                AddMessage(msg);
            }
        }, roomName);
    }

    public void Join()
    {
        Debug.Log("Chat join as:" + Session.IntegrationService.GetMyInfo().name);
        // Run on the integration service's object so polling goes on while this input is disabled.
        Session.IntegrationService.StartCoroutine(UpdateChatCoroutine());
        // The join message sends the player's name as its text; AddMessage puts it in the
        // PlayerJoined line.
        SendChat(Session.IntegrationService.GetMyInfo().name,MsgType.Join);
    }

    public void Focus()
    {
        
    }
}
