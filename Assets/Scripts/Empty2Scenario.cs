/*
 * Shows the frame rate from an FPS component and an Exit button. Frame pacing limits are lifted so
 * the rate is uncapped.
 */
using UnityEngine;

public class Empty2Scenario : MonoBehaviour
{
    public GUISkin DefaultSkin;

    private void OnGUI()
    {
        GUI.skin = DefaultSkin;

        GuiBase.SetGuiMatrix();
        GUILayout.BeginVertical();
        GUILayout.Label("FPS: " + fps.stringFPS);
        if (GUILayout.Button("Exit"))
        {
            Application.Quit();
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Runs before OnGUI, so fps is set before it is read. vSync off and a target of 1000 keep the
    /// rate from being capped.
    /// </summary>
    void Awake()
    {
        fps = GetComponent<FPS>();
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 1000;
    }

    private FPS fps;
}
