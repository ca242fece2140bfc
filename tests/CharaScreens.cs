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
