// DATA: the profile and its save format as the game joins them (SessionPlayer, Session, Encryption,
// JsonHelper, pint): created, saved to PlayerPrefs, read back, refused when edited, backed up, restored.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SaveTests : IDisposable
{
    private const string Data = "Savedev_Data";
    private const string Hash = "Savedev_Hash";

    public SaveTests()
    {
        Engine.PrefsFolder = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));
        GameStatics.Reset();
        Session.Save = null;
        JsonHelper.ClearHacking();
        GlobalSetup.EncryptSave = true;
        GlobalSetup.SetProjectConfig(new GameObject("ProjectConfig").AddComponent<ProjectConfig>());
    }

    public void Dispose()
    {
        GlobalSetup.EncryptSave = true;
        JsonHelper.ClearHacking();
        Session.Save = null;
    }

    private static SessionPlayer NewProfile(int gold)
    {
        SessionPlayer player = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        player.Gold[Campaign.HumanCampaign] = gold;
        return player;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ProfileIsSavedAndReadBack(bool encrypt)
    {
        GlobalSetup.EncryptSave = encrypt;
        SessionPlayer player = NewProfile(1234);
        player.SaveProgress(false);

        string data = PlayerPrefs.GetString(Data);
        Assert.Equal(!encrypt, Encryption.IsDecrypted(data));
        Assert.DoesNotContain("\"v\":", Encryption.AutoDecryptJson(data));

        SessionPlayer loaded = Session.LoadSave(true);
        Assert.NotSame(player, loaded);
        Assert.Same(loaded, Session.GetPlayer());
        Assert.Equal(Campaign.HumanCampaign, loaded.CurrentCampaign);
        Assert.Equal(1234, loaded.CurrentGold);
        Assert.Equal(MonsterKind.SteamHero, loaded.HeroMonster);
        Assert.True(loaded.IsLevelUnlocked("Level01"));
        Assert.True(loaded.IsUnlocked(MonsterKind.RevoGirl));
        Assert.False(JsonHelper.WasHacked);
    }

    [Fact]
    public void EditedSaveIsRefused()
    {
        NewProfile(500).SaveProgress(false);
        string data = PlayerPrefs.GetString(Data);
        PlayerPrefs.SetString(Data, data.Substring(0, data.Length - 8) + "AAAAAAA=");

        Assert.Throws<InvalidSaveException>(() => Session.LoadSave(true));
        Assert.Null(Session.LoadSave(false));
    }

    // A plain save whose number was changed and whose hash was made to match is still refused: the
    // protected number's check value no longer fits.
    [Fact]
    public void EditedNumberWithMatchingHashIsRefused()
    {
        GlobalSetup.EncryptSave = false;
        NewProfile(500).SaveProgress(false);
        string text = PlayerPrefs.GetString(Data);
        Match gold = Regex.Match(text, "\"Gold\":\\{\"None\":\\{[^}]*\\},\"HumanCampaign\":\\{\"e\":(-?\\d+)");
        Assert.True(gold.Success);
        string edited = text.Substring(0, gold.Groups[1].Index) + (int.Parse(gold.Groups[1].Value) ^ 1) + text.Substring(gold.Groups[1].Index + gold.Groups[1].Length);
        PlayerPrefs.SetString(Data, edited);
        PlayerPrefs.SetString(Hash, Encryption.HashString(edited));

        InvalidSaveException e = Assert.Throws<InvalidSaveException>(() => Session.LoadSave(true));
        Assert.Equal("CorruptedSaveFile", e.error);
        Assert.True(JsonHelper.WasHacked);
    }

    [Fact]
    public void BackupIsRestored()
    {
        SessionPlayer player = NewProfile(100);
        player.SaveProgress(true);
        player.Gold[Campaign.HumanCampaign] = 900;
        player.SaveProgress(true);
        Assert.Equal(new[] { "0000", "0001" }, SessionPlayer.GetSaveBackups());
        Assert.Equal(900, Session.LoadSave(true).CurrentGold);

        SessionPlayer.RestoreBackup("0000");

        Assert.Equal(100, Session.Save.CurrentGold);
        Session.Save = null;
        Assert.Equal(100, Session.LoadSave(true).CurrentGold);
        Assert.Equal(4, SessionPlayer.GetSaveBackups().Count);
    }

    [Fact]
    public void BackupsAreKeptToTheLimit()
    {
        SessionPlayer player = NewProfile(0);
        for (int i = 0; i < 15; i++)
        {
            player.Gold[Campaign.HumanCampaign] = i;
            player.SaveProgress(true);
        }
        var backups = SessionPlayer.GetSaveBackups();
        Assert.Equal(10, backups.Count);
        Assert.Equal("0014", backups[backups.Count - 1]);
        Assert.True(SessionPlayer.HasSaveRaw("0005"));
        Assert.False(SessionPlayer.HasSaveRaw("0004"));
    }

    [Fact]
    public void ExperienceTableAndCampaignCurvesFollowTheLevel()
    {
        Assert.Equal(0, ExpSetup.ExpForLevel.GetIntValue(0));
        Assert.Equal(0, ExpSetup.ExpForLevel.GetIntValue(1));
        Assert.Equal(350, ExpSetup.ExpForLevel.GetIntValue(2));
        Assert.Equal(1400, ExpSetup.ExpForLevel.GetIntValue(3));
        LevelConfig third = CampaignSetup.Campaigns[Campaign.HumanCampaign].GetLevelByIndex(3);
        Assert.Equal(1500, third.GetWinExpOnce(DifficultyLevel.Easy));
        Assert.Equal(2400, third.GetWinExpOnce(DifficultyLevel.Insane));
        Assert.Equal(0, third.GetWinExpOnce(DifficultyLevel.None));
        Assert.Null(ExpSetup.MandatorySkillsForLevelup[SkillKind.Physical].GetIntValue(6));
    }
}
