using System;
using UnityEngine;

/// <summary>
/// Small counter of a wealth kept by the server (lives, rubies) with the time till the next free
/// unit; when that time runs out it runs onTimerEnd (the life popup recounts what is missing).
/// </summary>
public class ResourcesListenerSmall : IResourcesListener
{
	public WealthType wealthType = WealthType.LIVES;
	public UILabel label;
	public UILabel timerLabel;

	internal Action onTimerEnd;
	private float timerEnd = -1f;

	private void OnEnable()
	{
		AddResourceListener();
		UpdateResources();
	}

	private void OnDisable()
	{
		RemoveResourceListener();
	}

	public override void AddResourceListener()
	{
		if (!GuiBase.ResourceListeners.Contains(this))
		{
			GuiBase.AddResourceListener(this);
		}
	}

	public override void RemoveResourceListener()
	{
		GuiBase.RemoveResourceListener(this);
	}

	public override void UpdateResources()
	{
		if (!Session.IntegrationServiceExists())
		{
			return;
		}
		label.text = Session.IntegrationService.Get(wealthType).ToString();
		float delay = Session.IntegrationService.GetNextWealthUpdateDelay(wealthType);
		timerEnd = delay > 0f ? Time.realtimeSinceStartup + delay : -1f;
		UpdateTimer();
	}

	private void Update()
	{
		if (timerEnd < 0f)
		{
			return;
		}
		UpdateTimer();
		if (Time.realtimeSinceStartup >= timerEnd)
		{
			timerEnd = -1f;
			if (onTimerEnd != null)
			{
				onTimerEnd();
			}
			UpdateResources();
		}
	}

	private void UpdateTimer()
	{
		if (timerEnd < 0f)
		{
			timerLabel.text = string.Empty;
			return;
		}
		TimeSpan left = TimeSpan.FromSeconds(Mathf.Max(0f, timerEnd - Time.realtimeSinceStartup));
		timerLabel.text = string.Format("{0}:{1:00}", (int)left.TotalMinutes, left.Seconds);
	}

	public override void AnimateListener()
	{
		TweenScale tween = TweenScale.Begin(gameObject, 0.3f, Vector3.one);
		tween.from = new Vector3(1.2f, 1.2f, 1f);
	}

	public override GameObject GetGameObject()
	{
		return gameObject;
	}
}
