/*
 * Buffers gameplay statistics as GameStat requests in a static list and hands them to a reporter
 * client in batches. Init creates the client, or turns statistics off on the developer network.
 * Each event method checks GlobalSetup.LevelOfStatistic against its own threshold, requires
 * StatisticEnabled and a client, then adds a stat and calls Apply. Apply calls Flush, which wraps
 * the whole buffer in a GameUpdate, writes it and clears the list only when the integration
 * service exists and the internet is reachable; otherwise requests pile up for a later flush. Init
 * must run first, since every method returns early while client is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatisticCollector
{
    /// <summary>
    /// Null until Init succeeds, and again after a failed Init; every recording method treats null
    /// as statistics off.
    /// </summary>
    private static AbstractStatisticReporter client;

    /// <summary>
    /// Batch threshold used by Apply; at 0, any non-empty buffer is flushed.
    /// </summary>
    private static int maxCount = 0;

    /// <summary>
    /// Pending stats; only Flush and EarlyFlush clear the list, and only right after calling
    /// client.Write.
    /// </summary>
    private static List<GameStat> requests = new List<GameStat>(maxCount);

    /// <summary>
    /// Keys are the log type plus the message, kept for the life of the process so each distinct
    /// error is queued once; the stack trace is not part of the key.
    /// </summary>
    private static HashSet<string> reportedErrors = new HashSet<string>();

    /// <summary>
    /// When the player's IP address starts with the developer network prefix, statistics are
    /// disabled and no client is created. Any exception while creating or starting the client is
    /// logged and leaves client null.
    /// </summary>
    public static void Init()
    {
        try
        {
            String currentIPPublic = Network.player.ipAddress;
            if (currentIPPublic.StartsWith(GlobalSetup.DeveloperNetwork))
            {
                GlobalSetup.StatisticEnabled = false;
                return;
            }

            client = new SplunkUdpReporter();
            client.Init();

            Debug.Log("Statistic enabled");
        }
        catch (Exception e)
        {
            Debug.Log("Failed to init stat client:" + e.ToString());
            // If the reporter constructor itself threw, client is still null here and there is
            // nothing to shut down.
            if (client != null)
            {
                client.Shutdown();
            }
            client = null;
        }
    }

    /// <summary>
    /// A higher LevelOfStatistic lets more events through: 4 passes every gated event, and 1 passes
    /// only level-1 events such as FinishLevel and HackingAttempt. Units owned by Player.Computer
    /// are not recorded.
    /// </summary>
    public static void UnitBuilt(Monster monster)
    {
		if (GlobalSetup.LevelOfStatistic < 4)
		{
            return;
		}

		if (GlobalSetup.StatisticEnabled && client != null && monster.attackable.player.player != Player.Computer)
        {
            requests.Add(new UnitBuiltStat(monster.MonsterKind.ToString(), monster.attackable.player.player));
            Apply();
        }
        return;
    }

    /// <summary>
    /// With maxCount 0, adding one request makes Count 1 &gt; 0, so every recorded event triggers a
    /// Flush attempt.
    /// </summary>
    private static void Apply()
    {
      if (requests.Count > maxCount)
      {
        Flush();
      }
      return;
    }

  /// <summary>
  /// Unlike Flush, this does not require the integration service; it takes the user id from the
  /// "uid" argument instead of Session.IntegrationService. GameStart sends through here.
  /// </summary>
  public static void EarlyFlush()
  {
    if (!GlobalSetup.StatisticEnabled || client == null || Application.internetReachability == NetworkReachability.NotReachable)
      return;
    string deviceId = string.Format("{0}", (object) GlobalSetup.DeviceID);
    if (requests.Count == 0)
      return;
    GameUpdate gameUpdate = new GameUpdate(requests, deviceId, SystemInfo.processorType, SystemInfo.graphicsDeviceName, Utils.GetArgument("uid"));
    client.Write(gameUpdate);
    requests.Clear();
  }

  /// <summary>
  /// If any condition fails, the buffer is kept as it is, so the events are sent by a later
  /// successful flush. An empty buffer is never written.
  /// </summary>
  public static void Flush()
    {
        if (GlobalSetup.StatisticEnabled
            && Session.IntegrationServiceExists()
            && Application.internetReachability != NetworkReachability.NotReachable
            && client != null)
        {
            String uiid = String.Format("{0}", GlobalSetup.DeviceID);

            if (requests.Count == 0)
            {
                return;
            }

            var gameUpdate = new GameUpdate(requests, uiid,
                                                  SystemInfo.processorType,
                                                  SystemInfo.graphicsDeviceName,
                                                  Session.IntegrationService.GetClientUid());
            client.Write(gameUpdate);
            requests.Clear();
        }
        return;
    }

    /// <summary>
    /// Casts of BuildUnit, SteamShot, Lightning and AlienShot are dropped even at level 4. Unlike
    /// unit and building events, casts by the computer player are recorded.
    /// </summary>
    public static void SpellCast(SpellKind spell, Spell theSpell)
    {
        if (GlobalSetup.LevelOfStatistic < 4)
        {
          return;
        }

        if (spell == SpellKind.BuildUnit || spell == SpellKind.SteamShot || spell == SpellKind.Lightning || spell == SpellKind.AlienShot)
        {
            return;
        }


        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new SpellCast(spell.ToString(), theSpell.player.player));
            Apply();
        }
        return;
    }

    /// <summary>
    /// Needs level 3. kind, level and x are passed through unchanged, and buildings owned by the
    /// computer are skipped.
    /// </summary>
    public static void BuildingBuilt(BuildingKind kind, int level, float x, Building building)
    {
      if (GlobalSetup.LevelOfStatistic < 3)
      {
        return;
      }

		   if (GlobalSetup.StatisticEnabled && client != null && building.attackable.player.player != Player.Computer)
        {
            requests.Add(new BuildingBuilt(kind.ToString(), level, x, building.attackable.player.player));
            Apply();
        }
        return;
    }

    public static void Researched(string name, Player player)
    {
      if (GlobalSetup.LevelOfStatistic < 4)
      {
        return;
      }

        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new Research(name, player));
            Apply();
        }
        return;
    }

    public static void PanelOpened(WindowPanelUnlock.PanelType panelType)
    {
      if (GlobalSetup.LevelOfStatistic < 4)
      {
        return;
      }

        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new PanelOpened(panelType.ToString()));
            Apply();
        }
        return;
    }

    public static void MainMenuLoading()
    {
		if (GlobalSetup.LevelOfStatistic < 3)
		{
            return;
		}

        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new MainMenuLoading());
            Apply();
        }
        return;
    }

    public static void HeroLevelReceived(int newHeroLevel)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new HeroLevelReceived(newHeroLevel));
            Apply();
        }
        return;
    }

    public static void HeroSkillUpgraded(SkillKind skillSelected, int skillLevel, int newHeroLevel)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}

        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new HeroLevelUp(skillSelected, skillLevel, newHeroLevel));
            Apply();
        }
        return;
    }

    /// <summary>
    /// A missing AuthData is recorded with the login token "unauthorized". The save hashes are read
    /// from saveState, so saveState must not be null.
    /// </summary>
    public static void PlayerAuthorized(AuthData currentAuth, SaveProgressState saveState, int diamonds, string platform)
    {
		if (GlobalSetup.LevelOfStatistic < 1)
		{
            return;
		}

        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new GameInit(currentAuth != null ? currentAuth.loginToken : "unauthorized",
                                            saveState.localSaveHash, saveState.remoteSaveHash, diamonds,
                                            Localization.language, platform));
            Apply();
        }
        return;
    }

    /// <summary>
    /// The quit stat is queued and a flush is attempted before OnQuit shuts the client down.
    /// </summary>
    public static void ApplicationQuit(AuthData currentAuth)
    {
		if (GlobalSetup.LevelOfStatistic < 1)
		{
            return;
		}

        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new GameQuit(currentAuth != null ? currentAuth.loginToken : "unauthorized"));
            Apply();
            OnQuit();
        }
        return;
    }

    static void OnQuit()
    {
        client.Shutdown();
    }

  public static void GameStolen(string domain)
  {
    if (GlobalSetup.LevelOfStatistic < 1)
      return;
    if (GlobalSetup.StatisticEnabled && client != null)
    {
      requests.Add(new GameStolen(domain));
      Apply();
    }
  }

    /// <summary>
    /// A flush value of true calls Flush at once instead of going through Apply; with maxCount 0,
    /// both paths end in a Flush attempt.
    /// </summary>
    public static void GenericEvent(string message, bool flush = true)
    {
		if (GlobalSetup.LevelOfStatistic < 4)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new GenericEvent(message));
            if (flush)
            {
                Flush();
            }
            else
            {
                Apply();
            }
        }
        return;
    }

  /// <summary>
  /// Not gated by LevelOfStatistic, so support events are recorded at every level while statistics
  /// are enabled and a client exists.
  /// </summary>
  public static void SupportEvent(string message, bool flush = true)
  {
    if (!GlobalSetup.StatisticEnabled || client == null)
      return;
    requests.Add(new SupportEvent(message));
    if (flush)
      Flush();
    else
      Apply();
  }

    /// <summary>
    /// A repeat of the same type and message is dropped before queueing, even if the earlier copy
    /// has not been sent yet.
    /// </summary>
    public static void Error(LogType type, string logString, string stackTrace, bool flush)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            if (reportedErrors.Contains(type.ToString() + logString))
            {
                return;
            }
            reportedErrors.Add(type.ToString() + logString);
            requests.Add(new ErrorEvent(type.ToString(), logString, stackTrace));
            if (flush)
            {
                Flush();
            }
            else
            {
                Apply();
            }
        }
    }

    public static void MonsterUpgraded(MonsterKind kind, int newMonsterLevel)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new MonsterUpgrade(kind, newMonsterLevel));
            Apply();
        }
    }

    public static void SpellUpgraded(SpellKind spellKind, int newSpellLevel)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new SpellUpgrade(spellKind, newSpellLevel));
            Apply();
        }
    }

    public static void BuildingUpgraded(BuildingKind buildingKind, int newBuildingLevel)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new BuildingUpgrade(buildingKind, newBuildingLevel));
            Apply();
        }    
    }

    public static void FinishLevel(FinishState finishState, float duration)
    {
		if (GlobalSetup.LevelOfStatistic < 1)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            // Reads the difficulty from Session.sessionPlayer at the time of the call; skirmish and
            // network matches have no profile there.
            requests.Add(new LevelFinish(Session.sessionPlayer != null ? Session.sessionPlayer.DifficultyLevel : DifficultyLevel.None, finishState, duration));
            Apply();
        }    
        return;
    }

    public static void HackingAttempt(string hackedElement)
    {
		if (GlobalSetup.LevelOfStatistic < 1)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new HackingAttempt(hackedElement));
            Apply();
        }
        return;
    }

    public static void ReportConsume(WealthType resourceType, int delta, int balance, TransactionType txType)
    {
		if (GlobalSetup.LevelOfStatistic < 1)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new TransactionReport(resourceType, delta, balance, txType.ToString()));
            Apply();
        }
    }

    public static void ReportSuccessfulUpgrade(ArtifactKind artifactKind, int level)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new ArtifactUpgrade(artifactKind, level));
            Apply();
        }
    }

    public static void ReportFailedUpgrade(ArtifactKind artifactKind, int level)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new ArtifactFailedUpgrade(artifactKind, level));
            Apply();
        }
    }

    public static void ReportArtifactSell(ArtifactKind artifactKind, int level)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new ArtifactSell(artifactKind, level));
            Apply();
        }
    }

    public static void SaveInfo(string localHash, string lastKnownServerHash, string serverHash, string description, string type)
    {
		if (GlobalSetup.LevelOfStatistic < 2)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            var saveInfo = new SaveInfo(localHash, lastKnownServerHash, serverHash, description, type);
            requests.Add(saveInfo);
            Apply();
        }
    }

    public static void SignatureWrong(string outsig, string url, string text, string byteArrayToHexString, string responseHeader)
    {
		if (GlobalSetup.LevelOfStatistic < 1)
		{
            return;
		}
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            var signatureWrong = new SignatureWrong(outsig, url, text, byteArrayToHexString, responseHeader);
            requests.Add(signatureWrong);
            Apply();
        }
    }

	/// <summary>
	/// Has no level check. The start event is sent through EarlyFlush, which skips the
	/// integration-service check.
	/// </summary>
	public static void GameStart ()
	{
		if (GlobalSetup.StatisticEnabled && client != null)
		{
			var gameStart = new GameStart();
			requests.Add (gameStart);
			EarlyFlush ();
		}
	}

    public static void NetworkEvent(string eventType, string details)
    {
        if (GlobalSetup.LevelOfStatistic < 4)
        {
            return;
        }
        if (GlobalSetup.StatisticEnabled && client != null)
        {
            requests.Add(new NetworkEvent(eventType, details));
            Apply();
        }
        return;
    }
}
