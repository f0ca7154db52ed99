/*
 * Static helpers for NGUI widgets and sound settings. The "GenericVolume" and "MusicVolume"
 * PlayerPrefs keys hold the volume state. The setters apply a volume to the audio systems and save
 * it, and the mute checks and toggles read it back from those keys. Other helpers play a fading
 * ghost copy of an icon, switch a button's enabled look and collider, force a button's visual
 * state, rebind a label's localization key, and cycle through the allowed languages.
 */
using System;
using Assets.Scripts.Be.Data.Common;
using UnityEngine;

public static class UIUtils
{
    /// <summary>
    /// With no ghost given, the icon is cloned as a sibling under its parent. The ghost starts at
    /// the icon's local position and scale. Over animTime it grows to twice that scale and fades
    /// from 0.8 to 0 alpha, both easing out, and then destroys itself.
    /// </summary>
    public static void AnimateGhost(GameObject icon, GameObject iconGhost = null, float animTime = 0.5f)
    {
        Debug.Log("Animating Ghost");

        if (iconGhost == null)
        {
            iconGhost = NGUITools.AddChild(icon.transform.parent.gameObject, icon.gameObject);
        }

        if (iconGhost.GetComponent<UIPanel>() == null)
        {
            iconGhost.AddComponent<UIPanel>();
        }

        // A disabled collider keeps the ghost from receiving clicks while it animates.
        if (iconGhost.collider != null)
        {
            iconGhost.collider.enabled = false;
        }


        // The particles belong to the original icon, not the ghost. Looping is switched off after
        // Play, so the system finishes its current cycle and stops.
        var particles = icon.GetComponent<ParticleSystem>();
        if (particles != null)
        {
            particles.gameObject.SetActive(true);
            particles.Play();
            particles.loop = false;
        }
        iconGhost.transform.localPosition = icon.transform.localPosition;
        iconGhost.transform.localScale = icon.transform.localScale;
        // The target is double the copied scale, so an icon at scale 1 ends at 2.
        var tweenHide = TweenScale.Begin(iconGhost, animTime, iconGhost.transform.localScale*2);
        tweenHide.method = UITweener.Method.EaseOut;

        var tweenAlphaHide = TweenAlpha.Begin(iconGhost, animTime, 0);
        tweenAlphaHide.from = 0.8f;
        tweenAlphaHide.method = UITweener.Method.EaseOut;
        EventDelegate.Set(tweenAlphaHide.onFinished, () =>
        {
            // UITweener.current is the tween that just finished, so this destroys the ghost that
            // carried the alpha tween.
            NGUITools.Destroy(UITweener.current.gameObject);
        }, true);
    }

    public static void SetEnabled(UIButton button, bool enabled)
    {
        SetEnabled(button.transform, enabled);
    }

    /// <summary>
    /// Each supported component kind found on the transform is updated on its own, so a transform
    /// with several kinds gets all of them switched. The transform must have a collider, because
    /// the last step sets its enabled flag without a check.
    /// </summary>
    public static void SetEnabled(this Transform button, bool enabled)
    {
        var sliderThumb = button.GetComponent<UISlider>();
        // A slider's thumb is shown only while the slider is enabled.
        if (sliderThumb != null)
        {
            var thumb = sliderThumb.thumb;
            if (thumb != null)
            {
                NGUITools.SetActive(thumb.gameObject, enabled);
            }
        }

        var btnImage = button.GetComponent<UIImageButton>();
        if (btnImage != null)
        {
            btnImage.isEnabled = enabled;
            //UIImageButton taregts can be undefined
            if (btnImage.target == null)
            {
                Debug.LogWarning("Image button with no target:" + btnImage.name);
            }
            else if (enabled)
            {
                btnImage.target.spriteName = btnImage.normalSprite;
            }
            else
            {
                btnImage.target.spriteName = btnImage.disabledSprite;
            }
        }

        // Same sprite swap as above for XmlSpriteButton; here the target has to be set.
        var btnImageX = button.GetComponent<XmlSpriteButton>();
        if (btnImageX != null)
        {
            btnImageX.isEnabled = enabled;
            if (enabled)
            {
                btnImageX.target.spriteName = btnImageX.normalSprite;
            }
            else
            {
                btnImageX.target.spriteName = btnImageX.disabledSprite;
            }
        }


        var btn = button.GetComponent<UIButton>();
        if (btn != null)
        {
            btn.isEnabled = enabled;
        }

        // Only enabling restores colors. Any running TweenColor on the color target is removed,
        // and any sprite, label or texture on the target goes back to the button's defaultColor.
        if (enabled)
        {
            var color = button.GetComponent<UIButtonColor>();
            if (color != null)
            {
                var colorTarget = color.tweenTarget;
                if (colorTarget != null)
                {
                    if (colorTarget.GetComponent<TweenColor>() != null)
                    {
                        // Disabling first stops the tween from updating again before its deferred
                        // destruction takes effect.
                        colorTarget.GetComponent<TweenColor>().enabled = false;
                        NGUITools.Destroy(colorTarget.GetComponent<TweenColor>());
                    }
                    if (colorTarget.GetComponent<UISprite>() != null)
                    {
                        colorTarget.GetComponent<UISprite>().color = color.defaultColor;
                    }
                    if (colorTarget.GetComponent<UILabel>() != null)
                    {
                        colorTarget.GetComponent<UILabel>().color = color.defaultColor;
                    }
                    if (colorTarget.GetComponent<UITexture>() != null)
                    {
                        colorTarget.GetComponent<UITexture>().color = color.defaultColor;
                    }
                }
            }
        }

        button.collider.enabled = enabled;
    }

    /// <summary>
    /// Returns 1 when no value has been saved yet; the music getter below defaults to 0.5.
    /// </summary>
    public static float GetSoundsVolume()
    {
        return PlayerPrefs.GetFloat("GenericVolume", 1f);
    }

    public static float GetMusicVolume()
    {
        return PlayerPrefs.GetFloat("MusicVolume", 0.5f);
    }

    /// <summary>
    /// Pushes the saved volumes, or their defaults, into the audio systems.
    /// </summary>
    public static void InitSounds()
    {
        SetSoundsVolume(GetSoundsVolume());
        SetMusicVolume(GetMusicVolume());
    }

    /// <summary>
    /// One value drives the AudioListener (all engine audio), NGUI's UI sound volume and the saved
    /// preference.
    /// </summary>
    public static void SetSoundsVolume(float soundVolume)
    {
        AudioListener.volume = soundVolume;
        PlayerPrefs.SetFloat("GenericVolume", soundVolume);
        NGUITools.soundVolume = soundVolume;
    }

    public static void SetMusicVolume(float value)
    {
        Music.SetVolume(value);
        PlayerPrefs.SetFloat("MusicVolume", value);
    }

    /// <summary>
    /// Muted means the saved volume is not above zero, which covers 0, negatives and NaN.
    /// </summary>
    public static bool IsSoundMuted()
    {
        var lastSetVolume = GetSoundsVolume();
        return !(lastSetVolume > 0);
    }

    public static bool IsMusicMuted()
    {
        var lastSetVolume = GetMusicVolume();
        return !(lastSetVolume > 0);
    }

    static void MuteSounds()
    {
        SetSoundsVolume(0f);
    }

    static void MuteMusic()
    {
        SetMusicVolume(0f);
    }

    static void UnMuteMusic()
    {
        SetMusicVolume(0.5f);
    }

    static void UnMuteSounds()
    {
        SetSoundsVolume(1f);
    }

    /// <summary>
    /// Unmuting restores the fixed defaults and not the earlier level. Sound at 0.3 toggles to 0,
    /// then toggles to 1.
    /// </summary>
    public static void ToggleSound()
    {
        if (!IsSoundMuted())
        {
            MuteSounds();
        }
        else
        {
            UnMuteSounds();
        }
    }

    public static void ToggleMusic()
    {
        if (!IsMusicMuted())
        {
            MuteMusic();
        }
        else
        {
            UnMuteMusic();
        }
    }

    /// <summary>
    /// Looks for a UILabel on the transform or a child, and falls back to an XmlLabel. Any existing
    /// UILocalize on the found label is destroyed, and a new one with the given key is added and
    /// applied at once. If neither label kind is found, nothing happens.
    /// </summary>
    public static void Localize(Transform button, string key)
    {
        UILabel label = button.GetComponent<UILabel>();
        if (label == null)
        {
            label = button.GetComponentInChildren<UILabel>();
        }
        if (label != null)
        {
            if (label.GetComponent<UILocalize>() != null)
            {
                UnityEngine.Object.Destroy(label.GetComponent<UILocalize>());
            }
            UILocalize localize = label.gameObject.AddComponent<UILocalize>();
            localize.key = key;
            localize.Localize();
        }
        else
        {
            XmlLabel xmlLabel = button.GetComponent<XmlLabel>();
            if (xmlLabel == null)
            {
                xmlLabel = button.GetComponentInChildren<XmlLabel>();
            }
            if (xmlLabel != null)
            {
                if ((xmlLabel.GetComponent<UILocalize>() != null))
                {
                    UnityEngine.Object.Destroy(xmlLabel.GetComponent<UILocalize>());
                }
                UILocalize localize = xmlLabel.gameObject.AddComponent<UILocalize>();
                localize.key = key;
                localize.Localize();
            }
        }
    }

    /// <summary>
    /// The collider's enabled flag is saved, forced on while the state is applied, and restored
    /// afterwards. Every UIImageButton gets the matching sprite and every UIButton the matching
    /// state; Hover also sends OnHover(true). Any value outside the four states throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static void SetState(Transform button, NguiButtonState state)
    {
        bool collider = false;
        if (button.collider != null)
        {
            collider = button.collider.enabled;
            button.collider.enabled = true;
        }

        switch (state)
        {
            case NguiButtonState.Normal:
                var imgButtons = button.GetComponents<UIImageButton>();
                foreach (var uiImageButton in imgButtons)
                {
                    if (uiImageButton != null)
                    {
                        uiImageButton.target.spriteName = uiImageButton.normalSprite;
                    }
                }

                var buttons = button.GetComponents<UIButton>();
                foreach (var uiButton in buttons)
                {
                    if (uiButton != null)
                    {
                        uiButton.SetNewState(UIButtonColor.State.Normal);
                    }
                }
                break;
            case NguiButtonState.Hover:
                var imgButtons1 = button.GetComponents<UIImageButton>();
                foreach (var uiImageButton in imgButtons1)
                {
                    if (uiImageButton != null)
                    {
                        uiImageButton.target.spriteName = uiImageButton.hoverSprite;
                    }
                }

                var buttons1 = button.GetComponents<UIButton>();
                foreach (var uiButton in buttons1)
                {
                    if (uiButton != null)
                    {
                        uiButton.SetNewState(UIButtonColor.State.Hover);
                        uiButton.OnHover(true);
                    }
                }
                break;
            case NguiButtonState.Press:
                var imgButtons2 = button.GetComponents<UIImageButton>();
                foreach (var uiImageButton in imgButtons2)
                {
                    if (uiImageButton != null)
                    {
                        uiImageButton.target.spriteName = uiImageButton.pressedSprite;
                    }
                }

                var buttons2 = button.GetComponents<UIButton>();
                foreach (var uiButton in buttons2)
                {
                    if (uiButton != null)
                    {
                        uiButton.SetNewState(UIButtonColor.State.Pressed);
                    }
                }
                break;
            case NguiButtonState.Disabled:
                var imgButtons3 = button.GetComponents<UIImageButton>();
                foreach (var uiImageButton in imgButtons3)
                {
                    if (uiImageButton != null)
                    {
                        uiImageButton.target.spriteName = uiImageButton.disabledSprite;
                    }
                }

                var buttons3 = button.GetComponents<UIButton>();
                foreach (var uiButton in buttons3)
                {
                    if (uiButton != null)
                    {
                        uiButton.SetNewState(UIButtonColor.State.Disabled);
                    }
                }
                break;
            default:
                throw new ArgumentOutOfRangeException("state");
        }
        if (button.collider != null)
        {
            button.collider.enabled = collider;
        }
    }

    /// <summary>
    /// An explicit language string is used as given. With null, the first allowed language after
    /// Session.CurrentLanguage in enum order is picked, skipping None and All. If there is none,
    /// the choice wraps to the first allowed one. With allowed A, B, C and B current the result is
    /// C; with C current it is A.
    /// </summary>
    public static void ChangeLanguage(string language = null)
    {
        Debug.Log("Change language to: " + language);
        var langs = Enum.GetValues(typeof(Language));

        if (language == null)
        {
            foreach (Language leg in langs)
            {
                if (GlobalSetup.IsLanguageAllowed(leg) &&
                    leg != Language.None &&
                    leg != Language.All &&
                    leg > Session.CurrentLanguage)
                {
                    language = leg.ToString();
                    break;
                }
            }
        }

        // If no language qualifies at all, language stays null. The parse below then throws, the
        // exception is logged, and the UI is still updated.
        if (language == null)
        {
            foreach (Language leg in langs)
            {
                if (GlobalSetup.IsLanguageAllowed(leg) &&
                    leg != Language.None &&
                    leg != Language.All)
                {
                    language = leg.ToString();
                    break;
                }
            }
        }

        // Localization gets the raw string before the parse, so a string that is not a Language
        // member still reaches Localization; the Session keeps its old language and the error is
        // logged.
        Localization.language = language;
        try
        {
            Language parsedLanguage = (Language) Enum.Parse(typeof (Language), language);
            Session.SetLanguage(parsedLanguage);
        }
        catch (Exception e)
        {
            Session.LogError(e.ToString());
        }
        GuiBase.UpdateLanguage();
    }

    /// <summary>
    /// The states SetState can force onto a button.
    /// </summary>
    public enum NguiButtonState
    {
        Normal,
        Hover,
        Press,
        Disabled, 
    }
}
