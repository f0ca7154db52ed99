/*
 * Fills the cinematic dialog panel with a speaker's face and text, and connects its next button to
 * a SimpleDialog. SetSpeaker uses the given face or loads one named after the monster kind.
 * Configure shows and animates the panel, then starts the dialog.
 */
using System;
using UnityEngine;

public class DialogCloudCinematic : Script
{
    private Monster speaker;
    public UITexture dialogFaceTexture;
    public UILabel dialogLabel;
    public UIButton nextDialog;
    public GameObject nextDialogButton;

    internal SimpleDialog simpleDialog;

    public void SetSpeaker(Monster monster, Texture2D face)
    {
        speaker = monster;
        if (face == null)
        {
            // The fallback face name is the lowercased monster kind plus "-monster-icon300". If
            // nothing is found, the current face stays.
            string faceName = speaker.MonsterKind.ToString().ToLower() + "-monster-icon300";
            face = PrefabLibrary.GetFace(faceName);
        }
        if (face != null)
        {
            dialogFaceTexture.mainTexture = face;
        }

    }

    public SimpleDialog Configure(DialogConfig config)
    {
        NGUITools.SetActive(gameObject, true);


        // The button slides in over 0.2 seconds from 62 units further right and down. Screen sizes
        // are divided by resizeKoef to get NGUI units.
        TweenPosition.Begin(nextDialogButton.gameObject, 0.2f, new Vector2(GuiBase.screenWidth / GuiBase.resizeKoef + 2, -2)).from = new Vector2(GuiBase.screenWidth / GuiBase.resizeKoef + 64, -64);

        // The click area covers the full screen width and the bottom panel's height. Its centre is
        // moved to half its size so it extends from the object's origin.
        nextDialog.GetComponent<BoxCollider>().size = new Vector3( GuiBase.screenWidth / GuiBase.resizeKoef, BottomPanel.GetInstance().GetBottomPanelHeight() / GuiBase.resizeKoef);
        nextDialog.GetComponent<BoxCollider>().center = new Vector3(nextDialog.GetComponent<BoxCollider>().size.x / 2, nextDialog.GetComponent<BoxCollider>().size.y / 2);

        dialogLabel.text = Localization.Get(config.Text);
        SetSpeaker(config.Speaker, config.Icon);
        TweenAlpha.Begin(gameObject, 0.2f, 1).from = 0f;

        simpleDialog = GetComponent<SimpleDialog>();
        // Doubles the timeout on the caller's config object itself.
        config.Timeout *= 2;
        simpleDialog.ManualStart(config);
        simpleDialog.destroy = true;
        UIEventListener.Get(nextDialog.gameObject).onClick = (a) =>
        {
            if (simpleDialog != null)
            {
                simpleDialog.DefaultButtonClick();
            }
        };

        return simpleDialog;
    }
}
