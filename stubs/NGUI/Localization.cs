// Stand-in for NGUI's Localization (the game's form: a MonoBehaviour with a static API) and UILocalize.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Language files are text assets named after the language, one "key = value" a line,
// "//" starting a comment and "\n" in a value standing for a new line.
public class Localization : MonoBehaviour
{
    static Localization mInstance;

    public string startingLanguage = "English";
    public TextAsset[] languages;

    protected string mLanguage;
    [NonSerialized] Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    [NonSerialized] bool mInitDone;

    // The localisation in the scene (a subclass such as the game's counts).
    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(Localization)) as Localization;
            }
            return mInstance;
        }
    }

    public static string language
    {
        get
        {
            Localization loc = instance;
            if (loc == null) return null;
            loc.Init();
            return loc.mLanguage;
        }
        set
        {
            Localization loc = instance;
            if (loc != null)
            {
                loc.Init();
                loc.Load(value);
            }
        }
    }

    public static string[] knownLanguages
    {
        get
        {
            Localization loc = instance;
            if (loc == null || loc.languages == null) return null;
            List<string> names = new List<string>();
            foreach (TextAsset asset in loc.languages)
            {
                if (asset != null) names.Add(asset.name);
            }
            return names.ToArray();
        }
    }

    // The text for the key in the current language; the key itself when there is none.
    public static string Get(string key)
    {
        Localization loc = instance;
        if (loc == null || key == null) return key;
        loc.Init();
        string val;
        return loc.mDictionary.TryGetValue(key, out val) ? val : key;
    }

    protected virtual void Awake()
    {
        if (mInstance == null || mInstance == this)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        if (mInstance == this) mInstance = null;
    }

    // Loads the detected language once, on Awake or on the first call that needs it.
    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        Load(DetectLanguage());
        if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
        {
            Load(languages[0].name);
        }
    }

    // The language to start with: the one saved last, else startingLanguage.
    protected virtual string DetectLanguage()
    {
        return PlayerPrefs.GetString("Language", startingLanguage);
    }

    // Whether a language missing from the languages array may be loaded from Resources.
    protected virtual bool AllowResourceLoad()
    {
        return true;
    }

    // Called after a language has been loaded, before the labels are told.
    protected virtual void AfterLoad()
    {
    }

    void Load(string name)
    {
        if (name == mLanguage && mDictionary.Count > 0) return;
        TextAsset asset = null;
        if (!string.IsNullOrEmpty(name))
        {
            if (languages != null)
            {
                foreach (TextAsset a in languages)
                {
                    if (a != null && a.name == name)
                    {
                        asset = a;
                        break;
                    }
                }
            }
            if (asset == null && AllowResourceLoad())
            {
                asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
            }
        }
        if (asset == null)
        {
            if (!string.IsNullOrEmpty(name)) Debug.LogWarning("Localization: no language file " + name);
            mDictionary.Clear();
            PlayerPrefs.DeleteKey("Language");
            return;
        }
        mDictionary = Parse(asset.text);
        mLanguage = name;
        PlayerPrefs.SetString("Language", mLanguage);
        AfterLoad();
        foreach (UILocalize loc in FindObjectsOfType(typeof(UILocalize)))
        {
            loc.OnLocalize(this);
        }
    }

    static Dictionary<string, string> Parse(string text)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        if (text == null) return dict;
        foreach (string raw in text.TrimStart('\uFEFF').Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            if (line.StartsWith("//")) continue;
            int eq = line.IndexOf('=');
            if (eq <= 0) continue;
            string key = line.Substring(0, eq).Trim();
            if (key.Length == 0) continue;
            dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
        return dict;
    }
}

// Puts the localised text of its key on the label (or sprite name on the sprite) of its object,
// again whenever the language changes. On another kind of text holder, its "text" property.
public class UILocalize : MonoBehaviour
{
    public string key;

    [NonSerialized] string mLanguage;
    [NonSerialized] bool mStarted = false;

    public void OnLocalize(Localization loc)
    {
        if (mLanguage != Localization.language) Localize();
    }

    void OnEnable()
    {
        if (mStarted) Localize();
    }

    void Start()
    {
        mStarted = true;
        Localize();
    }

    public void Localize()
    {
        mLanguage = Localization.language;
        if (string.IsNullOrEmpty(key))
        {
            UILabel l = GetComponent<UILabel>();
            if (l != null) key = l.text;
        }
        if (string.IsNullOrEmpty(key)) return;
        string val = Localization.Get(key);

        UILabel lbl = GetComponent<UILabel>();
        if (lbl != null)
        {
            UIInput input = NGUITools.FindInParents<UIInput>(gameObject);
            if (input != null && input.label == lbl) input.defaultText = val;
            else lbl.text = val;
            return;
        }
        UISprite sp = GetComponent<UISprite>();
        if (sp != null)
        {
            sp.spriteName = val;
            sp.MakePixelPerfect();
            return;
        }
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            PropertyInfo pi = mb.GetType().GetProperty("text", typeof(string));
            if (pi != null && pi.CanWrite)
            {
                pi.SetValue(mb, val, null);
                return;
            }
        }
    }
}
