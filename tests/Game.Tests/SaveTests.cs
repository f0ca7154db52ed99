// DATA: the profile and its save format as the game joins them (SessionPlayer, Session, Encryption,
// JsonHelper, pint): created, saved to PlayerPrefs, read back, refused when edited, backed up, restored.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SaveTests : IDisposable
{
    private const string Data = "Savedev_Data";
    private const string Hash = "Savedev_Hash";

    public SaveTests()
    {
        GameStatics.Reset();
        GlobalSetup.SetProjectConfig(new GameObject("ProjectConfig").AddComponent<ProjectConfig>());
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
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

    // Each save to the server keeps a backup, the oldest going past the limit; a backup restored
    // becomes the profile, in memory and in PlayerPrefs, and the profile it replaced is kept as a
    // backup so that the restore can be undone.
    [Fact]
    public void BackupsAreKeptToTheLimitAndOneIsRestored()
    {
        SessionPlayer player = NewProfile(0);
        for (int i = 0; i < 15; i++)
        {
            player.Gold[Campaign.HumanCampaign] = 100 * i;
            player.SaveProgress(true);
        }
        var backups = SessionPlayer.GetSaveBackups();
        Assert.Equal(10, backups.Count);
        Assert.Equal("0005", backups[0]);
        Assert.Equal("0014", backups[backups.Count - 1]);
        Assert.False(SessionPlayer.HasSaveRaw("0004"));
        Assert.Equal(1400, Session.LoadSave(true).CurrentGold);

        SessionPlayer.RestoreBackup("0006");

        Assert.Equal(600, Session.Save.CurrentGold);
        Session.Save = null;
        Assert.Equal(600, Session.LoadSave(true).CurrentGold);
        Assert.Equal(1400, SessionPlayer.LoadProgressRaw("0015").CurrentGold);
    }
}
