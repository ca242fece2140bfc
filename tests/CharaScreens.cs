using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the chara area's screens as their prefabs would: an object with the screen's component,
/// and for each empty serialized field of a UI type (GameObject, Text, Image, Button, TransitionButton ...)
/// a child object holding it.
/// </summary>
public static class CharaScreens
{
    /// <summary>Logs in as the sample user and waits for the home screen.</summary>
    public static void BootToHome(GameHarness game)
    {
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{\"image1\":\"Item/item_coin\"},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        // Home is shown once its transition ends; TransitionManager drops a transition asked for before that.
        if (!game.RunUntil(() => GameObject.Find("Home") != null && !TransitionManager.Instance.IsTransitioning)) throw new InvalidOperationException("no home screen");
        // The header's user data, as the home screen fetches it.
        bool done = false;
        Request().GetUserData(() => done = true, e => { throw new InvalidOperationException(e); });
        game.RunUntil(() => done);
    }

    public static ServerRequest Request()
    {
        return ServerConnectionManager.Instance.GetComponent<ServerRequest>();
    }

    public static T Build<T>(string name, Transform parent = null, Action<T> before = null) where T : Component
    {
        GameObject go = EngineHost.CreateUIObject(name, parent);
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        Fill(screen);
        if (before != null) before(screen);
        go.SetActive(true);
        return screen;
    }

    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) : f.GetCustomAttribute<SerializeField>() != null;
                if (!serialized || f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(c, EngineHost.CreateUIObject(f.Name, c.transform));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                    && ((f.FieldType.Namespace ?? "").StartsWith("UnityEngine") || f.FieldType.Namespace == "TMPro" || f.FieldType == typeof(TransitionButton)))
                {
                    GameObject child = EngineHost.CreateUIObject(f.Name, c.transform);
                    f.SetValue(c, f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform) ? (object)child.transform : child.AddComponent(f.FieldType));
                }
            }
        }
    }

    /// <summary>A CommonScroll as the list prefabs hold it: a content with a vertical layout between two spacers.</summary>
    public static void Scroll(CommonScroll scroll)
    {
        GameObject content = EngineHost.CreateUIObject("Content", scroll.transform);
        content.AddComponent<VerticalLayoutGroup>();
        LayoutElement top = EngineHost.CreateUIObject("TopSpace", content.transform).AddComponent<LayoutElement>();
        LayoutElement bottom = EngineHost.CreateUIObject("BottomSpace", content.transform).AddComponent<LayoutElement>();
        EngineHost.SetField(scroll, "contentRectTransform", content.GetComponent<RectTransform>());
        EngineHost.SetField(scroll, "topSpaceElement", top);
        EngineHost.SetField(scroll, "bottomSpaceElement", bottom);
    }

    /// <summary>The points of a status chart (its mesh's vertices after the centre), to a tenth.</summary>
    public static (double, double)[] ChartPoints(MeshFilter chart)
    {
        return chart.mesh.vertices.Skip(1).Select(v => (Math.Round(v.x, 1), Math.Round(v.y, 1))).ToArray();
    }

    /// <summary>Registers a prefab at path with the given components, their UI fields filled.</summary>
    public static GameObject Prefab(string path, params Type[] components)
    {
        GameObject prefab = EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1), new[] { typeof(RectTransform) }.Concat(components).ToArray());
        foreach (Type t in components) Fill(prefab.GetComponent(t));
        EngineHost.RegisterAsset(path, prefab);
        return prefab;
    }

    /// <summary>Adds children along "a/b/c" under root, the last holding component type t (if any).</summary>
    public static GameObject Child(Transform root, string path, Type t = null)
    {
        Transform parent = root;
        foreach (string name in path.Split('/'))
            parent = parent.Find(name) ?? EngineHost.CreateUIObject(name, parent).transform;
        if (t != null && parent.GetComponent(t) == null) parent.gameObject.AddComponent(t);
        return parent.gameObject;
    }

    /// <summary>
    /// A deck screen at path (the party's, or a quest's standby window with more components): three
    /// DeckList prefabs on the strip under it, a pager and a page title. Each slot's chara and dice
    /// buttons record their window for the screen they open; the chara button opens the chara select.
    /// </summary>
    public static GameObject DeckPrefabs(string path, eShowDeckType type, string stripPath, params Type[] more)
    {
        GameObject deck = Prefab("SamplePanels/Main/Party/Window/DeckList");
        for (int i = 1; i <= 3; i++)
        {
            Transform slot = Child(deck.transform, "DeckBase" + i).transform;
            GameObject chara = Child(slot, "CharaButton", typeof(Button));
            Child(slot, "DiceButton", typeof(Button)).AddComponent<RegistTransitionSource>().nextWindowType = eTransitionSource.ChangeDice;
            chara.AddComponent<RegistTransitionSource>().nextWindowType = eTransitionSource.SingleCharaSelect;
            TransitionButton open = chara.AddComponent<TransitionButton>();
            open.PathList = new System.Collections.Generic.List<string> { "", "", "" };
            EngineHost.SetField(chara.AddComponent<SelectDeckChara>(), "transitionButton", open);
            foreach (string text in new[] { "CharaButton/CharaIdParam", "CharaButton/CharaLevelParam", "CharaButton/DeckBaseNum", "DiceButton/DiceLevelParam", "DiceButton/DiceLevelText", "DiceButton/DiceIdParam" })
                Child(slot, text, typeof(Text));
            foreach (string image in new[] { "CharaButton/ImageMask/CharaImage", "CharaButton/JobImage", "CharaButton/Flame", "DiceButton/ImageMask/DiceImage", "DiceButton/Flame" })
                Child(slot, image, typeof(Image));
            Child(slot, "CharaButton/ImageMask/BackPattern");
        }
        Child(Prefab("SamplePanels/Main/Party/Window/PagerDot").transform, "PagerOn");
        GameObject screen = Prefab(path, new[] { typeof(GetDeckData), typeof(DispDeckData), typeof(TouchEvent), typeof(ShiftDeckList) }.Concat(more).ToArray());
        GameObject strip = Child(screen.transform, stripPath);
        Child(screen.transform, "Pager");
        Child(screen.transform, "ButtonBlocker");
        Child(screen.transform, "PageTitle/Text", typeof(Text));
        EngineHost.SetField(screen.GetComponent<ShiftDeckList>(), "DeckList", strip);
        screen.GetComponent<DispDeckData>().type = type;
        EngineHost.SetField(screen.GetComponent<DispDeckData>(), "shiftDeckList", screen.GetComponent<ShiftDeckList>());
        return screen;
    }

    /// <summary>Opens the panel at path through the game's TransitionManager, as a button set to OpenPopup does.</summary>
    public static void Open(string path)
    {
        TransitionButton button = EngineHost.CreateUIObject("Opener").AddComponent<TransitionButton>();
        button.Path = path;
        button.TransitionMode = TransitionMode.OpenPopup;
        button.DoTransition();
    }

    public static void Click(GameObject button)
    {
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }

    public static bool Exists(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
    }
}
