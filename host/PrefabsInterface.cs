// The interface prefabs: those Resources.Load and PrefabLibrary ask for by name ("ProjectConfig",
// "ui/...", "Popups/<type>" for every popup), those the scenes' prefab fields refer to
// ("Prefabs/..."), and the editor's default wiring of a component's empty fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class HostTables
{
    // What a prefab needs beyond the default wiring, by component type.
    static readonly Dictionary<Type, Action<Component>> extra = new Dictionary<Type, Action<Component>>
    {
        { typeof(MainMenuButtonPanel), c => ((MainMenuButtonPanel)c).mainMenu = None<MainMenu>() },
        { typeof(FriendSmallButton), c => ((FriendSmallButton)c).RatingLabel = Add<UILabel>(Obj("RatingLabel", c, C<LabelSizeListener>())) },
        { typeof(DifficultySelector), c =>
            {
                DifficultySelector d = (DifficultySelector)c;
                d.buyStarsButton = Obj("buyStarsButton", c, C<BoxCollider>(), go => Obj("Label", go, C<UILabel>()));
                d.easyButton = Difficulty(c, "Easy");
                d.normalButton = Difficulty(c, "Normal");
                d.hardButton = Difficulty(c, "Hard");
                d.madButton = Difficulty(c, "Insane");
            }
        },
        { typeof(DailyBonusPopup), c => ((DailyBonusPopup)c).Days = Many(7, i => Add<TextureStates>(Obj("Day" + i, c, C<UITexture>(), go => Obj("Label", go, C<UILabel>())))) },
    };

    static void InterfacePrefabs()
    {
        Prefab("ProjectConfig", () => Obj("ProjectConfig", (GameObject)null, C<ProjectConfig>()));
        Prefab("Prefabs/Atlas", () => Obj("Atlas", (GameObject)null, C<UIAtlas>()));
        Prefab("Prefabs/Font", () => Obj("Font", (GameObject)null, C<UIFont>()));
        Prefab("Prefabs/MessageBox", () => Popup<IngamePopup>("MessageBox", p => Obj("Text", Kid(p, "WindowBackground"), C<UILabel>())));
        Prefab("Prefabs/StartLogo", () => Obj("StartLogo", (GameObject)null, C<UIPanel>(), go => Obj("MovingPanel", go, C<UITexture>())));
        Prefab("Prefabs/CampaignSelectionScreen", () => Made(typeof(CampaignSelectionScreen)));
        foreach (Type type in typeof(IngamePopup).Assembly.GetTypes())
            if (type.IsSubclassOf(typeof(IngamePopup)) && !type.IsAbstract)
            {
                Type popup = type;
                Prefab("Popups/" + popup.Name, () => Made(popup));
            }
    }

    // A popup: its panel and the popup component, then what the caller adds.
    static GameObject Popup<T>(string name, Action<T> set = null) where T : IngamePopup
    {
        GameObject go = Obj(name, (GameObject)null, C<UIPanel>());
        Wire(Add<T>(go, set));
        return go;
    }

    // An object made for one component type: a popup gets its panel, a button its collider and
    // label; then the type's extra settings and the default wiring.
    static GameObject Made(Type type)
    {
        GameObject go = Obj(type.Name, (GameObject)null);
        if (typeof(IngamePopup).IsAssignableFrom(type))
            Add<UIPanel>(go);
        if (typeof(UIButton).IsAssignableFrom(type))
            Button("")(go);
        Wire(go.GetComponent(type) ?? go.AddComponent(type));
        return go;
    }

    static readonly HashSet<Type> making = new HashSet<Type>();

    // The editor's wiring of a component's empty fields: a button for a UIButton field, an empty
    // child for a GameObject field, a prefab of its own for a "...Prefab" component field, a wired
    // child for a field of one of the game's own component types; the engine fills the others
    // (NGUI's and the engine's components) with children.
    static void Wire(Component c)
    {
        Action<Component> more;
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            if (extra.TryGetValue(t, out more))
                more(c);
        making.Add(c.GetType());
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) != null)
                continue;
            Type ft = f.FieldType;
            bool prefab = f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
            if (prefab && typeof(Component).IsAssignableFrom(ft) && !making.Contains(ft))
                f.SetValue(c, Resources.Load(PrefabPath(ft), ft));
            else if (ft == typeof(UIButton) && !prefab)
                f.SetValue(c, Obj(f.Name, c, Button("")).GetComponent<UIButton>());
            else if (ft.IsArray)
                f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(c, Activator.CreateInstance(ft));
            else if (ft == typeof(GameObject) && !prefab)
                f.SetValue(c, Obj(f.Name, c));
            else if (ft == typeof(Transform))
                f.SetValue(c, Obj(f.Name, c).transform);
            else if (typeof(MonoBehaviour).IsAssignableFrom(ft) && !ft.IsAbstract && !prefab && !making.Contains(ft) && GameType(ft))
            {
                Component child = Obj(f.Name, c).AddComponent(ft);
                f.SetValue(c, child);
                Wire(child);
            }
        }
        making.Remove(c.GetType());
    }

    // One of the game's own classes, not NGUI's (UI*, Tween*, TypewriterEffect, Localization).
    static bool GameType(Type t)
    {
        string n = t.Name;
        return t.Assembly == typeof(IngamePopup).Assembly && !(n.Length > 2 && n.StartsWith("UI") && char.IsUpper(n[2])) && !n.StartsWith("Tween")
            && n != "TypewriterEffect" && !typeof(Localization).IsAssignableFrom(t);
    }

    // The prefab of a component type, made and registered on first use.
    static string PrefabPath(Type type)
    {
        string path = (typeof(IngamePopup).IsAssignableFrom(type) ? "Popups/" : "Prefabs/") + type.Name;
        if (!registered.Contains(path))
            Prefab(path, () => Made(type));
        return path;
    }

    // A difficulty choice: its caption, check mark, reward and one-time reward labels.
    static Transform Difficulty(Component popup, string key)
    {
        GameObject go = Obj(key, popup, C<BoxCollider>(), C<UISprite>());
        Obj("Label", go, Label(key));
        Obj("Check", go, C<UISprite>());
        Obj("RewardLabel", go, C<UILabel>());
        Obj("RewardLabel", Obj("OneTimeButton", go), C<UILabel>());
        return go.transform;
    }

    static List<T> Many<T>(int count, Func<int, T> make)
    {
        List<T> list = new List<T>();
        for (int i = 0; i < count; i++)
            list.Add(make(i));
        return list;
    }

    // A field the editor leaves empty ("None"): a removed component, which the game sees as null
    // and the engine does not fill.
    static T None<T>() where T : Component
    {
        GameObject go = new GameObject("None");
        T c = go.AddComponent<T>();
        UnityEngine.Object.DestroyImmediate(c);
        UnityEngine.Object.DestroyImmediate(go);
        return c;
    }

    // A label showing a localisation key's text.
    static Action<GameObject> Label(string key)
    {
        return go =>
        {
            Add<UILabel>(go, l => l.text = key);
            Add<UILocalize>(go);
        };
    }

    // A button: sprite, collider, UIButton (calling target's method when given) and its label.
    static Action<GameObject> Button(string caption, MonoBehaviour target = null, string method = null)
    {
        return go =>
        {
            Add<UISprite>(go);
            Add<BoxCollider>(go, c => c.size = new Vector3(200f, 40f, 1f));
            Add<UIButton>(go, b =>
            {
                b.tweenTarget = go;
                if (method != null)
                    b.onClick.Add(new EventDelegate(target, method));
            });
            Obj("Label", go, Label(caption));
        };
    }
}
