/*
 * Benchmarks the game by running timed scenes and turning each scene's average frame rate into a
 * named Mark. Becnhmark runs the synthetic camera views first and then an all-AI skirmish. Only
 * the skirmish marks carry weight in the overall score. LagDetector runs alongside and records
 * every frame gap longer than 1/30 s into Lags. Check fills marks, and IntitiqlQuality is captured
 * at the start. EncodeRequestWWWPost and GetMark read these at the end, send them to
 * GlobalSetup.BenchmartPath and show the server's reply in a dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

internal class BenchmarkScenario : NativeScenario
{
    /// <summary>
    /// Clips used by the audio tests, one per import setting named in AudioTest.
    /// </summary>
    public AudioClip shot1;
    public AudioClip shot2;
    public AudioClip shot3;
    public AudioClip shot4;
    public AudioClip shot5;
    /// <summary>
    /// Sources the audio tests play through; PlaySoundAll picks the one at index number.
    /// </summary>
    private readonly List<AudioSource> audios = new List<AudioSource>();
    private int number = 0;

    public Node EmptyPlace;
    public Node Fog;
    public Node Middle;
    public Node HumanSpawn;
    public Node ComputerSpawn;

    /// <summary>
    /// Real-time frame gaps above 1/30 s, in seconds, appended by LagDetector for the whole run.
    /// </summary>
    private readonly List<float> Lags = new List<float>();
    /// <summary>
    /// One entry per finished Check or CheckTime, in the order they ran; the report and the overall
    /// mark both follow this order.
    /// </summary>
    private readonly List<Mark> marks = new List<Mark>();

    public override InitialProgress HumanPlayer
    {
        get { return DevSetup.HumanRace; }
    }

    public override InitialProgress ComputerPlayer
    {
        get { return DevSetup.NatureRace; }
    }

    /// <summary>
    /// Quality level at benchmark start; SendResults reports "start-&gt;end" if the level differs
    /// by then.
    /// </summary>
    private Quality IntitiqlQuality;

    protected override void StartScenario()
    {
        StartCoroutine(Becnhmark());
        StartCoroutine(LagDetector());
    }

    /// <summary>
    /// Runs until the object stops. Real time is used so time scale changes do not hide stalls,
    /// e.g. a 0.05 s gap exceeds 0.0333 s and is kept.
    /// </summary>
    private IEnumerator LagDetector()
    {
        var lastFrame = Time.realtimeSinceStartup;
        while (true)
        {
            yield return null;
            var current = Time.realtimeSinceStartup;
            var delta = current - lastFrame;
            if (delta > 1/30f)
            {
                Lags.Add(delta);
            }
            lastFrame = current;
        }
    }

    /// <summary>
    /// vSync is turned off so the measured frame rate is not capped by the display refresh. Results
    /// are sent only after both test groups finish. The time scale is then set to 0.01 while the
    /// result request and dialog proceed.
    /// </summary>
    private IEnumerator Becnhmark()
    {
        IntitiqlQuality = QualityDetection.GetQualityLevel();
        QualitySettings.vSyncCount = 0;
        Debug.Log("Quality " + QualityDetection.GetQualityLevel());
        yield return StartCoroutine(SinteticTests());
        yield return StartCoroutine(Skirmish());
        SendResults(true);
        SdUtils.SetTimeScale(0.01f);
    }

    /// <summary>
    /// Both sides get everything unlocked and a computer AI at tier 4.5. The human side is also
    /// switched to computer control, so no input is needed. The camera is locked on Middle with fog
    /// disabled. Marks are recorded for 30 s of free play, then 20 s each with all units up to tier
    /// 2 and up to tier 4.
    /// </summary>
    private IEnumerator Skirmish()
    {
        The.Players.Human.UnlockAll();
        The.Players.Computer.UnlockAll();

        The.Players.Human.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Human.Race]);
        The.Players.Computer.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Computer.Race]);

        LookAt(Middle);
        The.Players.Local.Vision.DisableFog();
        The.gameLogic.AddComputerAI(The.Players.Human, new SkirmishConfig { InitialTier = 4.5f });
        The.gameLogic.AddComputerAI(The.Players.Computer, new SkirmishConfig { InitialTier = 4.5f });
        The.Players.Human.Control = PlayerControl.Computer;

        StartCoroutine(RespawnHero(The.Players.Human, 0, 1f, false));
        StartCoroutine(RespawnHero(The.Players.Computer, 0, 1f, false));
        // AddMoney is started first, then SetMoney gives both sides 5000 wood and 5000 crystals.
        StartCoroutine(AddMoney());
        SetMoney(5000, 5000);

        yield return StartCoroutine(Check("skirmish1", null, 30));
        RunAllUnits(2);
        yield return StartCoroutine(Check("units1", null, 20));

        RunAllUnits(4);
        yield return StartCoroutine(Check("units2", null, 20));
    }

    /// <summary>
    /// Measures cost layers by switching subsystems off and on. Active cameras get a culling mask
    /// of 0 and enabled animators are disabled for "cpu". AI, units, buildings and game logic are
    /// then disabled for "nothing". Camera masks and animators are restored for "graph+ui", and UI
    /// is hidden for "graph-ui". Every mark here has scale 0, so none affects the overall mark.
    /// </summary>
    private IEnumerator SiteticTest2()
    {
        // Original culling masks are kept per camera so they can be put back after the "nothing"
        // check.
        var cameras = new Dictionary<Camera, int>();
        foreach (var c in FindObjectsOfType(typeof (Camera)))
        {
            if (((Camera) c).gameObject.activeSelf)
            {
                cameras.Add((Camera) c, ((Camera) c).cullingMask);
                ((Camera) c).cullingMask = 0;
            }
        }

        var animators = new HashSet<Animator>();
        foreach (var c in FindObjectsOfType(typeof (Animator)))
        {
            if (((Animator) c).enabled)
            {
                ((Animator) c).enabled = false;
                animators.Add((Animator) c);
            }
        }

        RunAllUnits(3);
        yield return StartCoroutine(Check("cpu", null, 5, 0));

        The.gameLogic.DisallowSpawn(Player.Human);
        The.gameLogic.DisallowSpawn(Player.Computer);

        // The sets returned by HideComponent are discarded, so these components stay disabled
        // after this method.
        HideComponent<AbstractAI>();
        HideComponent<SkirmishAI>();
        HideComponent<Monster>();
        HideComponent<GraphTraveler>();
        HideComponent<Attackable>();
        HideComponent<Spell>();
        HideComponent<HealthBar>();
        HideComponent<Building>();
        The.gameLogic.enabled = false;

        yield return StartCoroutine(Check("nothing", null, 5, 0));

        foreach (var c in cameras)
        {
            c.Key.cullingMask = c.Value;
        }

        ShowComponents(animators);
        yield return StartCoroutine(Check("graph+ui", null, 5, 0));


        HideComponent<UIPanel>();
        HideComponent<SmallBuildPanel>();
        HideComponent<AbilityButtonXml>();
        The.ui.enabled = false;
        yield return StartCoroutine(Check("graph-ui", null, 5, 0));

        The.ui.enabled = true;
        The.gameLogic.enabled = true;
        The.gameLogic.RemoveSkimishAI(The.Players.Human);
        The.gameLogic.RemoveSkimishAI(The.Players.Computer);

        RemoveMobs();
    }

    /// <summary>
    /// Resources are zeroed and all mobs removed first, so the check measures only the spawned
    /// roster. The roster holds one spawn per kind TiersSetup returns for each race up to maxTier.
    /// </summary>
    private void RunAllUnits(int maxTier)
    {
        SetMoney(0, 0);
        RemoveMobs();

        foreach (var k in TiersSetup.GetMonsters(The.Players.Human.Race, maxTier))
        {
            Spawn(k, Player.Human, null, false, null, false);
        }

        foreach (var k in TiersSetup.GetMonsters(The.Players.Computer.Race, maxTier))
        {
            Spawn(k, Player.Computer, null, false, null, false);
        }
    }

    private void SetMoney(int wood, int crystals)
    {
        The.Players.Human.Resources = new ProtectedResources(wood, crystals);
        The.Players.Computer.Resources = new ProtectedResources(wood, crystals);
    }

    /// <summary>
    /// Despite its name, this adds 10000 HP to each player's Main attackable every 5 s, for as long
    /// as the scenario object runs.
    /// </summary>
    private IEnumerator AddMoney()
    {
        while (true)
        {
            The.Players.Human.Main.attackable.AddHP(10000);
            The.Players.Computer.Main.attackable.AddHP(10000);

            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Each clip is tested twice: once through PlaySoundAll and once through PlaySound. ResetPlay
    /// stops all sources between the first set of checks.
    /// </summary>
    private IEnumerator AudioTest()
    {
        yield return new WaitForSeconds(1);
        ResetPlay();

        yield return StartCoroutine(Check("native_memory", () => PlaySoundAll(shot1)));
        ResetPlay();
        yield return StartCoroutine(Check("native_stream", () => PlaySoundAll(shot2)));
        ResetPlay();
        yield return StartCoroutine(Check("compressed_decompress_on_load", () => PlaySoundAll(shot3)));
        ResetPlay();
        yield return StartCoroutine(Check("compressed_memoty_", () => PlaySoundAll(shot4)));
        ResetPlay();
        yield return StartCoroutine(Check("compressed_stream", () => PlaySoundAll(shot5)));

        yield return new WaitForSeconds(1);

        yield return StartCoroutine(Check("native_memory", () => PlaySound(shot1)));
        yield return StartCoroutine(Check("native_stream", () => PlaySound(shot2)));
        yield return StartCoroutine(Check("compressed_decompress_on_load", () => PlaySound(shot3)));
        yield return StartCoroutine(Check("compressed_memoty_", () => PlaySound(shot4)));
        yield return StartCoroutine(Check("compressed_stream", () => PlaySound(shot5)));
    }

    private void CpuTest()
    {
        for (int i = 0; i < 1; i++)
        {
            The.AllGraph.BuildGraph();
        }
    }

    private void InstatiateTest()
    {
        var mob = Spawn(MonsterKind.Hammer, Player.Human, null, true, null, false);
        mob.Destroy();
    }

    /// <summary>
    /// Restarts audios[0] ten times per call with a pitch drawn from 0.5 to 1.5, so only the last
    /// clip and pitch set in the loop keep sounding.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        const float range = 0.5f;

        for (int i = 0; i < 10; i++)
        {
            var audio = audios[0];
            audio.pitch = 1 + UnityEngine.Random.Range(-range, range);
            audio.clip = clip;
            audio.Play();
        }
    }

    /// <summary>
    /// Plays on audios[number] only if that index exists, then sets number back to 0.
    /// </summary>
    private void PlaySoundAll(AudioClip clip)
    {
        const float range = 0.5f;

        if (number < audios.Count)
        {
            var audio = audios[number];
            audio.pitch = 1 + UnityEngine.Random.Range(-range, range);
            audio.clip = clip;
            audio.Play();
            number = 0;
        }
    }

    private void ResetPlay()
    {
        number = 0;
        foreach (var audioSource in audios)
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// The camera is unlocked only if it was locked, then it follows the node and is locked again,
    /// so it stays on the target.
    /// </summary>
    private void LookAt(Node node)
    {
        bool locked = The.ui.IsCameraLocked;
        if (locked)
        {
            The.ui.UnlockCamera();
        }
        The.ui.CameraFollow(node.transform, 100, 2f);
        The.ui.LockCamera();
    }

    private void LookAt(Monster m)
    {
        The.ui.UnlockCamera();
        The.ui.CameraFollow(m.transform, 100, 2f);
        The.ui.LockCamera();
    }

    /// <summary>
    /// Null checks let components destroyed since they were hidden be skipped; Unity's overloaded
    /// null comparison catches destroyed objects.
    /// </summary>
    private static void ShowComponents<T>(HashSet<T> ais) where T : Behaviour
    {
        foreach (var ai in ais)
        {
            if (ai != null)
            {
                ai.enabled = true;
            }
        }
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects. Only components that were enabled are
    /// disabled, collected and have their coroutines stopped, so a caller restoring the set does
    /// not enable ones that were already off.
    /// </summary>
    private static HashSet<T> HideComponent<T>() where T : MonoBehaviour
    {
        var list = new HashSet<T>();
        foreach (var t in FindObjectsOfType(typeof(T)))
        {
            var skirmishAI = (T) t;
            if (skirmishAI.enabled)
            {
                skirmishAI.enabled = false;
                list.Add(skirmishAI);
                skirmishAI.StopAllCoroutines();
            }
        }
        return list;
    }

    /// <summary>
    /// Every 0.1 s, replaces the "unitCount" message with total monsters over distinct kinds, e.g.
    /// 12 monsters of 3 kinds shows "12/3".
    /// </summary>
    private IEnumerator DrawUnitCount()
    {
        while (true)
        {
            var monsters = new HashSet<MonsterKind>();
            var totalUnits = 0;
            foreach (Monster m in FindObjectsOfType(typeof(Monster)))
            {
                totalUnits += 1;
                monsters.Add(m.MonsterKind);
            }
            The.ui.messages.Add(string.Concat(totalUnits, "/", monsters.Count), MessageKind.SubCentred, "unitCount");
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Each view waits before measuring so the camera has been sent to its target first. Both
    /// checks use scale 0, so they appear in the report but not in the overall mark.
    /// </summary>
    private IEnumerator SinteticTests()
    {
        LookAt(Fog);
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(Check("fillrate", null, 5, 0));

        LookAt(EmptyPlace);
        yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine(Check("nothing", null, 5, 0));
    }

    /// <summary>
    /// One measured result. scale is its weight in GetMark, and 0 excludes it from the score.
    /// </summary>
    private class Mark
    {
        internal string name;
        internal float fps;
        public float scale;

        /// <summary>
        /// Precision shrinks as values grow: 57.3 gives "57", 2.345 gives "2.3", 0.456 gives
        /// "0.46".
        /// </summary>
        public string fpsString
        {
            get
            {
                if (fps >= 10)
                {
                    return fps.ToString("F0");
                }
                if (fps >= 1)
                {
                    return fps.ToString("F1");
                }
                return fps.ToString("F2");
            }
        }

        public float GetTestMark()
        {
            return fps;
        }
    }

    /// <summary>
    /// The unit list is copied first because killing units can change the collection being
    /// iterated.
    /// </summary>
    private static void RemoveMobs()
    {
        foreach (var attackable in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (attackable.monster != null)
            {
                attackable.monster.Die(0, true);
            }
        }
    }

    delegate void Callback();

    /// <summary>
    /// The do-while always runs at least one frame. The callback runs before each yield. The loop
    /// ends on game time but fps uses real time. For example, 600 frames over 20 real seconds gives
    /// 30. markScale is stored as the mark's weight.
    /// </summary>
    private IEnumerator Check(string name, Callback callback = null, float duration = 3, float markScale = 1)
    {
        var startTime = Time.time;
        var realStartTime = Time.realtimeSinceStartup;
        var frames = 0;
        do
        {
            if (callback != null)
            {
                callback();
            }
            yield return null;
            frames++;
        } while (Time.time - startTime < duration);

        var deltaTime = Time.realtimeSinceStartup - realStartTime;
        var fps = frames / deltaTime;
        Mark mark = new Mark { name = name, fps = fps, scale = markScale };
        marks.Add(mark);
        Debug.Log(name + ": " + mark.fpsString);
    }

    /// <summary>
    /// Runs the callback count times within one frame and stores the elapsed real seconds, not a
    /// rate, in the mark's fps field.
    /// </summary>
    private void CheckTime(string name, Callback callback, int count = 100, float markScale = 1)
    {
        var realStartTime = Time.realtimeSinceStartup;
        var frames = 0;
        for (int i = 0; i < count; i++)
        {
            callback();
            frames++;
        }

        var deltaTime = Time.realtimeSinceStartup - realStartTime;
        var fps = deltaTime;
        Mark mark = new Mark { name = name, fps = fps, scale = markScale };
        marks.Add(mark);
        Debug.Log(name + ": " + mark.fpsString);
    }

    /// <summary>
    /// The description combines the quality, a slash-joined hardware summary whose first field is
    /// the quality estimate with no decimals, the resolution, system and graphics memory in MB, the
    /// OS, the device name and the game version.
    /// </summary>
    private void SendResults(bool showDialog)
    {

        var platform = Application.platform.ToString();
        var res = string.Format("{0}x{1}", Screen.width, Screen.height);
        var quality = QualityDetection.GetQualityLevel().ToString();
        if (QualityDetection.GetQualityLevel() != IntitiqlQuality)
        {
            quality = IntitiqlQuality + "->" + quality;
        }
        var deviceType = Utils.GetDeviceType(true);

        var deviceInfo = string.Format("{0:0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}/{8}",
            QualityDetection.GetEstimation(),
            UnityEngine.SystemInfo.graphicsShaderLevel,
            UnityEngine.SystemInfo.graphicsPixelFillrate,
            UnityEngine.SystemInfo.graphicsMemorySize,
            UnityEngine.SystemInfo.graphicsDeviceName,
            UnityEngine.SystemInfo.graphicsDeviceID,
            UnityEngine.SystemInfo.graphicsDeviceVendorID,
            UnityEngine.SystemInfo.processorCount,
            UnityEngine.SystemInfo.processorType);

        var description = string.Format("{0}({1}) {2} {3}/{4} Mb {5} ({6}) {7}",
            quality,
            deviceInfo,
            res,
            SystemInfo.systemMemorySize,
            SystemInfo.graphicsMemorySize,
            UnityEngine.SystemInfo.operatingSystem,
            UnityEngine.SystemInfo.deviceName,
            GlobalSetup.GameVersion);

        StartCoroutine(EncodeRequestWWWPost(deviceType, platform, description, showDialog));
    }

    /// <summary>
    /// Builds the tab-joined fps list sent to the server, e.g. "57\t2.3". It also builds a
    /// newline-joined "name = fps" report, followed by the 50 longest lags. It then requests the
    /// URL with a GET through WWW and waits for the reply.
    /// </summary>
    IEnumerator EncodeRequestWWWPost(string device, string platform, string description, bool showDialog)
    {
        var sb = new StringBuilder();
        bool first = true;

        foreach (var mark in marks)
        {
            if (!first)
            {
                sb.Append("\t");
            }

            sb.Append(mark.fpsString);
            first = false;
        }

        var fpsList = sb.ToString();

        sb = new StringBuilder();
        first = true;

        foreach (var mark in marks)
        {
            if (!first)
            {
                sb.Append("\n");
            }

            sb.Append(string.Format("{0} = {1}", mark.name, mark.fpsString));
            first = false;
        }

        // Sorts descending. Values are compared in whole milliseconds, so gaps less than 1 ms
        // apart count as equal.
        Lags.Sort((x, y) => (int)(y * 1000 - x * 1000));
        for (int i = 0; i < Mathf.Min(Lags.Count, 50); i++)
        {
            Debug.Log("Lag: " + Lags[i]);
            Utils.AppendFormatLine(sb, "{0:0.00}", Lags[i]);
        }

        var details = sb.ToString();

        var overallMark = GetMark();

        // Every text parameter is URL-escaped; mark is an integer and is appended as is.
        var uri =
            GlobalSetup.BenchmartPath +
            "?description=" + WWW.EscapeURL(description) +
            "&device=" + WWW.EscapeURL(device) +
            "&platform=" + WWW.EscapeURL(platform) +
            "&result=" + WWW.EscapeURL(fpsList) + 
            "&mark=" + overallMark;
        Debug.Log(uri);
        var www = new WWW(uri);
        yield return www;
        // An empty reply is shown as the no-internet message. Device and description are cut to 25
        // characters so the dialog stays short; the full details follow.
        if (showDialog)
        {
            var hero = SpawnHero(Player.Human, null);
            ShowDialog(new DialogConfig(
                hero,
                (string.IsNullOrEmpty(www.text) ? "No internet - can't send results!\n" : www.text + "\n") +
                "Mark: " + overallMark + "\n"
                + "DeviceName: " + device.Substring(0, Math.Min(device.Length, 25)) + "\n"
                + "Platform: " + platform + "\n"
                + "Description: " + description.Substring(0, Math.Min(description.Length, 25)) + "\n"
                + details,
                0,
                null, 
                null,
                false));
        }
    }

    /// <summary>
    /// Weighted mean of fps times 10, truncated. With only the skirmish marks weighted, fps 40, 30
    /// and 20 at scale 1 give 10 * 90 / 3 = 300. Scale-0 marks add nothing.
    /// </summary>
    private int GetMark()
    {
        float sum = 0;
        float scaleSum = 0;
        foreach (var mark in marks)
        {
            var f = mark.GetTestMark();
            sum += (f * mark.scale);
            scaleSum += mark.scale;
        }
        return (int)(10 * sum / scaleSum);
    }
}
