using System.Collections.Generic;
using UnityEngine;

public class CustomLocalization : Localization
{
    public ProjectConfig ProjectConfig;

    protected override string DetectLanguage()
    {
        GlobalSetup.SetProjectConfig(ProjectConfig);
        var result = string.Empty;
        var startLanguage = string.Empty;

        var languagesList = new List<TextAsset>();
        // Copied because languages is replaced with the filtered list below.
        var originalLanguages = new List<TextAsset>(languages);

        foreach (var lang in originalLanguages)
        {
            // Every language asset name must parse to the Language enum; if one does not,
            // Enum.Parse throws.
            var enumVal = (Language)System.Enum.Parse(typeof(Language), lang.name);
            if (GlobalSetup.IsLanguageAllowed(enumVal))
            {
                languagesList.Add(lang);
            }
        }

        var arg = Utils.GetArgument("language");
        if (arg != null)
        {
            result = startLanguage = arg;
            Debug.Log("Starting language from arguments = "+startLanguage);
        }

        languages = languagesList.ToArray();
        bool hasKey = PlayerPrefs.HasKey("Language");
        // A saved choice overrides the command-line argument, which is only the default.
        result = PlayerPrefs.GetString("Language", startLanguage);
        Debug.Log("Detected 1: " + result);
        // System language is tried only on first run; an unknown name is logged and ignored.
        if (!hasKey)
        {
            try
            {
                var lang = (Language) System.Enum.Parse(typeof (Language), Application.systemLanguage.ToString());
                Debug.Log("Current system language: " + lang);
                if (GlobalSetup.IsLanguageAllowed(lang))
                {
                    result = lang.ToString();
                    Debug.Log("Language is set to "+result);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception while parsing Application.systemLanguage: " + Application.systemLanguage + " Exception: "+ e);
            }
        }

        // If nothing allowed was found, the first allowed entry in ProjectConfig.Languages is
        // used; if none, the result stays as it is.
        if (result == string.Empty || !System.Enum.IsDefined(typeof (Language), result) || !GlobalSetup.IsLanguageAllowed((Language) System.Enum.Parse(typeof (Language), result)))
        {
            foreach (var language in ProjectConfig.Languages)
            {                
                if (GlobalSetup.IsLanguageAllowed(language))
                {
                    result = language.ToString();
                    break;
                }
            }
        }

        Debug.Log("DetectLanguage:" + result + "/" + startLanguage);
        return result;
    }

    protected override bool AllowResourceLoad()
    {
        return SdUtils.AllowResourceLoad();
    }

    protected override void AfterLoad()
    {
        try
        {
            // Pushes the loaded language into Session; a name that is not in the enum is logged,
            // not thrown.
            var lang = (Language)System.Enum.Parse(typeof(Language), mLanguage);
            Session.SetLanguage(lang);
        }
        catch (System.Exception e)
        {
            Session.LogError(e.ToString());
        }
    }
}
