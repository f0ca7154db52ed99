// The scenes that come with the build itself and can be loaded at once (scene -> pack), set up
// when the project config is known.
using System.Collections.Generic;

public static class BuildSetup
{
    public static readonly Dictionary<string, string> InstantScenes = new Dictionary<string, string>();

    public static void Init()
    {
        InstantScenes.Clear();
        foreach (CampaignConfig campaign in CampaignSetup.GetUnlockedByDefaultCampaigns())
        {
            foreach (LevelConfig level in campaign.Levels)
            {
                if (level.UnlockedByDefault)
                {
                    InstantScenes[level.Scene] = "Main";
                }
            }
        }
    }
}
