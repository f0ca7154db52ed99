/*
 * Drives the first loading scene: it shows a loading state, plays the scene's intro comic if it
 * has one, and then loads the main menu with a progress bar. Start collects the scenes to wait
 * for, which are the BuildSetup.InstantScenes keys plus MainMenu and Loading. LoadMainMenu waits
 * for them before loading MainMenu asynchronously. The comix field stays set only while a comic is
 * running, and StartLoading ends that comic if it is still set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoaderUI : LoadingCommon {
    public ProjectConfig ProjectConfig;
    public GameObject SkipButton;
    public GameObject SkipStepButton;
    private Comix comix;
    private List<string> startScenes = new List<string>();

    private void Awake()
    {
        // Called from Awake, before Start looks for the comic, so it only sets the buttons and the
        // loading view.
        this.StartLoading();
    }

    private void Start()
    {
        GlobalSetup.SetProjectConfig(this.ProjectConfig);
        foreach (KeyValuePair<string, string> pair in BuildSetup.InstantScenes)
        {
            this.startScenes.Add(pair.Key);
        }
        this.startScenes.Add("MainMenu");
        this.startScenes.Add("Loading");
        base.LoadingCommonManualStart();
        StatisticCollector.GameStart();
        UIUtils.InitSounds();
        // The intro comic, when the scene has one, plays first; the main menu loads after it.
        this.comix = FindObjectOfType(typeof(Comix)) as Comix;
        if (this.comix != null)
        {
            StartCoroutine(this.ShowSkipButtonCoroutine());
            // The field is cleared before LoadMainMenu runs StartLoading, so Finish is not called
            // again on a comic that has just ended.
            this.comix.StartComix(() => { this.comix = null; StartCoroutine(this.LoadMainMenu()); });
        }
        else if ((Application.loadedLevelName == "Loader") || (Application.loadedLevelName == "LoaderNoComix"))
        {
            NGUITools.SetActive(base.Loading.gameObject, true);
            StartCoroutine(this.LoadMainMenu());
        }
        this.SyncFullScreen();
    }

    private IEnumerator ShowSkipButtonCoroutine()
    {
        NGUITools.SetActive(this.SkipButton.gameObject, true);
        yield break;
    }

    private IEnumerator LoadMainMenu()
    {
        this.StartLoading();
        yield return StartCoroutine(this.WaitForLevel(this.startScenes));
        while (!Application.CanStreamedLevelBeLoaded("MainMenu"))
        {
            // If MainMenu cannot be streamed yet, the coroutine ends here without loading
            // anything.
            yield break;
        }
        StatisticCollector.MainMenuLoading();
        yield return StartCoroutine(this.LoadSceneWithProgress("MainMenu"));
    }

    private void StartLoading()
    {
        NGUITools.SetActive(this.SkipStepButton.gameObject, false);
        NGUITools.SetActive(this.SkipButton.gameObject, false);
        NGUITools.SetActive(base.Loading.gameObject, true);
        if (this.comix != null)
        {
            this.comix.Finish();
        }
    }

    private IEnumerator LoadSceneWithProgress(string scene)
    {
        NGUITools.SetActive(this.DownloadingLabel, false);
        NGUITools.SetActive(this.LoadingLabel, true);
        AsyncOperation loading = Application.LoadLevelAsync(scene);
        while ((loading != null) && !loading.isDone)
        {
            // The bar mirrors AsyncOperation.progress each frame until the load is done.
            this.Progress.value = loading.progress;
            yield return null;
        }
    }

    private IEnumerator WaitForLevel(List<string> levels)
    {
        NGUITools.SetActive(this.DownloadingLabel, true);
        NGUITools.SetActive(this.LoadingLabel, false);
        while (true)
        {
            bool allOk;
            long totalSize;
            long downloadedBytes = GetDownloadProgress(levels, out allOk, out totalSize);
            this.SetDownloadProgress(downloadedBytes, totalSize);
            if (allOk)
            {
                break;
            }
            yield return null;
        }
    }

    private static long GetDownloadProgress(List<string> levels, out bool allOk, out long totalSize)
    {
        // Always reports all levels ready, with 1 of 0 bytes, so WaitForLevel leaves on its first
        // pass.
        allOk = true;
        totalSize = 0L;
        return 1L;
    }

    private void OnGUI()
    {
        GuiBase.SetGuiMatrix();
        if (Application.loadedLevelName == "Loader")
        {
            Session.PrintErrors();
        }
    }
}
