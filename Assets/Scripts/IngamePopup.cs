/*
 * Base class for in-game popups: it shows them with a fade and a slide, stacks their panel depths
 * above the popup beneath, hides them again, and keeps registered popups in the static popups list
 * with the newest last. Showing runs StartAnimation, then PrepareDepth (pause, register, collect
 * panels, fade in, shift depths), then StartDefaultAnimation (block input, slide in, then unblock
 * and call hooks when done). Hiding runs Close, then SlowHide, which fades and slides the popup
 * out, then deactivates it, runs onClose, destroys it unless persistent, and unpauses. A
 * full-screen child collider swallows clicks while either animation runs, and the back button
 * closes the last visible popup. Subclasses extend it through the Manual* and Before/After virtual
 * hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IngamePopup : MonoBehaviour
{
	/// <summary>
	/// Duration in seconds of every show and hide tween.
	/// </summary>
	private const float ShowHideTime = 0.3f;
	/// <summary>
	/// Vertical distance of the show slide: the popup starts at y -100 and ends at 0.
	/// </summary>
	private const float ShowHidePosition = 100f;
	private const bool Is3D = false;
	private const UITweener.Method OpenMethod = UITweener.Method.EaseOut;
	private const UITweener.Method CloseMethod = UITweener.Method.EaseIn;
	private const float PopupZOffset = -0.1f;
	
	/// <summary>
	/// Base depth used when no popup is visible; PopupDepthOffset is added on top, so the first
	/// popup's panels are each shifted by 500 + 290 = 790.
	/// </summary>
	private const int PopupStartDepth = 500;
	private const int PopupDepthOffset = 290;
	/// <summary>
	/// Scales the camera x target when hiding; it is reset to 0 unless the parent is the 3D centre
	/// panel, and only StartCameraAnimation reads it, which does nothing while Is3D is false.
	/// </summary>
	private float popupXOffset = 0.8f;
	
	public UIButton CloseCross;
	public UIButton CloseButton;
	public GameObject AutoFocusButton;
	//if popup doesn't have such button, popup won't be closable by ESC
	internal GameObject onEscButton = null;

	/// <summary>
	/// Runs once a closing hide completes, before the destroy call.
	/// </summary>
	internal System.Action onClose = null;
	/// <summary>
	/// When true, closing only deactivates the popup and keeps its GameObject.
	/// </summary>
	internal bool persistent = false;
	
	public AudioClip openPopupSound;
	public AudioClip closePopupSound;
	
	/// <summary>
	/// True from PrepareDepth until SlowHide begins; visible-popup counts and depth stacking read
	/// it.
	/// </summary>
	private bool popupShown;
	/// <summary>
	/// True while the hide tween runs; popups in this state are skipped when choosing the depth to
	/// stack on.
	/// </summary>
	private bool popupInHidingProcess;
	internal List<UIPanel> panels = new List<UIPanel>();
	internal List<UITexture> textures = new List<UITexture>();
	/// <summary>
	/// Full-screen child widget at depth 50000 with a collider; it is active only during show and
	/// hide animations, so clicks cannot reach buttons mid-tween.
	/// </summary>
	private GameObject disableCollider;
	private UIStatus prevStatus;
	/// <summary>
	/// Keeps PrepareDepth from pushing a second pause; Unpause clears it.
	/// </summary>
	private bool alreadyPaused = false;

	/// <summary>
	/// Registered popups in show order; SetCollider moves a popup to the end each time it is shown.
	/// </summary>
	internal static List<IngamePopup> popups = new List<IngamePopup>();

	private UIWidget disableColliderWidget;
	
	private UIPanel mainPopupPanel;
	internal SessionPlayer currentPlayer;
	internal IngamePopup parentPopup;

	private static EventDelegate.Callback api;
	
	/// <summary>
	/// Upward distance of the hide slide; subclasses can override it.
	/// </summary>
	public virtual float ShowHidePositionClose {
		get {
			return ShowHidePosition;
		}
	}

	/// <summary>
	/// Frame in which the back button was last handled, shared by all instances.
	/// </summary>
	private static int lastBackFrame = -1;

	/// <summary>
	/// Every live popup instance runs this, but CloseLast is static and acts only on the last
	/// visible popup, so a press is handled once per frame.
	/// </summary>
	protected void Update()
	{
		if (Utils.BackButtonWasPressed() && lastBackFrame != Time.frameCount)
		{
			lastBackFrame = Time.frameCount;
			CloseLast();
		}
		// Per-frame work of subclasses runs only while the popup is shown.
		if (popupShown)
			ManualUpdate();
	}

	protected void OnDestroy()
	{
		// A popup leaves this list when it is destroyed; hiding alone keeps it registered.
		popups.Remove(this);
		ManualOnDestroy();		
	}
	
	protected void Awake()
	{
		mainPopupPanel = GetComponent<UIPanel>();
		currentPlayer = Session.GetPlayer();

		if (CloseCross != null)
		{
			// Assigning onClick replaces any handler already set on the cross.
			UIEventListener.Get(CloseCross.gameObject).onClick = delegate(GameObject btn)
			{
				Close();
			};
		}

		if (CloseButton != null)
		{
			UIEventListener.Get(CloseButton.gameObject).onClick = delegate(GameObject btn)
			{
				Close();
			};
		}
		
		ManualAwake();
	}

	protected void Start()
	{
		ManualStart();
	}

	protected virtual void ManualUpdate() { }
	protected virtual void ManualOnDestroy() { }
	protected virtual void ManualAwake() { }
	protected virtual void ManualStart() { }

	/// <summary>
	/// Removing and then re-adding moves this popup to the end of popups, so it becomes the newest
	/// for back-button and depth lookups.
	/// </summary>
	protected void SetCollider()
	{
		ResetPopupPositions();
		if (popups.Contains(this))
		{
			popups.Remove(this);
		}
		if (!popups.Contains(this))
		{
			popups.Add(this);
		}
		if (disableCollider == null)
		{
			disableCollider = new GameObject();
			disableCollider.gameObject.layer = gameObject.layer;
			disableCollider.transform.parent = transform;
			disableCollider.transform.localScale = Vector3.one;
			disableCollider.transform.localPosition = new Vector3(0, 0, 0);
			disableColliderWidget = disableCollider.AddComponent<UIWidget>();
			disableColliderWidget.autoResizeBoxCollider = true;
			disableColliderWidget.depth = 50000;
			// Initial size only; DisableButtons resizes the widget by the current resizeKoef each
			// time it switches the blocker on.
			disableColliderWidget.width = (int) GuiBase.screenWidth;
			disableColliderWidget.height = (int) GuiBase.screenHeight;
			// Created inactive, so input reaches the popup until an animation starts.
			disableCollider.SetActive(false);
			BoxCollider collider = disableCollider.AddComponent<BoxCollider>();
			NGUITools.UpdateWidgetCollider(collider);
		}
		// Panels and textures are collected again on every show, so children added since the last
		// show are included.
		UpdatePanelsAndTextures();
	}
	
	protected void Pause()
	{
		// Pausing is skipped in network games, when there is no game logic, and after the game has
		// ended.
		if ((Session.GameType != GameType.Network) && (The.gameLogic != null) && !The.gameLogic.GameEnded)
		{
			The.gameLogic.PushPause(false, true);
			alreadyPaused = true;
		}
	}

	protected void RestoreState()
	{
		if ((Session.GameType != GameType.Network) && (The.gameLogic != null))
		{
			// prevStatus is restored only while the UI is still in Popup status; otherwise an
			// error is logged and the status is left alone.
			if (The.ui.uiStatus != UIStatus.Popup)
			{
				Debug.LogError("Wrong UIState " + The.ui.uiStatus + " (Backup state=" + prevStatus);
			}
			else
			{
				Debug.Log("Restoring UIState for " + name + " " + The.ui.uiStatus + " => " + prevStatus);
			
				The.ui.uiStatus = prevStatus;
			}
		}
	}

	protected void Unpause()
	{
		if ((Session.GameType != GameType.Network) && (The.gameLogic != null) && !The.gameLogic.GameEnded)
		{
			The.gameLogic.PopPause();
			alreadyPaused = false;
		}
	}
	
	public virtual void AnimateListener() { }
	
	public void RemoveResourceListener() { }
	public void AddResourceListener() { }
	
	public GameObject GetGameObject()
	{
		// this == null uses Unity's overloaded equality, so it is true for a destroyed component.
		if ((this == null) || (gameObject == null))
		{
			Debug.LogWarning("GameObject || this = null for " + name);
			return null;
		}
		return gameObject;
	}
	
	private void UpdatePanelsAndTextures()
	{
		// The main panel comes first, then every child panel including inactive ones, each added
		// once; textures are collected the same way.
		panels = new List<UIPanel>();
		textures = new List<UITexture>();

		if (mainPopupPanel != null)
		{
			panels.Add(mainPopupPanel);
		}
		
		foreach (UIPanel panel in transform.GetComponentsInChildren<UIPanel>(true))
		{
			if (!panels.Contains(panel))
			{
				panels.Add(panel);
			}
		}
		
		foreach (UITexture texture in transform.GetComponentsInChildren<UITexture>(true))
		{
			if (!textures.Contains(texture))
			{
				textures.Add(texture);
			}
		}
	}

	internal void StartAnimation()
	{
		PrepareDepth(true);
		StartDefaultAnimation();

	}
	
	private float GetStartAlpha(UIPanel uiPanel)
	{
		return 1f;
	}
	
	private float GetStartAlpha(UITexture uiTexture)
	{
		return 1f;
	}

	internal void PrepareDepth(bool calculateDepth = true)
	{
		// With calculateDepth false, the index stays 0 and panel depths are left unchanged.
		int depthIndex = 0;
		
		if (calculateDepth)
		{
			if ((GuiBase.PanelCenter3D != null) && (transform.parent.name == GuiBase.PanelCenter3D.name))
			{
			}
			else
			{
				popupXOffset = 0;
			}
			
			// Read before this popup is marked shown, so on a first show it stacks on the popup
			// beneath; for example, a main panel beneath at 790 gives 790 + 290 = 1080.
			depthIndex = GetLastDepth() + PopupDepthOffset;
		}

		// Clears any selection, then focuses AutoFocusButton when one is set.
		UICamera.selectedObject = null;

		if (AutoFocusButton == null)
		{
		}
		else
		{
			UICamera.selectedObject = AutoFocusButton;
		}
		
		if (!alreadyPaused)
		{
			Pause();
		}
		
		SetCollider();
		BeforeStartAnimation();
		popupShown = true;

		// Each panel fades from 0 to full alpha over the show time.
		foreach (UIPanel panel in panels)
		{
			panel.alpha = 0f;
			TweenAlpha alpha = TweenAlpha.Begin(panel.gameObject, ShowHideTime, GetStartAlpha(panel));
			alpha.from = 0;
		}
		
		// ApplyDepth adds to each panel's current depth, so every call with calculateDepth true
		// raises the panels again.
		ApplyDepth(depthIndex);
	}

	internal void StartDefaultAnimation()
	{
		// Input is blocked during the slide and unblocked in the finish callback, which then runs
		// the 3D pan setup and the AfterStartAnimation hook.
		DisableButtons();
		StartCameraAnimation(new Vector3(0f, 0f, -70));
		
		// The position is set before the tween starts, so the first frame already shows the start
		// point.
		transform.localPosition = new Vector3(0f, -ShowHidePosition, -70f);

		TweenPosition position = TweenPosition.Begin(GetGameObject(), ShowHideTime, new Vector3(0f, 0f, -70));
		position.method = OpenMethod;
		position.from = new Vector3(0f, -ShowHidePosition, -70);
		
		EventDelegate.Set(position.onFinished, delegate ()
		{
			EnableButtons();

			AfterStartAnimationEnded();
			AfterStartAnimation();
		}, true);
		SdUtils.PlaySound(openPopupSound);
		
		EnableGameObject();
		
		mainPopupPanel.Refresh();
	}
	
	private void EnableGameObject()
	{
		if (GetGameObject() != null)
		{
			NGUITools.SetActive(GetGameObject(), true);
			
		}
	}

	private void DisableGameObject()
	{
		if (GetGameObject() != null)
		{
			NGUITools.SetActive(GetGameObject(), false);
		}
	}
	
	private bool enable3DInterface()
	{
		return Is3D;
	}

	private void StartCameraAnimation(Vector3 target)
	{
		if (enable3DInterface())
		{
			// Pulls the 3D camera back by a fixed 780; a target z of -70 gives -850.
			float zoomOffset = -780f + target.z;
			
			Debug.Log("Camera animation X from " + GuiBase.GuiCamera3D.transform.localPosition.x + " to " + target.x);
			Debug.Log("Camera animation from " + GuiBase.GuiCamera3D.transform.localPosition.z + " to " + zoomOffset);
			
			TweenPosition position = TweenPosition.Begin(GuiBase.GuiCamera3D.gameObject, ShowHideTime, new Vector3(target.x, target.y, zoomOffset));
			position.method = UITweener.Method.EaseIn;
		}
	}
	
	public void ApplyDepth(int depthIndex)
	{
		foreach(UIPanel uiPanel in panels)
		{
			uiPanel.depth += depthIndex;
		}
	}

	/// <summary>
	/// Panels added later under root are shifted by the main panel depth and tracked once so the
	/// hide fade includes them.
	/// </summary>
	public void ApplyDepth(Transform root)
	{
		foreach(var uiPanel in root.GetComponentsInChildren<UIPanel>())
		{
			if (!panels.Contains(uiPanel))
			{
				uiPanel.depth += mainPopupPanel.depth;
				panels.Add(uiPanel);
			}
		}
	}

	protected virtual void AfterStartAnimation() { }

	public static void CloseAll(IngamePopup currentPopup)
	{
		// Closes every registered popup except currentPopup, hidden ones included, each through
		// the normal SlowHide path.
		foreach (IngamePopup popup in popups)
		{
			if (popup != currentPopup)
			{
				popup.Close();
			}
		}
	}

	protected virtual void BeforeStartAnimation()
	{
		if (enable3DInterface())
		{
			transform.localRotation = Quaternion.Euler(1f, 6f, 0f);
			TweenRotation rotation = TweenRotation.Begin(GetGameObject(), ShowHideTime, Quaternion.Euler(1f, 4f, 0f));
			rotation.method = UITweener.Method.EaseInOut;
			EventDelegate.Set(rotation.onFinished,
			delegate ()
			{
			}, true);
		}
	}

	private void AfterStartAnimationEnded()
	{
		if (enable3DInterface())
		{
			PanWithMouse pan = gameObject.AddComponent<PanWithMouse>();
			pan.degrees = new Vector2(3f, 3f);
		}
	}

	private void AddUIButtonKeys()
	{
		// Builds keyboard navigation: other buttons come first, in child order and without
		// duplicates, then CloseButton, then CloseCross, so the close controls end up last.
		List<GameObject> buttonObjects = new List<GameObject>();

		foreach(var button in transform.GetComponentsInChildren<UIButton>())
		{
			if ((CloseCross == null) || (button.gameObject != CloseCross.gameObject))
			{
				if ((CloseButton == null) || (button.gameObject != CloseButton.gameObject))
				{
					if (!buttonObjects.Contains(button.gameObject))
					{
						buttonObjects.Add(button.gameObject);
					}
				}
			}
		}

		foreach(var button in transform.GetComponentsInChildren<UIImageButton>())
		{
			if ((CloseCross == null) || (button.gameObject != CloseCross.gameObject))
			{
				if ((CloseButton == null) || (button.gameObject != CloseButton.gameObject))
				{
					if (!buttonObjects.Contains(button.gameObject))
					{
						buttonObjects.Add(button.gameObject);
					}
				}
			}
		}
		
		if (CloseButton != null)
		{
			buttonObjects.Add(CloseButton.gameObject);
		}

		if (CloseCross != null)
		{
			buttonObjects.Add(CloseCross.gameObject);
		}

		GameObject prevButton = null;
		
		foreach(GameObject buttonObject in buttonObjects)
		{
			Debug.Log(buttonObject.name);
			// Each button's right and down point to the previous button, and the previous button's
			// left and up point back, but only where both directions of that pair are still unset.
			UIButtonKeys button = buttonObject.GetComponent<UIButtonKeys>() ?? buttonObject.AddComponent<UIButtonKeys>();
			if (prevButton != null)
			{
				var prevButtonKeys = prevButton.GetComponent<UIButtonKeys>();
				if (button.selectOnRight == null && button.selectOnDown == null)
				{
					button.selectOnRight = prevButtonKeys;
					button.selectOnDown = prevButtonKeys;
				}
				if (prevButtonKeys.selectOnLeft == null && prevButtonKeys.selectOnUp == null)
				{
					prevButtonKeys.selectOnLeft = buttonObject.GetComponent<UIButtonKeys>();
					prevButtonKeys.selectOnUp = buttonObject.GetComponent<UIButtonKeys>();
				}
			}
			prevButton = buttonObject;
		}
		
		foreach(var buttonObject in buttonObjects)
		{
			// The first button with an enabled collider starts selected; toggling its component
			// off and on makes Unity run its OnDisable and OnEnable again.
			if (buttonObject.collider.enabled)
			{
				Debug.Log("Activew: " + buttonObject.name);
				buttonObject.GetComponent<UIButtonKeys>().startsSelected = true;
				buttonObject.GetComponent<UIButtonKeys>().enabled = false;
				buttonObject.GetComponent<UIButtonKeys>().enabled = true;
				// The button takes over selection only if no active object is selected; otherwise
				// it just receives a hover highlight.
				if (!NGUITools.GetActive(UICamera.selectedObject))
				{
					UICamera.selectedObject = buttonObject;
				}
				else
				{
					UICamera.Notify(buttonObject, "OnHover", true);
				}

				break;

			}
		}
	}

	protected virtual void BeforeClose() {}

	public bool IsActive() { return (gameObject.activeSelf && popupShown); }
	
	public void SlowHide(bool close = false)
	{
		if (this == null)
		{
			Debug.LogWarning("Popup already terminated! Cannot slowHide");
			return;
		}
		
		CheckInvisiblePopups(mainPopupPanel.depth);	
			
		// Queued popups are started before this one hides.
		GuiBase.RunPopupQueue();//use the popup queue if some popups waited to be opened

		BeforeClose();
		// A popup that is shown or already hiding is animated out; one that was never shown is
		// deactivated at once.
		if (popupShown || popupInHidingProcess)
		{
			// Cleared immediately, so the popup no longer counts as visible while it fades.
			popupShown = false;
			popupInHidingProcess = true;

			DisableButtons();

			TweenAlpha.Begin(GetGameObject(), ShowHideTime, 0f).from = 1f;
			foreach (UIPanel uiPanel in panels)
			{
				TweenAlpha.Begin(uiPanel.gameObject, ShowHideTime, 0f);
			}

			// Slides up by ShowHidePositionClose, capped at screen height: from y 0 it ends at 100
			// unless the screen is shorter.
			TweenPosition position = TweenPosition.Begin(GetGameObject(), ShowHideTime, 
				new Vector3(transform.localPosition.x, 
				            Mathf.Min(transform.localPosition.y + ShowHidePositionClose, GuiBase.screenHeight), 
				            transform.localPosition.z));
			position.from = transform.localPosition;
			position.method = CloseMethod;
			StartCameraAnimation(new Vector3(GetLastDepth() * popupXOffset, 0, GetLastDepth() * PopupZOffset));
			EventDelegate.Set(position.onFinished, delegate ()
			{
				// UITweener.current is the tween whose finish fired, which is the one on this
				// popup's GameObject.
				NGUITools.SetActive(UITweener.current.gameObject, false);
				popupInHidingProcess = false;

				if (close)
				{
					if (onClose != null)
						onClose();
				
					if (!persistent)
						NGUITools.Destroy(UITweener.current.gameObject);
				}
				Unpause();
				ResetPopupPositions();
				
			}, true);
			SdUtils.PlaySound(closePopupSound);
		}
		else
		{
			// No tween here: the object is deactivated at once and, when closing, onClose runs and
			// the object is destroyed unless persistent.
			DisableGameObject();
			if (close)
			{
				if (onClose != null)
					onClose();

				if (!persistent)
					NGUITools.Destroy(GetGameObject());
			}
		}
	}
	
	public void Close()
	{
		SlowHide(true);
	}

	protected void DisableButtons()
	{
		if(disableCollider != null)
		{
			disableCollider.SetActive(true);
			// The size is divided by resizeKoef on every activation, so the blocker covers the
			// screen at the current scale.
			disableColliderWidget.width = (int) (GuiBase.screenWidth / GuiBase.resizeKoef);
			disableColliderWidget.height = (int) (GuiBase.screenHeight / GuiBase.resizeKoef);
		}
		else
		{
			Debug.LogWarning("disable collider not found!");
		}
	}
	
	protected void EnableButtons()
	{
		if(disableCollider != null)
		{
			disableCollider.SetActive(false);

		}
		else
		{
			Debug.LogWarning("disable collider not found!");
		}
	}

	private int GetLastDepth()
	{
		// Stacks on the last popup in list order that is shown and not hiding; when there is none,
		// or no popup is visible at all, the base depth 500 is returned.
		if (GetVisiblePopupCount() > 0)
		{
			IngamePopup lastPopup = popups[popups.Count - 1];
			
			foreach (IngamePopup popup in popups)
			{
				if (popup.popupShown && !popup.popupInHidingProcess)
				{
					lastPopup = popup;
				}
			}
			
			// Needed because lastPopup starts as the list's last entry, which may not qualify.
			if (!lastPopup.popupShown || lastPopup.popupInHidingProcess)
			{
				return PopupStartDepth;
			}
			else
			{
				return lastPopup.mainPopupPanel.depth;
			}
		}
		else
		{
			return PopupStartDepth;
		}
	}
	
	/**
	 * Closes last visible popup
	 */
	private static void CloseLast()
	{
		if (popups.Count > 0)
		{
			var popup = GetLastVisiblePopup();
			// GetLastVisiblePopup can return a hidden popup when none is visible, so popupShown is
			// checked again here.
			if ((popup != null) && popup.popupShown)
			{
				popup.OnEscape();
			}
		}
		else
		{
			UnityEngine.Debug.Log("No popups found!");
		}
	}
	
	private void OnEscape()
	{
		// The click handler of onEscButton's UIEventListener takes precedence, and that listener
		// must exist on the object; otherwise ESC closes only popups that have a close control or
		// an onClose callback.
		if (onEscButton != null)
		{
			UnityEngine.Debug.Log("Executing on ESC command for " + name + ": " + onEscButton.name);
			onEscButton.GetComponent<UIEventListener>().onClick(onEscButton);
		}
		else if (CloseCross != null || CloseButton != null || onClose != null)
		{
			Close();
		}
		else
		{
			UnityEngine.Debug.Log("Unable to close via-Esc");
		}
	}

	public static int GetVisiblePopupCount()
	{
		if (popups.Count == 0)
		{
			return 0;
		}
		else
		{
			int count = 0;
			foreach (var popup in popups)
			{
				// Popups in their hide tween already have popupShown false, so they are not
				// counted.
				if (popup.popupShown)
				{
					count++;
				}
			}
			return count;
		}
	}
	
	public static IngamePopup GetLastVisiblePopup()
	{
		// Searches from the newest; if no popup is shown it returns the last entry, which requires
		// a non-empty list.
		for (int i = popups.Count - 1; i >= 0; i--)
		{
			if (popups[i] != null && popups[i].popupShown)
			{
				return popups[i];
			}
		}
		return popups[popups.Count -1];
	}

	public static bool PopupsShown()
	{
		return (GetVisiblePopupCount() > 0);
	}
	
	private static void CheckInvisiblePopups(int thisDepth)
	{
	}
	
	private static void ResetPopupPositions()
	{
	}
}
