// The build's settings (the "ProjectConfig" resource, also placed on the loaders): version and
// build details, languages offered, top graphics quality, store partner and build flags.
using System.Collections.Generic;
using UnityEngine;

public class ProjectConfig : MonoBehaviour
{
    public string Version = "1.0";
    public int LastBuildVersion = 1;
    public string BuildDate = "2014-01-01";
    public string LastBuildMachine = "build";
    public string LastBuildUser = "build";
    public string BuildConfig = "Release";
    public List<Language> Languages = new List<Language> { Language.English, Language.Russian, Language.Spanish };
    public Quality MaxQuality = Quality.High;
    public PartnerKind Partner = PartnerKind.Soomla;
    public BuildFlags Flags = BuildFlags.None;

    public bool HasFlag(BuildFlags flag)
    {
        return (Flags & flag) == flag;
    }
}
