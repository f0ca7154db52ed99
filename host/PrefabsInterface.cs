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
        { typeof(MainMenuButtonPanel), c =>
            {
                ((MainMenuButtonPanel)c).mainMenu = None<MainMenu>();
                ((MainMenuButtonPanel)c).fbLoginButton = Obj("fbLoginButton", c, Button("", (MonoBehaviour)c, "LoginWithFb")).GetComponent<UIButton>();
            }
        },
        { typeof(FriendSmallButton), c => ((FriendSmallButton)c).RatingLabel = Add<UILabel>(Obj("RatingLabel", c, C<LabelSizeListener>())) },
        { typeof(DifficultySelector), c =>
            {
                // The buyStars button gets a collider and a child label but no UIButton, so it is
                // clickable without button tweening; the four choices follow, all built by
                // Difficulty.
                DifficultySelector d = (DifficultySelector)c;
                d.buyStarsButton = Obj("buyStarsButton", c, C<BoxCollider>(), go => Obj("Label", go, C<UILabel>()));
                d.easyButton = Difficulty(c, "Easy");
                d.normalButton = Difficulty(c, "Normal");
                d.hardButton = Difficulty(c, "Hard");
                // The madButton field is built under the key "Insane", so its object and localised
                // caption are named "Insane" rather than after the field.
                d.madButton = Difficulty(c, "Insane");
            }
        },
        { typeof(XmlSprite), c => ((XmlSprite)c).atlas = Pf<XmlAtlas>("Prefabs/XmlAtlas") },
        { typeof(DefaultSmallPopup), c =>
            {
                ((DefaultSmallPopup)c).buttonUpgrade = Obj("buttonUpgrade", c, C<UISprite>(), C<BoxCollider>(), go => Obj("ButtonLabel", go, C<UILabel>()));
                ((DefaultSmallPopup)c).buttonUpgradeRuby = Obj("buttonUpgradeRuby", c, C<UISprite>(), C<BoxCollider>(), go => Obj("ButtonLabel", go, C<UILabel>()));
            }
        },
        { typeof(SmallBuildingInfoPopup), c => ((SmallBuildingInfoPopup)c).panelContents = Obj("panelContents", c, C<UIPanel>()).transform },
        { typeof(SkillUpgradeButton), c => Add<UIButtonMessage>(c.gameObject, m => m.functionName = "Activate") },
        { typeof(SkillInfoScreen), c =>
            {
                SkillInfoScreen s = (SkillInfoScreen)c;
                // The button calls OpenSkillPickWindow on this screen when clicked.
                s.SkillPointsButton = Obj("SkillPointsButton", c, Button("", s, "OpenSkillPickWindow")).GetComponent<UIButton>();
                // GetComponentInChildren finds the "Label" child that Button created, because the
                // button object itself carries no UILabel.
                s.SkillPointsText = s.SkillPointsButton.GetComponentInChildren<UILabel>();
            }
        },
        { typeof(XmlLabel), c =>
            {
                ((XmlLabel)c).atlas = Pf<XmlAtlas>("Prefabs/XmlAtlas");
                // The renderer goes on first so the TextMesh added next has a MeshRenderer on its
                // own object to draw through.
                Add<MeshRenderer>(c.gameObject);
                ((XmlLabel)c).textMesh = Add<TextMesh>(c.gameObject);
                ((XmlLabel)c).textMeshShadow = None<TextMesh>();
            }
        },
        { typeof(AbilityButtonXml), c =>
            {
                // Price holds one child per resource (Crystal, Wood, Energy, Bullets, Gold), each
                // with a wired XmlLabel named "Label" beneath it.
                GameObject price = ((AbilityButtonXml)c).Price = Obj("Price", c);
                foreach (string resource in new[] { "Crystal", "Wood", "Energy", "Bullets", "Gold" })
                    Wire(Add<XmlLabel>(Obj("Label", Obj(resource, price))));
                ShortCutObject shortcut = ((AbilityButtonXml)c).ShortCutPanel = Add<ShortCutObject>(Obj("ShortCutPanel", c));
                // labelXml is assigned before the shortcut is wired, so Wire sees the field as set
                // and leaves it alone.
                Wire(shortcut.labelXml = Add<XmlLabel>(Obj("KeycodeLabel", shortcut)));
                Wire(shortcut);
            }
        },
        { typeof(BottomPanel), c =>
            {
                BottomPanel b = (BottomPanel)c;
                // This min/max button has an empty caption and no click target; its background
                // sprite is added as a separate child under it.
                b.MaximizeMinimizeButton = Obj("MaximizeMinimizeButton", c, Button("")).GetComponent<UIButton>();
                Obj("BackgroundMinMax", b.MaximizeMinimizeButton, C<UISprite>());
                b.goalPanel = Obj("goalPanel", c).transform;
                Wire(Add<XmlSprite>(Obj("BackgroundGoalNgui", b.goalPanel, C<UISprite>())));
                Obj("Top", b.goalPanel, C<UISprite>());
                foreach (ResourceType resource in new[] { ResourceType.Gold, ResourceType.Wood, ResourceType.Crystal })
                {
                    // The object name comes from the enum, e.g. Gold gives "GoldListener". The
                    // listener's resource type is set inside Add, before Wire runs on it.
                    ResourcesListenerXml listener = Add<ResourcesListenerXml>(Obj(resource + "Listener", c), l => l.resourceType = resource);
                    Wire(listener);
                    // Only the gold listener is kept in a field; the wood and crystal listeners
                    // exist only as children of the panel.
                    if (resource == ResourceType.Gold)
                        b.ResourceListenerGold = listener;
                }
                Wire(Add<LogButton>(Obj("LogButton", c)));
            }
        },
        // The hero's HP and energy bars beside its face, and the blood flash its hits show.
        { typeof(ExpProgressListener), c =>
            {
                // Both bars use Filled sprites. The blood mesh is a sibling of the bar under the
                // same component, with the Materials/Blood material on its renderer.
                Add<HPListener>(Obj("HPBar", c, C<UISprite>(s => s.type = UIBasicSprite.Type.Filled)), h => h.bloodMesh = Obj("bloodMesh", c, C<MeshRenderer>(r => r.sharedMaterial = Resources.Load<Material>("Materials/Blood"))));
                Add<EnergyListener>(Obj("EnergyBar", c, C<UISprite>(s => s.type = UIBasicSprite.Type.Filled)));
            }
        },
        { typeof(TextAnimation), c => Add<AccumulatedNumber>(c.gameObject) },
        { typeof(DialogCloudCinematic), c =>
            {
                // The panel and SimpleDialog sit on the cinematic's own object, not on children.
                Add<UIPanel>(c.gameObject);
                Add<SimpleDialog>(c.gameObject);
            }
        },
        { typeof(GameGUI), c => ((GameGUI)c).LevelUpParticlesMeshPrefab = Pf<GameObject>("Prefabs/LevelUpParticles") },
        { typeof(DefaultUnlockButton), c => Obj("Texture", Obj("TextureGameObject", c), C<UISprite>()) },
        { typeof(TopMenu), c => ((TopMenu)c).tabs = Many(7, i => Obj(((WindowPanelUnlock.PanelType)i).ToString(), c, Button(((WindowPanelUnlock.PanelType)i).ToString())).GetComponent<UIButton>()) },
        { typeof(EquipmentBase), c =>
            {
                EquipmentBase e = (EquipmentBase)c;
                ArtifactSlot[] worn = { ArtifactSlot.Head, ArtifactSlot.Body, ArtifactSlot.Legs, ArtifactSlot.Weapon, ArtifactSlot.Hand, ArtifactSlot.Other, ArtifactSlot.Other2 };
                // Seven worn slots, one per listed ArtifactSlot and named after it; e.g. index 3
                // gives a slot named "Weapon" holding ArtifactSlot.Weapon.
                e.equipmentSlots = Many(worn.Length, i => ItemSlot(c, worn[i].ToString(), worn[i]));
                // Eight backpack slots named Backpack0 to Backpack7, each with ArtifactSlot.None.
                e.backpackSlots = Many(8, i => ItemSlot(c, "Backpack" + i, ArtifactSlot.None));
            }
        },
        { typeof(EquipButton), c => Add<BoxCollider>(c.gameObject) },
        { typeof(SharpenPopup), c => ((SharpenPopup)c).successIcon = Obj("successIcon", c, C<UISprite>(), C<TweenAlpha>(t => t.enabled = false), C<TweenScale>(t => t.enabled = false), Off) },
        { typeof(BuyScreenNew), c => ((BuyScreenNew)c).PackButtonPrefab = Obj("PackButtonPrefab", c, Button("")).GetComponent<UIButton>() },
        { typeof(SkirmishPopup), c => Obj("PlayButton", c, Button("Play", (MonoBehaviour)c, "Play")) },
        { typeof(CreateMultiplayerGamePopup), c =>
            {
                // These buttons only route clicks to the popup's methods by name; no field holds
                // them.
                Obj("PlayButton", c, Button("Play", (MonoBehaviour)c, "Play"));
                Obj("GameListButton", c, Button("GameList", (MonoBehaviour)c, "GoToGameList"));
            }
        },
        { typeof(GiftCardPopup), c => Obj("ActivateButton", c, Button("Activate", (MonoBehaviour)c, "ActivateGiftCard")) },
        { typeof(DuelPickRacePopup), c =>
            {
                // Each race button calls its own start method on the popup.
                Obj("HumanButton", c, Button("Human", (MonoBehaviour)c, "StartGameHuman"));
                Obj("NatureButton", c, Button("Nature", (MonoBehaviour)c, "StartGameNature"));
                ((DuelPickRacePopup)c).DeclineDuelButton = Obj("DeclineDuelButton", c, Button("", (MonoBehaviour)c, "DeclineDuel")).GetComponent<UIButton>();
            }
        },
        { typeof(ConnectIpPopup), c => ((ConnectIpPopup)c).playButton = Obj("playButton", c, Button("Play", (MonoBehaviour)c, "Play")).GetComponent<UIButton>() },
        { typeof(RaceSelector), c =>
            {
                ((RaceSelector)c).raceIcons = new List<RaceIcon>();
                // Race.None also gets an icon, loaded from "Races/None", just as each race loads
                // "Races/<race>".
                foreach (Race race in new[] { Race.None, Race.Human, Race.Nature, Race.Aliens })
                    ((RaceSelector)c).raceIcons.Add(new RaceIcon { race = race, icon = Resources.Load<Texture2D>("Races/" + race) });
            }
        },
        { typeof(MapSelector), c =>
            {
                ((MapSelector)c).MapTextures = new List<MapTexture>();
                // A scene listed in several sets gets only one entry, made at its first
                // occurrence, with its texture loaded from "Maps/<scene>".
                foreach (string[] scenes in MultiplayerSetup.ScenesSets.Values)
                    foreach (string scene in scenes)
                        if (!((MapSelector)c).MapTextures.Exists(m => m.mapName == scene))
                            ((MapSelector)c).MapTextures.Add(new MapTexture { mapName = scene, texture = Resources.Load<Texture2D>("Maps/" + scene) });
            }
        },
        { typeof(ChatWindow), c =>
            {
                // The input, its UIInput label and its text list are built explicitly rather than
                // wired. The back-reference to the chat window is also set by hand.
                CustomChatInput input = ((ChatWindow)c).chatInput = Add<CustomChatInput>(Obj("chatInput", c));
                Add<UIInput>(input.gameObject, i => i.label = Add<UILabel>(Obj("Label", input)));
                // The text list's label sits on the textList object itself.
                input.textList = Add<UITextList>(Obj("textList", input), t => t.textLabel = Add<UILabel>(t.gameObject));
                input.chatWindow = (ChatWindow)c;
            }
        },
        { typeof(LeaguePlayerRow), c => ((LeaguePlayerRow)c).background = Add<TextureStates>(Obj("background", c, C<UITexture>())) },
        { typeof(LeaguesPopup), c => ((LeaguesPopup)c).leagueIcons = Many(6, i => Add<LeagueIcon>(Obj(((League)i).ToString(), c), l =>
            {
                // League values 0 to 5 each get an icon object named after the league, with a
                // TextureStates on a UITexture.
                l.league = (League)i;
                l.icon = Add<TextureStates>(Obj("icon", l, C<UITexture>()));
            }))
        },
        { typeof(GiftTimer), c =>
            {
                // The countdown and its label share the timer's own object.
                Add<CountDown>(c.gameObject);
                Add<UILabel>(c.gameObject);
            }
        },
        { typeof(WinScreenNew), c =>
            {
                WinScreenNew w = (WinScreenNew)c;
                // The four stars are bare sprite objects; only their transforms are stored.
                w.star1 = Obj("star1", c, C<UISprite>()).transform;
                w.star2 = Obj("star2", c, C<UISprite>()).transform;
                w.star3 = Obj("star3", c, C<UISprite>()).transform;
                w.star4 = Obj("star4", c, C<UISprite>()).transform;
            }
        },
        { typeof(NewItemsPopup), c => ((NewItemsPopup)c).ButtonPanel = Obj("ButtonPanel", c, C<UISprite>()) },
        { typeof(NewItemKind), c => Add<UIPanel>(c.gameObject) },
        { typeof(DailyBonusPopup), c => ((DailyBonusPopup)c).Days = Many(7, i => Add<TextureStates>(Obj("Day" + i, c, C<UITexture>(), go => Obj("Label", go, C<UILabel>())),
            d => d.statesList = Many(2, s => new TextureColorState { state = (WidgetState)s, texture = Resources.Load<Texture2D>("Days/" + (WidgetState)s) }))) },
    };

    /// <summary>
    /// Shared by the atlas and the font, which must agree. An icon's index fixes its 32-pixel
    /// column in the atlas texture, and its name is both the sprite name and the bracketed font
    /// symbol.
    /// </summary>
    static readonly string[] Icons = { "gold", "ruby", "wood", "crystal", "life", "star", "gift", "vip", "level", "right" };

    /// <summary>
    /// Each entry passes Prefab a path and a builder lambda. The atlas and the font are registered
    /// before the XmlAtlas that loads them through Pf.
    /// </summary>
    static void InterfacePrefabs()
    {
        Prefab("ProjectConfig", () => Obj("ProjectConfig", (GameObject)null, C<ProjectConfig>()));
        // The font's symbols: the icons the game's texts name ("100 [gold]"), each a blank sprite of the atlas.
        Prefab("Prefabs/Atlas", () => Obj("Atlas", (GameObject)null, C<UIAtlas>(a =>
        {
            // The texture is 32 pixels per icon wide and 32 high: 10 icons make it 320×32, and
            // e.g. "crystal" (index 3) starts at x = 96.
            a.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored")) { mainTexture = new Texture2D(32 * Icons.Length, 32) };
            for (int i = 0; i < Icons.Length; i++)
                a.spriteList.Add(new UISpriteData { name = Icons[i], x = 32 * i, width = 32, height = 32 });
        })));
        Prefab("Prefabs/Font", () => Obj("Font", (GameObject)null, C<UIFont>(f =>
        {
            // Each symbol maps a bracketed sequence to the same-named sprite, e.g. "[gold]" to the
            // sprite "gold".
            foreach (string icon in Icons)
                f.symbols.Add(new BMSymbol { sequence = "[" + icon + "]", spriteName = icon });
        })));
        Prefab("Prefabs/XmlAtlas", () => Obj("XmlAtlas", (GameObject)null, C<XmlAtlas>(a =>
        {
            // If the loaded font has no material, the material is loaded from the same
            // "Fonts/Default" path.
            a.DefaultFont = Resources.Load<Font>("Fonts/Default");
            if (a.DefaultFont.material == null)
                a.DefaultFont.material = Resources.Load<Material>("Fonts/Default");
            // Both lists hold a single entry: the atlas and font prefabs registered just above.
            a.atlasListForBorders = new List<UIAtlas> { Pf<UIAtlas>("Prefabs/Atlas") };
            a.fontListForIcons = new List<UIFont> { Pf<UIFont>("Prefabs/Font") };
        })));
        // The one child named "Mesh" carries the TweenScale used for the level-up particles.
        Prefab("Prefabs/LevelUpParticles", () => Obj("LevelUpParticles", (GameObject)null, go => Obj("Mesh", go, C<TweenScale>())));
        Prefab("Prefabs/WinScreen", () => Obj("WinScreen", (GameObject)null, C<UIPanel>(), go =>
        {
            // These children are found by name: a MainMenu button, a label under StatsWindow and a
            // label under Logo.
            Obj("MainMenu", go, Button("MainMenu"));
            Obj("Label", Obj("StatsWindow", go), C<UILabel>());
            Obj("Text", Obj("Logo", go), C<UILabel>());
        }));
        Prefab("Prefabs/MergeDialog", () => Obj("MergeDialog", (GameObject)null, C<UIPanel>(), go =>
        {
            // Two captionless buttons with no click target.
            Obj("Button1", go, Button(""));
            Obj("Button2", go, Button(""));
        }));
        // The message text label sits under a "WindowBackground" child, which is added through the
        // popup's set action, before Wire runs.
        Prefab("Prefabs/MessageBox", () => Popup<IngamePopup>("MessageBox", p => Obj("Text", Kid(p, "WindowBackground"), C<UILabel>())));
        Prefab("Prefabs/StartLogo", () => Obj("StartLogo", (GameObject)null, C<UIPanel>(), go => Obj("MovingPanel", go, C<UITexture>())));
        // Every concrete subclass of IngamePopup in the game's assembly is registered under
        // "Popups/<class name>", built by Made.
        foreach (Type type in typeof(IngamePopup).Assembly.GetTypes())
            if (type.IsSubclassOf(typeof(IngamePopup)) && !type.IsAbstract)
            {
                // Each builder captures its own type, so every registered path builds the popup it
                // names.
                Type popup = type;
                Prefab("Popups/" + popup.Name, () => Made(popup));
            }
    }

    // A popup: its panel and the popup component, then what the caller adds.
    static GameObject Popup<T>(string name, Action<T> set = null) where T : IngamePopup
    {
        // The panel comes first, so a popup component finds it already on its object.
        GameObject go = Obj(name, (GameObject)null, C<UIPanel>());
        // The caller's set action runs inside Add, before Wire, so anything it assigns counts as
        // filled and is left alone by the default wiring.
        Wire(Add<T>(go, set));
        return go;
    }

    // An object made for one component type: a popup gets its panel, a button its label, anything
    // else a collider (what is instantiated from code is mostly clicked); then the type's extra
    // settings and the default wiring.
    static GameObject Made(Type type)
    {
        // The enclosing list is saved and replaced with an empty one. Components being wired when
        // Made is called are then not taken as enclosing this object, and the list is restored
        // afterwards.
        List<Component> outer = making;
        making = new List<Component>();
        GameObject go = Obj(type.Name, (GameObject)null);
        if (typeof(IngamePopup).IsAssignableFrom(type))
            Add<UIPanel>(go);
        // Button adds the UIButton itself, so for button types the GetComponent below returns that
        // one instead of adding a second.
        if (typeof(UIButton).IsAssignableFrom(type))
            Button("")(go);
        else if (!typeof(IngamePopup).IsAssignableFrom(type))
            Add<BoxCollider>(go);
        // A concrete popup or button type already added above is reused; any other type is added
        // here, then wired.
        Wire(go.GetComponent(type) ?? go.AddComponent(type));
        making = outer;
        return go;
    }

    // The components being wired, outermost first: a field of one of their types refers back to it.
    static List<Component> making = new List<Component>();

    // The editor's wiring of a component's empty fields: a button for a UIButton field, a scroll
    // view on a panel with its scroll bar, a drag area with its collider, a child with a collider
    // (most are buttons) for a GameObject field, a prefab of its own for a "...Prefab" component
    // field (each button template its own) or a "<Type>Prefab" GameObject field, the enclosing
    // component for a field of its type, a wired child for a field of one of the game's own
    // component types; the engine fills the others (NGUI's and the engine's) with children.
    static void Wire(Component c)
    {
        Action<Component> more;
        // Extras run for the component's type and each base type up to MonoBehaviour, most derived
        // first. A subclass therefore also gets its bases' extras. They run before the field loop
        // so the fields they set are skipped.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            if (extra.TryGetValue(t, out more))
                more(c);
        // The component is pushed as enclosing while its fields are wired, and popped at the end.
        // Children wired recursively can then receive it, or any outer component, through Making.
        making.Add(c);
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Only fields a Unity inspector would serialise are filled: public ones or those
            // marked SerializeField, and not NonSerialized or readonly. Fields already holding a
            // reference, including one from None, are skipped.
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) != null)
                continue;
            Type ft = f.FieldType;
            // The suffix test ignores case, so "enemyprefab" counts too. The substring drops the
            // six characters of "Prefab", turning "EnemyPrefab" into "Enemy" for Script to
            // resolve.
            bool prefab = f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase);
            Type named = prefab && ft == typeof(GameObject) ? Script(f.Name.Substring(0, f.Name.Length - 6)) : null;
            // Since the component is already in making, a field of its own type would otherwise
            // get the component itself; such fields stay empty instead.
            if (ft.IsAssignableFrom(c.GetType()))
                continue;
            // A field whose type matches an enclosing component gets the innermost such component.
            // A "...Prefab" field of that type gets an empty None instead.
            if (typeof(Component).IsAssignableFrom(ft) && Making(ft) != null)
                f.SetValue(c, prefab ? None(ft) : Making(ft));
            else if (prefab && ft == typeof(UIButton))
                f.SetValue(c, Resources.Load(ButtonPrefab(c.GetType().Name + "/" + f.Name), ft));
            else if (prefab && typeof(Component).IsAssignableFrom(ft))
                f.SetValue(c, Resources.Load(PrefabPath(ft), ft));
            else if (named != null && typeof(MonoBehaviour).IsAssignableFrom(named) && Making(named) == null)
                f.SetValue(c, Resources.Load(PrefabPath(named), typeof(GameObject)));
            else if (ft == typeof(UIButton))
                f.SetValue(c, Obj(f.Name, c, Button("")).GetComponent<UIButton>());
            else if (ft == typeof(UIScrollView))
                f.SetValue(c, Add<UIScrollView>(Obj(f.Name, c, C<UIPanel>()), v => v.verticalScrollBar = Add<UIScrollBar>(Obj("ScrollBar", v))));
            else if (ft == typeof(UIDragScrollView))
                f.SetValue(c, Add<UIDragScrollView>(Obj(f.Name, c, C<BoxCollider>())));
            else if (ft.IsArray)
                f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(c, Activator.CreateInstance(ft));
            else if (ft == typeof(GameObject) && !prefab)
                f.SetValue(c, Obj(f.Name, c, C<BoxCollider>()));
            else if (ft == typeof(Transform))
                f.SetValue(c, Obj(f.Name, c).transform);
            else if (typeof(MonoBehaviour).IsAssignableFrom(ft) && !ft.IsAbstract && !prefab && GameType(ft))
            {
                // A popup-typed child gets a panel first, as Made does.
                GameObject kid = Obj(f.Name, c);
                if (typeof(IngamePopup).IsAssignableFrom(ft))
                    Add<UIPanel>(kid);
                Component child = kid.AddComponent(ft);
                // The field is set before the child is wired, and the child finds this component
                // in making for fields of its type.
                f.SetValue(c, child);
                Wire(child);
            }
        }
        // Popping the component keeps it from being offered as enclosing to sibling fields wired
        // later.
        making.Remove(c);
    }

    /// <summary>
    /// The innermost enclosing component assignable to the type, or null. E.g. with making = [popup
    /// P, screen S], a field typed as P's class gets P.
    /// </summary>
    static Component Making(Type type)
    {
        return making.FindLast(m => type.IsInstanceOfType(m));
    }

    // One of the game's own classes, not NGUI's (UI*, Tween*, TypewriterEffect, Localization).
    static bool GameType(Type t)
    {
        // Names starting "UI" followed by an uppercase letter (e.g. "UIButton") are excluded, as
        // are Tween* names, TypewriterEffect and Localization subclasses; types from other
        // assemblies are excluded too.
        string n = t.Name;
        return t.Assembly == typeof(IngamePopup).Assembly && !(n.Length > 2 && n.StartsWith("UI") && char.IsUpper(n[2])) && !n.StartsWith("Tween")
            && n != "TypewriterEffect" && !typeof(Localization).IsAssignableFrom(t);
    }

    // A button template of one field of one type (the code shows and hides its template).
    static string ButtonPrefab(string name)
    {
        // The path is "Prefabs/<component type>/<field>", so two fields, even of one type, never
        // share a template; each is registered once per Register.
        string path = "Prefabs/" + name;
        if (!registered.Contains(path))
            Prefab(path, () => Obj("Button", (GameObject)null, Button("")));
        return path;
    }

    // The prefab of a component type, made and registered on first use.
    static string PrefabPath(Type type)
    {
        // Popup types get "Popups/<name>", the same path InterfacePrefabs registers for them, so
        // the registered check finds them. Other types get "Prefabs/<name>" on first use.
        string path = (typeof(IngamePopup).IsAssignableFrom(type) ? "Popups/" : "Prefabs/") + type.Name;
        if (!registered.Contains(path))
            Prefab(path, () => Made(type));
        return path;
    }

    static ArtifactItemSlot ItemSlot(Component parent, string name, ArtifactSlot slot)
    {
        // The slot kind is set inside Add, before Wire, and the object carries a collider so it
        // can be clicked.
        ArtifactItemSlot item = Add<ArtifactItemSlot>(Obj(name, parent, C<BoxCollider>()), s => s.artifactSlot = slot);
        Wire(item);
        return item;
    }

    // A difficulty choice: its caption, check mark, reward and one-time reward labels.
    static Transform Difficulty(Component popup, string key)
    {
        // Two children are named "RewardLabel": one directly under the choice, one under its
        // "OneTimeButton".
        GameObject go = Obj(key, popup, C<BoxCollider>(), C<UISprite>());
        Obj("Label", go, Label(key));
        Obj("Check", go, C<UISprite>());
        Obj("RewardLabel", go, C<UILabel>());
        Obj("RewardLabel", Obj("OneTimeButton", go), C<UILabel>());
        return go.transform;
    }

    /// <summary>
    /// Calls make with each index from 0 to count − 1 in order; a count of 0 gives an empty list.
    /// </summary>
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
        return (T)None(typeof(T));
    }

    static Component None(Type type)
    {
        // The component is added and then destroyed together with its object, and the destroyed
        // reference is returned. It is a non-null object reference, so Wire's GetValue check
        // treats the field as filled.
        GameObject go = new GameObject("None");
        Component c = go.AddComponent(type);
        UnityEngine.Object.DestroyImmediate(c);
        UnityEngine.Object.DestroyImmediate(go);
        return c;
    }

    // A label showing a localisation key's text.
    static Action<GameObject> Label(string key)
    {
        return go =>
        {
            // The key itself becomes the label's text; UILocalize is added after the label on the
            // same object.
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
            // The collider is a fixed 200×40×1 box, whatever the caption.
            Add<BoxCollider>(go, c => c.size = new Vector3(200f, 40f, 1f));
            Add<UIButton>(go, b =>
            {
                // The button tweens its own object.
                b.tweenTarget = go;
                // A click handler is added only when a method name is given; it calls that method
                // on the target.
                if (method != null)
                    b.onClick.Add(new EventDelegate(target, method));
            });
            // Every button gets a "Label" child, even with an empty caption; Add reuses any
            // component the object already has.
            Obj("Label", go, Label(caption));
        };
    }
}
