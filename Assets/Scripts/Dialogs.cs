/*
 * Base class and manager for modal dialogs. A Dialog registers itself in OnCreate, turns Enter and
 * the back button into its default results, and is removed, and usually destroyed, by Close.
 * Dialogs.Show runs a coroutine that waits each frame until the dialog has a Result and then
 * closes it. MakeSimple builds a speech cloud or the cinematic panel, depending on cinematic mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Dialog : MonoBehaviour
{
    public DialogConfig config;
    public DialogButton? Result;
    protected bool Active;
    internal Action onDestroy;
    internal bool destroy = true;

    protected void Update()
    {
        // A DefaultAccept of 0 turns the Enter keys off.
        if (config.DefaultAccept != 0 && (Utils.GetKeyDown(KeyCode.Return) || Utils.GetKeyDown(KeyCode.KeypadEnter)))
        {
            Result = config.DefaultAccept;
        }

        if (Utils.BackButtonWasPressed())
        {
            Cancel();
        }
    }

    public void OnCreate()
    {
        Active = true;
        // True when Buttons has zero or one flag set. A single-button dialog then answers both
        // Enter and back with that button.
        if ((config.Buttons & (config.Buttons - 1)) == 0)
        {
            config.DefaultAccept = config.Buttons;
            config.DefaultCancel = config.Buttons;
        }
        Dialogs.singleton.dialogs.Add(this);
    }

    public virtual void Cancel()
    {
        Result = config.DefaultCancel;
        if (config.Session != null)
        {
            Dialogs.singleton.ClosedSessions.Add(config.Session);
            config.WasSkipped = true;
        }
    }

    /// <summary>
    /// Result defaults to Close. The Active check makes every call after the first do nothing.
    /// </summary>
    public void Close()
    {
        if (Result == null)
        {
            Result = DialogButton.Close;
        }
        if (Active)
        {
            Active = false;
            OnClose();
            Dialogs.singleton.dialogs.Remove(this);
            if (destroy)
            {
                Destroy(gameObject);
            }
            if (onDestroy != null)
            {
                onDestroy();
            }
        }
    }
    protected abstract void OnClose();
}

public class Dialogs : MonoBehaviour
{
    public static Dialogs singleton { get; private set; }
    private void Awake()
    {
        singleton = this;
    }
    public bool Showed;
    protected IEnumerator ShowCoroutine(Dialog dialog)
    {
        singleton.Showed = true;
        // Polled once per frame. Cancel and the Enter keys only set Result, and the closing
        // happens here.
        while (!dialog.Result.HasValue)
        {
            yield return null;
        }
        dialog.Close();
        singleton.Showed = false;
    }

    public YieldInstruction Show(Dialog dialog)
    {
        return StartCoroutine(ShowCoroutine(dialog));
    }

    internal List<Dialog> dialogs = new List<Dialog>();

    internal HashSet<string> ClosedSessions = new HashSet<string>();

    public SimpleDialog simpleDialog;

    public bool IsAny()
    {
        // Reflects only whether a Show coroutine is waiting, not the contents of the dialogs list.
        return singleton.Showed;
    }

    public static SimpleDialog MakeSimple(DialogConfig config)
    {
        if (!The.gameLogic.gui.cinematic.cinematicEnabled)
        {
            var prefab = Instantiate(Resources.Load("DialogCloud/DialogCloud", typeof(Transform))) as Transform;
            var cloud = prefab.GetComponent<DialogCloud>();

            return cloud.Configure(config);
        }
        else
        {
            var dialog = The.gameLogic.gui.cinematic.GetDialogPanel();
            return dialog.Configure(config);
        }
        
    }

    public static void SkipCurrentSession()
    {
        // Cancel only sets results and does not remove dialogs from the list, so this iteration is
        // not disturbed. The dialogs close once whatever waits on their Result sees it.
        foreach (var dialog in singleton.dialogs)
        {
            dialog.Cancel();
        }
    }
}
