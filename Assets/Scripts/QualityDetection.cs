/*
 * Chooses, applies and auto-tunes the graphics quality level at runtime. AutoChooseQualityLevel
 * loads the saved level from PlayerPrefs or falls back to DetectQuality. SetQuality hands the
 * clamped level to Unity and calls UpdateQualitySettings, which switches scene lights and ambient
 * colour and asks every quality-aware component in the scene to re-check itself. ManualStart must
 * run before ManualUpdate does any measuring. ManualUpdate handles PageUp/PageDown and counts
 * frames over 5 s and 30 s windows, lowering or raising the level by one step. Static light and
 * ambient state carries across calls until OnChangeScene clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class QualityDetection
{
public const int QualityCount = 7;

public static readonly Quality MinQualityLevel = (Quality)0;
/// <summary>
/// Every setter and getter clamps levels into the range from MinQualityLevel to MaxQualityLevel.
/// </summary>
public static readonly Quality MaxQualityLevel = GlobalSetup.ProjectConfig.MaxQuality;
/// <summary>
/// Set by UpdateQualitySettings: 3 at Potato, 2 at Low, 1 at any other level.
/// </summary>
public static int DelayScale = 1;
/// <summary>
/// Length in seconds of the low-fps window; IncreaseInterval is the length of the high-fps window.
/// </summary>
public const int DecreaseInterval = 5;
public const int IncreaseInterval = 30;
/// <summary>
/// Gates both automatic decreases and automatic increases; PageUp/PageDown work regardless.
/// </summary>
public static bool AllowAutotuning = true;

#region old
    private static HashSet<Light> DisabledLights = new HashSet<Light>();
    /// <summary>
    /// Null means no level has been applied since the last scene change, so the next apply at Low
    /// or below turns lights off.
    /// </summary>
    private static Quality? PrevQuality = null;
    /// <summary>
    /// Sum of the disabled directional lights' colours, each scaled by its intensity clamped to
    /// 0..1, added to ambient to make up for them.
    /// </summary>
    private static Color addLightning = new Color();
    private static Color originalAmbientLightning = new Color();
    private static float lastDecreaseTime = 0;
    private static float lastIncreaseTime = 0;
    /// <summary>
    /// Caps automatic increases at two per ManualStart.
    /// </summary>
    private static int increaseCount = 0;

/// <summary>
/// Counts automatic increases into each level; ClearQualityTimers empties it.
/// </summary>
private static Dictionary<Quality, int> Migrations = new Dictionary<Quality, int>();
#endregion

    private static RealTimer timerLow;
    private static RealTimer timerHigh;
    private static int lastLowFrameNumber = 0;
    private static int lastHighFrameNumber = 0;
    private static float fpsLow;
    private static float fpsHigh;
    private static float lastLowTime = 0;
    /// <summary>
    /// Number of consecutive long frames whose gap has been shifted out of the low-fps window.
    /// </summary>
    private static int skipCount = 0;

/// <summary>
/// Null entries are pruned before each apply.
/// </summary>
public static List<QualityFilterLossless> QualityFilterLosslessList = new List<QualityFilterLossless>();


    static QualityDetection()
    {
        UITweener.QualityIsAtmost = IsAtmost;
    }

    public static bool Use2DMonsters { get { return IsAtmost(Quality.Regular); } }

    public static bool IsAtmost(Quality q)
    {
        return GetLevel() <= (int)q;
    }

    public static bool IsAtleast(Quality q)
    {
        return GetLevel() >= (int)q;
    }

    public static int GetMaxFPS()
    {
        if (Session.GameType == GameType.Dev) return 1000;
        return 35;
    }

    private static int HighFpsLimit()
    {
        return 33;
    }

    private static int LowFpsLimit()
    {
        // The low-fps threshold is 15 with autotune on and 10 with it off.
        return IsAutotuneQuality() ? 15 : 10;
    }

    public static void AutoChooseQualityLevel()
    {
        Application.targetFrameRate = GetMaxFPS();
        // -1 means no saved choice, so the detected level is applied with overrideQuality false
        // and is not persisted.
        int selectedQualityLevel = PlayerPrefs.GetInt("SelectedQualityLevel", -1);
        if (selectedQualityLevel == -1)
        {
            ClearQualityTimers();
            selectedQualityLevel = (int)DetectQuality();
        }
        SetQuality(selectedQualityLevel, overrideQuality: false);
    }

    public static int LoadQualityLevel()
    {
		// DetectQuality is evaluated even when a saved value exists, since it is the default
		// argument.
		return Mathf.Clamp(PlayerPrefs.GetInt("SelectedQualityLevel", (int)DetectQuality()), (int)MinQualityLevel, (int)MaxQualityLevel);
    }

    public static bool IsAutotuneQuality()
    {
        // Defaults to 1, so autotune is on until explicitly disabled.
        return PlayerPrefs.GetInt("AutotuneQuality", 1) != 0;
    }

    public static void SetAutotuneQuality(bool autodetectQuality)
    {
        PlayerPrefs.SetInt("AutotuneQuality", autodetectQuality ? 1 : 0);
        PlayerPrefs.Save();
    }
    public  static void SetQuality (int selectedQualityLevel, bool applyExpensiveChanges = false, bool overrideQuality = true)
    {
        // Unity receives the clamped level, while UpdateQualitySettings and PlayerPrefs receive
        // the value as passed.
        QualitySettings.SetQualityLevel(Mathf.Clamp(selectedQualityLevel, (int)MinQualityLevel, (int)MaxQualityLevel), applyExpensiveChanges);
        UpdateQualitySettings(selectedQualityLevel);

        if (overrideQuality)
        {
            StatisticCollector.GenericEvent("Quality " + (Quality)selectedQualityLevel, true);
            PlayerPrefs.SetInt("SelectedQualityLevel", selectedQualityLevel);
            PlayerPrefs.Save();
        }
    }

    private static void UpdateQualitySettings (int selectedQualityLevel)
    {
        switch ((Quality)selectedQualityLevel)
        {
            case Quality.Potato: DelayScale = 3; break;
            case Quality.Low: DelayScale = 2; break;
            default: DelayScale = 1; break;
        }

        // Entering Low or below from a higher level, or from no previous level: disable lights and
        // brighten ambient instead.
        if (selectedQualityLevel <= (int)Quality.Low && (PrevQuality == null || (int)PrevQuality > (int)Quality.Low))
        {
            UnityEngine.Object[] allLights = UnityEngine.Object.FindObjectsOfType(typeof(Light));
            foreach (Light l in allLights)
            {
                // Only active, enabled lights are recorded, so restoring never turns on a light
                // that was already off.
                if (l.gameObject.activeSelf && l.enabled)
                {
                    l.gameObject.SetActive(false);
                    DisabledLights.Add(l);
                    if (l.type == LightType.Directional)
                        addLightning += l.color * Mathf.Clamp01(l.intensity);
                }
            }
            // The ambient colour is saved before the addition, so leaving Low restores it exactly.
            originalAmbientLightning = RenderSettings.ambientLight;
            RenderSettings.ambientLight += addLightning;
        }
        else if (selectedQualityLevel > (int)Quality.Low && PrevQuality != null && (int)PrevQuality <= (int)Quality.Low)
        {
            // Destroyed lights compare equal to null in Unity and are skipped.
            foreach (Light l in DisabledLights)
                if(l!=null)
                    l.gameObject.SetActive(true);
            RenderSettings.ambientLight = originalAmbientLightning;
            addLightning = Color.black;
            DisabledLights.Clear();
        }
        // Recorded after the transitions so the next call can detect crossing the Low boundary.
        PrevQuality = (Quality)selectedQualityLevel;
        if (The.ui!=null)
        {
            The.ui.UpdateQualitySettings();
        }

        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(QualityFilter));
        foreach (QualityFilter f in objs)
        {
            f.CheckFilter();
        }

        QualityFilterLosslessList.RemoveAll(x=> x == null);
        // A copy is iterated so that CheckFilter calls which change the list do not break the
        // enumeration.
        foreach (QualityFilterLossless f in new List<QualityFilterLossless>(QualityFilterLosslessList))
        {
            f.CheckFilter();
        }

        objs = UnityEngine.Object.FindObjectsOfType(typeof(QualityGroup));
        foreach (QualityGroup f in objs)
        {
            f.CheckFilter();
        }
        objs = UnityEngine.Object.FindObjectsOfType(typeof(QualityGroup2));
        foreach (QualityGroup2 f in objs)
        {
            f.CheckFilter();
        }
        objs = UnityEngine.Object.FindObjectsOfType(typeof(InversedQualityGroup));
        foreach (InversedQualityGroup f in objs)
        {
            f.CheckFilter();
        }

        objs = UnityEngine.Object.FindObjectsOfType(typeof(LivingCreature));
        foreach (LivingCreature f in objs)
        {
            f.FixRenreders();
        }

        objs = UnityEngine.Object.FindObjectsOfType(typeof(Baker));
        foreach (Baker f in objs)
        {
            f.ManualStart();
        }
    }

    public static Quality DetectQuality()
    {
// Returns 4 clamped into the allowed range; for example, with MaxQuality at 3 the result is 3.
return (Quality)Mathf.Clamp(4, (int)MinQualityLevel, (int)MaxQualityLevel);
    }

    public static float GetEstimation()
    {
		return SystemInfo.graphicsPixelFillrate;
    }

    private static void ClearQualityTimers()
    {
        lastDecreaseTime = Time.realtimeSinceStartup;
        lastIncreaseTime = Time.realtimeSinceStartup;
        Migrations.Clear();
    }

    /// <summary>
    /// Restarts both fps windows and the increase cap.
    /// </summary>
    public static void ManualStart()
    {
        increaseCount = 0;
        ResetLowTimer();
        ResetHighTimer();
        switch(Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
                // For example, a fog start of 0.2 becomes 1 - 0.2 - 0.15 = 0.65, and a fog end of
                // 0.3 becomes 0.35.
                RenderSettings.fogStartDistance = 1 - RenderSettings.fogStartDistance - 0.15f;
                RenderSettings.fogEndDistance = 1 - RenderSettings.fogEndDistance - 0.35f;
                break;
        }
    }

    private static void ResetLowTimer()
    {
        lastLowFrameNumber = Time.frameCount;
        timerLow = new RealTimer((float)DecreaseInterval);
        lastLowTime = Time.realtimeSinceStartup;
    }

    private static void ResetHighTimer()
    {
        lastHighFrameNumber = Time.frameCount;
        timerHigh = new RealTimer((float)IncreaseInterval);
    }



    public static void ManualUpdate()
    {
        int curQuality = GetLevel();
        if (curQuality >= (int)MinQualityLevel + 1 && Utils.GetKeyDown(KeyCode.PageDown, true, false, false))
        {
            SetQuality(curQuality - 1);
        }
        if (curQuality < (int)MaxQualityLevel && Utils.GetKeyDown(KeyCode.PageUp, true, false, false))
        {
            SetQuality(curQuality + 1);
        }

        // Nothing is measured until ManualStart has created the timers.
        if (timerLow == null) return;
        float curTime = Time.realtimeSinceStartup;
        float deltaTime = curTime - lastLowTime;
        // A frame gap over 0.25 s is passed to timerLow.Shift, for up to 10 consecutive frames;
        // the next long gap is not shifted and resets the count.
        if(deltaTime > 0.25f && skipCount < 10)
        {
            timerLow.Shift(deltaTime);
            skipCount++;
        }
        else skipCount = 0;
        lastLowTime = curTime;
        if (timerLow.IsEnded())
        {
            int diff = Time.frameCount - lastLowFrameNumber;
            // Frames divided by window length; for example, 60 frames over 5 s gives 12 fps, which
            // is below 15 with autotune on, so quality drops one step.
            fpsLow = diff / timerLow.duration;
            ResetLowTimer();
            // Decreases need only AllowAutotuning, not IsAutotuneQuality.
            if (fpsLow < LowFpsLimit() && AllowAutotuning)
            {
                if (curQuality >= (int)MinQualityLevel + 1)
                {
                    lastDecreaseTime = Time.realtimeSinceStartup;
                    curQuality -= 1;
                    SetQuality(curQuality);
                    string logMessage = "Setting quality level to " + (Quality)curQuality + " because of low fps " + fpsLow +
                    " (Time: " + lastDecreaseTime + "/" + lastIncreaseTime + ")";

                    // After a drop, vSync is forced to at least 1; at the minimum level it is
                    // switched off instead.
                    QualitySettings.vSyncCount = Mathf.Max(QualitySettings.vSyncCount, 1);
                    Debug.Log(logMessage);
                }
                else
                {
                    QualitySettings.vSyncCount = 0;
                }
            }
        }

        if (timerHigh.IsEnded() && AllowAutotuning)
        {
            int diff = Time.frameCount - lastHighFrameNumber;
            // For example, 1050 frames over 30 s gives 35 fps, which is above 33, so quality rises
            // one step if the other conditions hold.
            fpsHigh = diff / timerHigh.duration;
            ResetHighTimer();
            // Increases also need autotune enabled, a level below the maximum, and fewer than two
            // earlier increases since ManualStart.
            if (IsAutotuneQuality() && fpsHigh > HighFpsLimit() && curQuality < (int)MaxQualityLevel && increaseCount < 2)
            {
                int prevQuality = curQuality;
                curQuality += 1;
                increaseCount++;
                lastIncreaseTime = Time.realtimeSinceStartup;
                IncreaseMigration((Quality)curQuality);
                SetQuality(curQuality);

                string logMessage = "Setting quality level " + (Quality)prevQuality + " -> " + (Quality)curQuality + " because of high fps " + fpsHigh;

                QualitySettings.vSyncCount = Mathf.Max(QualitySettings.vSyncCount, 1);
                Debug.Log(logMessage);
            }
        }
    }

    private static void IncreaseMigration(Quality qualityLevel)
    {
        if (!Migrations.ContainsKey(qualityLevel))
        {
            Migrations.Add(qualityLevel, 0);
        }
        Migrations[qualityLevel]++;
    }

    public static List<Quality> GetAllowedQualityLevels()
    {
        List<Quality> result = new List<Quality>();
        // Inclusive on both ends, so the list holds every level from minimum to maximum.
        for (Quality qualityLevel = MinQualityLevel; qualityLevel <= MaxQualityLevel; qualityLevel++)
        {
            result.Add(qualityLevel);
        }

        return result;
    }

    public static Quality GetQualityLevel()
    {
        return (Quality)GetLevel();
    }

    public static int GetLevel()
    {
        // Unity indices above MaxQualityLevel read as MaxQualityLevel.
        return Mathf.Clamp(QualitySettings.GetQualityLevel(), (int)MinQualityLevel, (int)MaxQualityLevel);
    }

    public static void OnChangeScene()
    {
        // Forgets the old scene's lights; ambient is not restored here, and the null PrevQuality
        // makes the next low apply disable the new scene's lights.
        DisabledLights.Clear();
        addLightning = Color.black;
        PrevQuality = null;
    }

    public static string Localize(Quality quality)
    {
        // The localization key is the enum name plus "Mobile", for example "LowMobile".
        return Localization.Get(quality.ToString() + "Mobile");
    }
}
