/*
 * Drives the hero experience bar, the level and skill-point labels, and the hero portrait. Awake
 * registers this component as the game logic's skirmish listener and sets the portrait. Depending
 * on game type and enableAI, it wires the face panels either to the skill-pick popup or to
 * toggling the helper AI. UpdateData and NotifySkirmishChange are the public entry points, and
 * each ends by baking the bottom panel.
 */
using System.Linq;

using UnityEngine;

public class ExpProgressListener : MonoBehaviour {
    public GameObject expPanel;
    
    public GameObject facePanel;
    public GameObject facePanel2;
    public UISprite HeroFace;
    public XmlSprite HeroFaceXml;
    public XmlSprite HeroFaceXml2;

    public UISlider slider;
    public XmlSprite sliderXml;

    public XmlLabel ExpCur;
    public XmlLabel Skills;
    public XmlLabel Lvl;

    private bool enableAI;

	/// <summary>
	/// Static, so it is shared by every instance. Once the player confirms the AI prompt, later
	/// face clicks toggle the AI without asking again.
	/// </summary>
	static bool enableSkirmichPrompted = false;

    public void UpdateData(float exp, float start, float end, int heroLevel, int skillPoints) 
    {
        // Clamping start to exp keeps the ratio from going negative. For example, exp 150, start
        // 100 and end 200 give a fill of 0.5.
        start = Mathf.Min(start, exp);

        float newSliderValue = (exp - start)/(end-start);
        if (slider != null) {
            if (gameObject.activeSelf && expPanel.activeSelf) 
            {
                // A target below the current fill means a level was passed. The bar tweens to full
                // in 0.25, then resets to 0 and tweens up to the new value in 0.5.
                if (slider.value > newSliderValue) {
                    var tween = TweenSliderValue.Begin(slider.gameObject, 0.25f, 1);
                    EventDelegate.Set(tween.onFinished, delegate() {
                        slider.value = 0f;
                        TweenSliderValue.Begin(slider.gameObject, 0.5f, newSliderValue);
                    }, true);
                } else {
                    TweenSliderValue.Begin(slider.gameObject, 0.5f, newSliderValue);
                }
            } else {
                // While this object or the exp panel is inactive, the value is set directly with
                // no tween.
                slider.value = newSliderValue;
            }
        }
        if (sliderXml != null) {
            if (gameObject.activeSelf && expPanel.activeSelf) 
            {
                // This repeats the same wrap-or-grow logic for the XmlSprite fill.
                if (sliderXml.fillAmount > newSliderValue) {
                    var tween = TweenSliderValue.Begin(sliderXml.gameObject, 0.25f, 1);
                    EventDelegate.Set(tween.onFinished, delegate() {
                        sliderXml.fillAmount = 0f;
                        TweenSliderValue.Begin(sliderXml.gameObject, 0.5f, newSliderValue);
                    }, true);
                } else {
                    TweenSliderValue.Begin(sliderXml.gameObject, 0.5f, newSliderValue);
                }
            } else {
                sliderXml.fillAmount = newSliderValue;
            }
        }

        // Only Lvl is null-checked. ExpCur and Skills are expected to be assigned whenever Lvl is.
        if (Lvl != null) {
            Lvl.text = heroLevel.ToString();
            // The [AAAAAA]...[-] markup is NGUI colour encoding that tints the localized suffix,
            // giving for example "150/200 [AAAAAA]...[-]".
            ExpCur.text = exp + "/" + end + " [AAAAAA]" + Localization.Get("Xp") + "[-]";
            // Zero or negative skill points leave the label empty, which hides the count.
            if (skillPoints > 0) {
                Skills.text = skillPoints.ToString();
            } else {
                Skills.text = string.Empty;
            }
        }

        BottomPanel.GetInstance().Bake();
    }

    private void Awake() 
    {
        if (The.gameLogic != null) {
            The.gameLogic.SkirmishListener = this;
        }
        SetHeroFace(The.Players.Local.sessionPlayer.HeroMonster + "-hero-face");

        // The helper AI face toggle is available only when the global flag is on, the device is a
        // phone, and the current level exists and does not disable it.
        enableAI = GlobalSetup.enableAI && UI.IsPhone 
            && Session.CurrentLevel != null && !Session.CurrentLevel.DisableHelperAi;

        if (Skills != null) {
            UIEventListener.Get(Skills.transform.parent.gameObject).onClick = delegate (GameObject a) {
                GuiBase.OpenSkillPickPopup();
            };
        }

        // Outside the campaign the exp panel is hidden. Without the AI toggle, the face colliders
        // are disabled so the faces ignore clicks.
        if (Session.GameType != GameType.Campaign) {
            if (expPanel != null) {
                NGUITools.SetActive(expPanel, false);
            } 

            if (!enableAI) {
                facePanel.collider.enabled = false;
                facePanel2.collider.enabled = false;
            }
        } else {
            if (!enableAI) {
                UIEventListener.Get(facePanel.gameObject).onClick = FaceClick;
                UIEventListener.Get(facePanel2.gameObject).onClick = FaceClick;
            }
        }

        // When the AI toggle is available, the faces toggle the AI in every game type, replacing
        // the campaign handlers.
        if (enableAI) {
            UIEventListener.Get(facePanel.gameObject).onClick = FaceClick;
            UIEventListener.Get(facePanel2.gameObject).onClick = FaceClick;
        }
    }

    /// <summary>
    /// The first enable asks for confirmation. After one confirmation, or when the AI is already on
    /// and is being turned off, the click toggles directly. Without the AI option, the click opens
    /// skill picking.
    /// </summary>
    private void FaceClick(GameObject go) {
        if (enableAI) {
            if(enableSkirmichPrompted) {
                The.gameLogic.TogleSkirmishAI();
            }
            else if(The.gameLogic.IsSkirmishAiEnabled()) {
                The.gameLogic.TogleSkirmishAI();
            }
            else {
                GuiBase.ConfirmPopup(Localization.Get("PromptoAiHeader"),Localization.Get("PromptoAiButton"), delegate(){
                    The.gameLogic.TogleSkirmishAI();
                    enableSkirmichPrompted = true;
                });
            }
        } else {
            GuiBase.OpenSkillPickPopup();
        }
    }

    /// <summary>
    /// Only the portrait widgets that are assigned are updated; null ones are skipped.
    /// </summary>
    private void SetHeroFace(string spriteName) {
        if (HeroFace != null) {
            HeroFace.spriteName =  spriteName;
        }

        if (HeroFaceXml != null) {
            HeroFaceXml.spriteName =  spriteName;
        }

        if (HeroFaceXml2 != null) {
            HeroFaceXml2.spriteName =  spriteName;
        }
    }

	public void NotifySkirmishChange(bool isSkirmishAiEnabled) {
        // The AI face appears only when the toggle is allowed here and the AI is currently on.
        // Otherwise the portrait reverts to the hero's own face.
        if (enableAI && isSkirmishAiEnabled) {
            SetHeroFace("AI-hero-face");
        } else {
            SetHeroFace(The.Players.Local.sessionPlayer.HeroMonster + "-hero-face");
        }

        BottomPanel.GetInstance().Bake();
	}
}
