/*
 * Holds the game's GUI setup: the panels, UI roots, camera and per-language font sets, plus
 * prefabs for the cursor, tooltip, screenshot popup and message boxes. Awake registers the
 * instance in GuiBase.GuiPrefabs, and OnDestroy clears it. ManualAwake places the UI roots,
 * chooses which panel hosts popups, applies the current language's fonts and creates the cursor
 * and tooltip. ManualUpdate turns the queued Session.MessageBoxes into popups. UpdateLanguage can
 * also be called later to switch fonts.
 */
using System;
using UnityEngine;

[Serializable]
public class GuiFontsForLanguages
{
	public UIAtlas GameUIAtlas;

	public UIFont StandartFont;

	public UIFont StandartBoldFont;

	public UIFont HeaderFont;

	public UIFont ComixFont;

	public UIFont DigitsFont;
}

/// <summary>
/// Inspector-wired hub. ReferenceAssets holds the fonts the widgets use, and each language set
/// supplies their replacements.
/// </summary>
public class GuiBasePrefabs : MonoBehaviour
{
	public GuiFontsForLanguages ReferenceAssets;

	public GuiFontsForLanguages EnglishAssets;

	public GuiFontsForLanguages LatvianAssets;

	public GuiFontsForLanguages RussianAssets;

	public GuiFontsForLanguages SpanishAssets;

	public GameObject PanelCenter;

	public GameObject PanelCenterNoResize;

	public GameObject PanelCenter3D;

	public GameObject PopupPanel;

	public GameObject PopupPanelNoResize;

	public Camera GuiCamera;

	public UIRoot uiRoot2D;

	public UIRoot uiRoot3D;

	public Screenshot screenShotPopupPrefab;

	/// <summary>
	/// Created on the first screenshot and then reused.
	/// </summary>
	private Screenshot screenShotPopup;

	public IngamePopup MessageBoxPrefab;

	public UICursor cursor;

	private UICursor currentCursor;

	public UITooltip tooltip;

	private UITooltip currentTooltip;

	public TextAnimation floatingTextRedPrefab;

	public TextAnimation floatingTextPurplePrefab;

	public TextAnimation floatingTextPrefab;

	private void OnDestroy()
	{
		GuiBase.GuiPrefabs = null;
	}

	/// <summary>
	/// Without GuiCamera nothing is set up, and GuiBase keeps its previous camera values.
	/// </summary>
	internal void ManualAwake()
	{
		if (!GuiCamera)
		{
			return;
		}
		// Moves the 2D root far from the origin, and the 3D root to the opposite corner, so the
		// two UI hierarchies don't overlap in world space.
		uiRoot2D.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
		// When a 3D root is active, popups go onto its child named "PanelCenter3D".
		if (uiRoot3D != null && uiRoot3D.gameObject.activeSelf)
		{
			uiRoot3D.transform.localPosition = new Vector3(-10000f, -10000f, -10000f);
			PanelCenter3D = uiRoot3D.transform.Find("PanelCenter3D").gameObject;
			PopupPanel = PanelCenter3D;
			PopupPanelNoResize = PanelCenter3D;
		}
		GuiBase.GuiCamera = GuiCamera;
		if (uiRoot3D != null)
		{
			GuiBase.GuiCamera3D = GuiCamera;
		}
		// Popups fall back to the 2D center panels only if the 3D branch did not set them.
		if (PopupPanel == null)
		{
			PopupPanel = PanelCenter;
		}
		if (PopupPanelNoResize == null)
		{
			PopupPanelNoResize = PanelCenterNoResize;
		}
		// Fonts are set before the cursor and tooltip are created, so those widgets start with the
		// current language's fonts.
		UpdateLanguage();
		// Created only in play mode, and only once even if ManualAwake runs again.
		if (currentCursor == null && Application.isPlaying)
		{
			GameObject gameObject = NGUITools.AddChild(PanelCenter, cursor.gameObject);
			currentCursor = gameObject.GetComponent<UICursor>();
		}
		if (currentTooltip == null && Application.isPlaying)
		{
			currentTooltip = NGUITools.AddChild(PanelCenter, tooltip.gameObject).GetComponent<UITooltip>();
		}
	}

	private void Awake()
	{
		GuiBase.GuiPrefabs = this;
		ManualAwake();
	}

	private void Update()
	{
		// Scroll Lock takes a screenshot.
		if (Utils.GetKeyDown(KeyCode.ScrollLock, ignoreMessageBoxes: false, ignoreShowUnknown: false, allowDuplicates: false))
		{
			TakeScreenshot();
		}
	}

	/// <summary>
	/// Does nothing unless GlobalSetup.allowScreenShots is set.
	/// </summary>
	internal void TakeScreenshot()
	{
		if (GlobalSetup.allowScreenShots)
		{
			if (screenShotPopup == null)
			{
				screenShotPopup = NGUITools.AddChild(PopupPanel, screenShotPopupPrefab.gameObject).GetComponent<Screenshot>();
			}
			screenShotPopup.StartScreenshot();
		}
	}

	/// <summary>
	/// Creates one animated popup per queued message.
	/// </summary>
	public void ManualUpdate()
	{
		foreach (string message in Session.MessageBoxes)
		{
			IngamePopup component = NGUITools.AddChild(PopupPanel, MessageBoxPrefab.gameObject).GetComponent<IngamePopup>();
			component.transform.FindChild("WindowBackground").FindChild("Text").GetComponent<UILabel>().text = message;
			component.StartAnimation();
		}
		// The queue is emptied after the loop, not during it, so the loop's enumeration is never
		// disturbed.
		Session.MessageBoxes.Clear();
	}

	/// <summary>
	/// Listeners run first, then the reference fonts are redirected. The atlas always points to the
	/// English set, and DigitsFont is left as it is.
	/// </summary>
	public void UpdateLanguage()
	{
		if (GuiBase.onLanguageChange != null)
		{
			GuiBase.onLanguageChange();
		}
		Language currentLanguage = Session.CurrentLanguage;
		ReferenceAssets.GameUIAtlas.replacement = EnglishAssets.GameUIAtlas;
		switch (Session.CurrentLanguage)
		{
		case Language.Latvian:
			ReferenceAssets.StandartFont.replacement = LatvianAssets.StandartFont;
			ReferenceAssets.StandartBoldFont.replacement = LatvianAssets.StandartBoldFont;
			ReferenceAssets.HeaderFont.replacement = LatvianAssets.HeaderFont;
			ReferenceAssets.ComixFont.replacement = LatvianAssets.ComixFont;
			break;
		case Language.Russian:
			ReferenceAssets.StandartFont.replacement = RussianAssets.StandartFont;
			ReferenceAssets.StandartBoldFont.replacement = RussianAssets.StandartBoldFont;
			ReferenceAssets.HeaderFont.replacement = RussianAssets.HeaderFont;
			ReferenceAssets.ComixFont.replacement = RussianAssets.ComixFont;
			break;
		case Language.Spanish:
			ReferenceAssets.StandartFont.replacement = SpanishAssets.StandartFont;
			ReferenceAssets.StandartBoldFont.replacement = SpanishAssets.StandartBoldFont;
			ReferenceAssets.HeaderFont.replacement = SpanishAssets.HeaderFont;
			ReferenceAssets.ComixFont.replacement = SpanishAssets.ComixFont;
			break;
		// English and any language without its own case use the English fonts.
		default:
			ReferenceAssets.StandartFont.replacement = EnglishAssets.StandartFont;
			ReferenceAssets.StandartBoldFont.replacement = EnglishAssets.StandartBoldFont;
			ReferenceAssets.HeaderFont.replacement = EnglishAssets.HeaderFont;
			ReferenceAssets.ComixFont.replacement = EnglishAssets.ComixFont;
			break;
		}
	}
}
