using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the main scene holds, built as Unity would load it: the objects ResourceManager.SetMainScene
/// names, with the project's components on them as far as they are in the build, and the tagged
/// objects the scripts look up. Serialized fields get the values the scene would give them.
/// </summary>
public static class MainScene
{
    public const string Name = "Main";

    /// <summary>The GameController's pathArray: [0] home (known uid), [1] no uid, [2] tutorial prefab, [3] daily bonus.</summary>
    public static readonly string[] GameControllerPaths =
    {
        "SamplePanels/Main/Home/Window/Home",
        "SamplePanels/Main/Home/Window/Home",
        "SamplePanels/Tutorial/TutorialControl",
        "SamplePanels/Main/Home/Popup/DailyBonusPopup",
    };

    /// <summary>The popup the ConnectionManager's TransitionButton opens when a request fails.</summary>
    public const string ConnectionErrorPopup = "SamplePanels/Common/Popup/ConnectionErrorPopup";

    /// <summary>Registers the scene with the engine; loading it builds the objects. serverUrl points the game at the server.</summary>
    public static void Register(string serverUrl, string webUrl)
    {
        EngineHost.RegisterScene(Name, () => Build(serverUrl, webUrl));
    }

    public static void Load()
    {
        SceneManager.LoadScene(Name);
    }

    private static void Build(string serverUrl, string webUrl)
    {
        Create("Easytouch", "HedgehogTeam.EasyTouch.EasyTouch");
        Create("EventSystem", "UnityEngine.EventSystems.EventSystem");
        Create("Directional light");
        Create("GUICamera", "UnityEngine.Camera");
        Create("ResourceManager", "ResourceManager");
        Create("ClientPrefs", "ClientPrefs");
        GameObject data = Create("DataContainer", "DataContainer", "SetData", "CharaListSorter", "DiceListSorter", "FriendListSorter", "HelperListSorter");
        data.tag = "DataContainer";

        GameObject audio = Create("AudioManager");
        Component audioManager = Add(audio, "AudioManager");
        if (audioManager != null)
        {
            EngineHost.SetField(audioManager, "bgmSource", Add(Create("BGM", audio.transform), "UnityEngine.AudioSource"));
            EngineHost.SetField(audioManager, "seSourceList", Sources(audio.transform, "SE", 4));
            EngineHost.SetField(audioManager, "voiceSourceList", Sources(audio.transform, "Voice", 2));
            EngineHost.SetField(audioManager, "mixer", Resources.Load("Audio/Mixer", Type.GetType("UnityEngine.Audio.AudioMixer, Game") ?? typeof(UnityEngine.Object)));
        }

        GameObject controller = Create("GameController", "GameManager", "TransitionButton", "GameController", "AppPauseManager");
        controller.tag = "GameController";
        Set(controller, "GameManager", "serverURLSetting", serverUrl);
        Set(controller, "GameManager", "webViewURLSetting", webUrl);
        Set(controller, "GameController", "pathArray", (string[])GameControllerPaths.Clone());
        SetTransitionMode(controller, "OpenPopup");

        GameObject photon = Create("PhotonController", "NetworkConnector", "CommonPopupController", "PhotonController");
        photon.tag = "PhotonController";

        GameObject connection = Create("ConnectionManager", "ServerConnectionManager", "ServerRequest", "TransitionButton");
        connection.tag = "ConnectionManager";
        Set(connection, "TransitionButton", "path", ConnectionErrorPopup);
        SetTransitionMode(connection, "OpenPopup");

        Create("TransitionManager", "TransitionManager");
        GameObject source = Create("TransitionSourceManager", "TransitionSource");
        source.tag = "TransitionSourceManager";
        SetSourcePaths(source);

        // The canvas and the tagged objects the scripts look up.
        GameObject canvas = EngineHost.CreateUIObject("MainCanvas");
        canvas.tag = "MainCanvas";
        Add(canvas, "UnityEngine.Canvas");
        Tagged("PanelRoot", canvas.transform);
        // No Footer, Header or UserParam here: they are the panels SamplePanels/Main/Footer and
        // SamplePanels/Main/Header (tagged Header, its child UserParam), loaded into PanelRoot.
        GameObject subCanvas = Tagged("SubCanvas", canvas.transform);
        Add(subCanvas, "UnityEngine.Canvas");
        // Scripts look it up as SubCanvas/SubPanelRoot; the tutorial goes right after it.
        Tagged("SubPanelRoot", subCanvas.transform);

        GameObject blocker = Tagged("ButtonBlocker", canvas.transform);
        Component buttonBlocker = Add(blocker, "ButtonBlocker");
        if (buttonBlocker != null) EngineHost.SetField(buttonBlocker, "blockObject", EngineHost.CreateUIObject("Block", blocker.transform));

        GameObject loading = Tagged("LoadingPanel", canvas.transform);
        Component loadingPanel = Add(loading, "LoadingPanelController");
        if (loadingPanel != null)
        {
            GameObject icon = EngineHost.CreateUIObject("LoadingIcon", loading.transform);
            GameObject background = EngineHost.CreateUIObject("Background", loading.transform);
            icon.SetActive(false);
            background.SetActive(false);
            EngineHost.SetField(loadingPanel, "loadingIcon", icon);
            EngineHost.SetField(loadingPanel, "background", background);
        }
    }

    /// <summary>
    /// The panels that open each window the scripts record as a source or return to, as the
    /// TransitionSource's sourcePathList holds them. The last entry of Quest and MultiQuest is the
    /// quest top that TransitionSource.QuestTransition rewrites.
    /// </summary>
    private static readonly (string window, string path)[] SourcePaths =
    {
        ("Quest", "SamplePanels/Main/Quest/Window/Quest"),
        ("MultiQuest", "SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest"),
        ("MultiPlayStandby", "SamplePanels/Main/Quest/NormalQuest/Window/MultiPlayStandby"),
        ("HelperSelect", "SamplePanels/Main/Quest/NormalQuest/Window/HelperSelect"),
        ("SingleCharaSelect", "SamplePanels/Main/Party/Window/CharaSelect"),
        ("ChangeDice", "SamplePanels/Main/Party/Window/ChangeDice"),
    };

    private static void SetSourcePaths(GameObject go)
    {
        Component c = go.GetComponent("TransitionSource");
        Type sourcePath = typeof(GameObject).Assembly.GetType("TransitionSource+SourcePath");
        if (c == null || sourcePath == null) return;
        System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(sourcePath));
        foreach ((string window, string path) in SourcePaths)
        {
            object entry = Activator.CreateInstance(sourcePath);
            EngineHost.SetField(entry, "windowType", Enum.Parse(typeof(GameObject).Assembly.GetType("eTransitionSource"), window));
            EngineHost.SetField(entry, "pathList", new System.Collections.Generic.List<string> { "SamplePanels/Main/Footer", "SamplePanels/Main/Header", path });
            list.Add(entry);
        }
        EngineHost.SetField(c, "sourcePathList", list);
    }

    /// <summary>The AudioManager's SE or voice sources, one child object each.</summary>
    private static AudioSource[] Sources(Transform parent, string name, int count)
    {
        AudioSource[] sources = new AudioSource[count];
        for (int i = 0; i < count; i++) sources[i] = Create(name + (i + 1).ToString("00"), parent).AddComponent<AudioSource>();
        return sources;
    }

    private static GameObject Tagged(string name, Transform parent)
    {
        GameObject go = EngineHost.CreateUIObject(name, parent);
        go.tag = name;
        return go;
    }

    private static GameObject Create(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An object with the named components, each added only if its class is in the build.</summary>
    private static GameObject Create(string name, params string[] components)
    {
        GameObject go = new GameObject(name);
        foreach (string component in components) Add(go, component);
        return go;
    }

    private static Component Add(GameObject go, string typeName)
    {
        Type type = typeof(GameObject).Assembly.GetType(typeName);
        if (type == null)
        {
            Debug.Log("MainScene: " + typeName + " is not in the build; " + go.name + " goes without it");
            return null;
        }
        return go.AddComponent(type);
    }

    private static void Set(GameObject go, string component, string field, object value)
    {
        Component c = go.GetComponent(component);
        if (c != null) EngineHost.SetField(c, field, value);
    }

    private static void SetTransitionMode(GameObject go, string mode)
    {
        Component c = go.GetComponent("TransitionButton");
        if (c == null) return;
        Type modeType = typeof(GameObject).Assembly.GetType("TransitionMode");
        EngineHost.SetField(c, "transitionMode", Enum.Parse(modeType, mode));
    }
}
