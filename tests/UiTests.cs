/*
 * Runs xUnit tests that drive the game's UI through a GameHarness and EngineHost. The tests cover
 * screen and popup transitions, the header and home screen, options and audio, the common popup,
 * and pause and resume. Helpers build prefab objects in code, register them under resource paths,
 * and wire their buttons. Each test sets server answers and registers the assets it needs before
 * the step that loads them. It then clicks buttons or calls TransitionManager and AudioManager
 * directly, and runs frames with RunUntil until transitions end. Assertions read the scene
 * hierarchy, audio sources, mixer values and EngineHost.Exceptions, and each test owns its harness
 * inside a using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The ui area's jobs: transitions, header and home, options, audio, common popup, pause.</summary>
public class UiTests
{
    /// <summary>
    /// Resource path of the sample popup. Prefab names the object after the last path segment, so
    /// tests look it up with Find("SamplePopup").
    /// </summary>
    private const string PopupPath = "SamplePanels/Test/Popup/SamplePopup";

    // ---- start and objects --------------------------------------------------------------------

    /// <summary>Boots a returning player without the daily bonus and waits until the home screen is open.</summary>
    private static void BootToHome(GameHarness game)
    {
        // The answer and all three prefs are set before game.Boot(), so they are already in place
        // when the boot runs. The acquired flag is the string "false", not a JSON boolean.
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{\"image1\":\"Item/item_coin\"},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        PlayerPrefs.SetInt(ConstantValue.Common.TakeOverFlg, 1);
        game.Boot();
        // Waits on both conditions because Home can already exist while its opening transition is
        // still running. RunUntil's result is asserted, so a timeout fails the test here instead
        // of later.
        Assert.True(game.RunUntil(() => Find("Home") != null && !TransitionManager.Instance.IsTransitioning));
    }

    /// <summary>
    /// Scans every Transform found by FindObjectsOfType and returns the first GameObject with
    /// exactly this name, or null. That Unity call skips inactive objects, so an inactive or
    /// removed panel also gives null. With duplicate names, which one comes back is not fixed.
    /// </summary>
    private static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    /// <summary>
    /// Calls the Button's OnPointerClick directly with a fresh PointerEventData, whose button
    /// defaults to left. No raycast takes place, so an active ButtonBlocker does not stop this
    /// click. Only the Button's own active and interactable checks apply.
    /// </summary>
    private static void Click(GameObject go)
    {
        go.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>
    /// The object is named after the part after the last '/': "SamplePanels/Test/Popup/SamplePopup"
    /// gives "SamplePopup". For a path with no '/', LastIndexOf returns -1 and +1 makes 0, so the
    /// whole path is used. RectTransform always comes first, and the object is put on the UI layer.
    /// </summary>
    private static GameObject Prefab(string path, params Type[] components)
    {
        GameObject go = EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1), new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.layer = LayerMask.NameToLayer("UI");
        return go;
    }

    /// <summary>
    /// Creates a UI child under parent and adds the given components in order.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = EngineHost.CreateUIObject(name, parent.transform);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>Sets each named serialized field of component to a new child holding T.</summary>
    private static void Fields<T>(Component component, params string[] names) where T : Component
    {
        // Each child is named after its field, so tests can reach it later with
        // transform.Find(fieldName), for example "mainText" or "marginTop".
        foreach (string name in names) EngineHost.SetField(component, name, Child(component.gameObject, name, typeof(T)).GetComponent<T>());
    }

    /// <summary>
    /// Reuses a TransitionButton already on the object, otherwise adds one. Only transitionMode is
    /// always written. Path, closePopup and pathList are set only when given, so leaving them out
    /// keeps whatever the component held before. The pathList array is turned into a List before it
    /// is stored.
    /// </summary>
    private static TransitionButton Transition(GameObject go, TransitionMode mode, string path = null, GameObject close = null, params string[] pathList)
    {
        TransitionButton button = go.GetComponent<TransitionButton>() ?? go.AddComponent<TransitionButton>();
        EngineHost.SetField(button, "transitionMode", mode);
        if (path != null) EngineHost.SetField(button, "path", path);
        if (close != null) EngineHost.SetField(button, "closePopup", close);
        if (pathList.Length > 0) EngineHost.SetField(button, "pathList", pathList.ToList());
        return button;
    }

    private static GameObject TransitionButtonObject(GameObject parent, string name, TransitionMode mode, string path = null, GameObject close = null, params string[] pathList)
    {
        GameObject go = Child(parent, name, typeof(Button));
        Transition(go, mode, path, close, pathList);
        return go;
    }

    /// <summary>Clicks a button whose onClick runs its TransitionButton, as the prefab's (persistent) onClick entry does.</summary>
    private static void ClickTransition(GameObject go)
    {
        // Clears runtime listeners first, so clicking the same object twice does not run
        // DoTransition twice. RemoveAllListeners leaves persistent listeners in place.
        Button button = go.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(go.GetComponent<TransitionButton>().DoTransition);
        Click(go);
    }

    /// <summary>A popup with an opening animation and a close button that closes it.</summary>
    private static void RegisterPopup(string path)
    {
        // The Window child carries the Animation and TransitionAnimation components. The Close
        // button's closePopup points at the popup root itself. The popup is registered under its
        // path, so a later open request for that path can load it.
        GameObject popup = Prefab(path);
        Child(popup, "Window", typeof(Animation), typeof(TransitionAnimation));
        TransitionButtonObject(popup, "Close", TransitionMode.ClosePopup, close: popup);
        EngineHost.RegisterAsset(path, popup);
    }

    private static bool Blocked()
    {
        // Reads activeSelf of the "Block" child under the object tagged ButtonBlocker. It does not
        // use activeInHierarchy.
        return GameObject.FindWithTag("ButtonBlocker").transform.Find("Block").gameObject.activeSelf;
    }

    // ---- transitions ----------------------------------------------------------------------------

    [Fact]
    public void TransitionButtonOpensAndClosesAPopupBlockingInputWhileItRuns()
    {
        // Each test uses its own harness, and the using block disposes it when the test ends,
        // whether it passes or fails.
        using (GameHarness game = new GameHarness())
        {
            // Registered before the click that loads it.
            RegisterPopup(PopupPath);
            BootToHome(game);
            GameObject open = TransitionButtonObject(GameObject.FindWithTag("PanelRoot"), "Open", TransitionMode.OpenPopup, PopupPath);

            // No frame runs between the click and the next three asserts. So IsTransitioning, the
            // active blocker and the cleared CloseNotification all hold in the same frame as the
            // click.
            ClickTransition(open);
            Assert.True(TransitionManager.Instance.IsTransitioning);
            Assert.True(Blocked());
            Assert.False(TransitionManager.Instance.CloseNotification);
            GameObject popup = Find("SamplePopup");
            // The popup opens under the PanelRoot-tagged object that the open button was placed
            // under.
            Assert.Same(GameObject.FindWithTag("PanelRoot").transform, popup.transform.parent);
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));
            Assert.False(Blocked());

            // Closing goes through the Close child that RegisterPopup created, with mode
            // ClosePopup and closePopup set to the popup.
            ClickTransition(popup.transform.Find("Close").gameObject);
            Assert.True(Blocked());
            Assert.True(game.RunUntil(() => TransitionManager.Instance.CloseNotification));
            // If the popup is removed with Object.Destroy, it stays findable until the frame ends.
            // So one more frame runs before Find is checked.
            EngineHost.RunFrames(1);
            Assert.Null(Find("SamplePopup"));
            Assert.False(Blocked());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void ScreenTransitionKeepsAPanelStillListedClosesTheRestAndDropsARequestWhileRunning()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // A, B and C are all built by RegisterPopup, so each has an animated Window and a
            // Close button. Only the last segment of the path becomes the object name.
            foreach (string name in new[] { "A", "B", "C" }) RegisterPopup("SamplePanels/Test/Window/" + name);
            TransitionManager manager = TransitionManager.Instance;
            GameObject from = GameObject.FindWithTag("PanelRoot");
            // Both StartTransition calls pass PanelRoot as the from object.
            manager.StartTransition(new List<string> { "SamplePanels/Test/Window/A", "SamplePanels/Test/Window/B" }, from);
            Assert.True(game.RunUntil(() => !manager.IsTransitioning));
            // The reference is kept so Assert.Same can later show that B was kept rather than
            // opened again.
            GameObject b = Find("B");

            manager.StartTransition(new List<string> { "SamplePanels/Test/Window/B", "SamplePanels/Test/Window/C" }, from);
            // Made in the same frame as the StartTransition just above, while IsTransitioning is
            // still true.
            manager.OpenPopup(PopupPath, from);
            Assert.True(game.RunUntil(() => !manager.IsTransitioning));
            EngineHost.RunFrames(1);

            // A is no longer listed and is gone. B is the same instance as before. C is newly
            // opened.
            Assert.Null(Find("A"));
            Assert.Same(b, Find("B"));
            Assert.NotNull(Find("C"));
            Assert.Null(Find("SamplePopup"));
            Assert.False(Blocked());

            // A popup whose button closes it and goes to a part of the current screen: the popup
            // closes, and so does the panel no longer listed.
            GameObject menu = Prefab("SamplePanels/Test/Popup/Menu");
            // The ToC button's closePopup is the menu itself, and its pathList holds only C. So B,
            // which is open but not listed, is expected to close together with the menu.
            TransitionButtonObject(menu, "ToC", TransitionMode.ClosePopupAndTransition, null, menu, "SamplePanels/Test/Window/C");
            EngineHost.RegisterAsset("SamplePanels/Test/Popup/Menu", menu);
            ClickTransition(TransitionButtonObject(from, "OpenMenu", TransitionMode.OpenPopup, "SamplePanels/Test/Popup/Menu"));
            Assert.True(game.RunUntil(() => Find("Menu") != null && !manager.IsTransitioning));
            // The reference to C is kept to show it survives the second transition unchanged.
            GameObject c = Find("C");

            ClickTransition(Find("Menu").transform.Find("ToC").gameObject);
            Assert.True(game.RunUntil(() => !manager.IsTransitioning));
            EngineHost.RunFrames(1);

            Assert.Null(Find("Menu"));
            Assert.Null(Find("B"));
            // C stays the same instance because it was already open and is still listed.
            Assert.Same(c, Find("C"));
            Assert.False(Blocked());
        }
    }

    [Fact]
    public void UserDataErrorReleasesTheTransitionAndOpensTheConnectionErrorPopup()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Registered under MainScene.ConnectionErrorPopup. Find looks it up by the last
            // segment of that path, because Prefab names it that way.
            RegisterPopup(MainScene.ConnectionErrorPopup);
            // The users/get answer carries error_code "500", which is what drives the header's
            // load into the error path.
            game.SetAnswer("users/get", "{\"error_code\":\"500\"}");

            HeaderPanel.Open(game);

            Assert.True(game.RunUntil(() => Find("ConnectionErrorPopup") != null));
            // After the failure, the rank text is empty and the loading icon is inactive. Both are
            // checked as soon as the error popup exists.
            Assert.Equal("", HeaderPanel.Text("textRank"));
            Assert.False(GameObject.FindWithTag("LoadingPanel").transform.Find("LoadingIcon").gameObject.activeSelf);
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));

            // The user closes the error popup and goes to another screen: it opens, and the header
            // of the failed transition is gone.
            ClickTransition(Find("ConnectionErrorPopup").transform.Find("Close").gameObject);
            // Waits for the popup to be gone and the close transition to end before starting the
            // next transition.
            Assert.True(game.RunUntil(() => Find("ConnectionErrorPopup") == null && !TransitionManager.Instance.IsTransitioning));
            RegisterPopup("SamplePanels/Test/Window/A");
            // Mode Transition with a pathList holding only A. The path argument is left null.
            ClickTransition(TransitionButtonObject(GameObject.FindWithTag("PanelRoot"), "ToA", TransitionMode.Transition, null, null, "SamplePanels/Test/Window/A"));
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));
            EngineHost.RunFrames(1);

            // Header is not in the new pathList, so it must not be left behind from the failed
            // transition.
            Assert.Null(Find("Header"));
            GameObject a = Find("A");
            Assert.Same(GameObject.FindWithTag("PanelRoot").transform, a.transform.parent);
            Assert.True(a.activeInHierarchy);
            Animation opened = a.GetComponentInChildren<Animation>();
            // A speed of 1 on the window's clip shows the open animation ran forward.
            Assert.Equal(1f, opened[opened.clip.name].speed);   // its open animation was played, not left at its first frame
            Assert.False(Blocked());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- header and home ------------------------------------------------------------------------

    private static long Now()
    {
        // Whole seconds from ConstantValue.Common.UTCDate to now in UTC. The cast truncates, so
        // the value can trail the real time by up to one second.
        return (long)DateTime.UtcNow.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
    }

    /// <summary>
    /// Builds a users/get answer with every value as a string. Only stamina, until_reset_stamina
    /// and reset_stamina_time vary, and max_stamina stays 25. For example, exp 420 between current
    /// 350 and next 500 is 70 of 150, and the test below expects "46" for it.
    /// </summary>
    private static string UserAnswer(int stamina, int untilReset, long resetTime)
    {
        return "{\"user\":{\"name\":\"Tester\",\"rank\":\"7\",\"coin\":\"0\",\"sapphire\":\"30\",\"ability_stone\":\"150\",\"stamina\":\"" + stamina
            + "\",\"max_stamina\":\"25\",\"until_reset_stamina\":\"" + untilReset + "\",\"reset_stamina_time\":\"" + resetTime
            + "\",\"exp\":\"420\",\"current_rank_exp\":\"350\",\"next_rank_exp\":\"500\",\"until_next_rank_exp\":\"80\",\"max_deck\":\"5\",\"max_character\":\"100\",\"max_friend\":\"30\",\"max_item\":\"100\",\"status\":\"0\",\"friend_code\":\"1\",\"user_character_count\":\"6\",\"migration_code\":\"A\"}}";
    }

    private const string HomePath = "SamplePanels/Main/Home/Window/Home";

    /// <summary>A badge with its background, text and exclamation mark.</summary>
    private static Badge BadgeObject(GameObject parent, string name)
    {
        // Every part is named after its field ("baseImage", "exclamationMark", "badgeText"), so
        // BadgeShows can find it by path under the badge.
        Badge badge = Child(parent, name, typeof(Badge)).GetComponent<Badge>();
        Fields<Image>(badge, "baseImage", "exclamationMark");
        Fields<Text>(badge, "badgeText");
        return badge;
    }

    /// <summary>The home screen prefab, with its badges.</summary>
    private static void RegisterHome()
    {
        // The home prefab carries Home, HomeBadgeController and a TransitionButton. Each badge
        // child is named after the controller field it fills, so BadgeShows can reach
        // "presentBadge/badgeText" and similar paths.
        GameObject home = Prefab(HomePath, typeof(Home), typeof(HomeBadgeController), typeof(TransitionButton));
        HomeBadgeController badges = home.GetComponent<HomeBadgeController>();
        foreach (string name in new[] { "presentBadge", "achievementBadge", "friendBadge", "gachaBadge", "shopBadge" })
            EngineHost.SetField(badges, name, BadgeObject(home, name));
        EngineHost.RegisterAsset(HomePath, home);
    }

    private const string FooterPath = "SamplePanels/Main/Footer";

    /// <summary>The footer panel with its buttons' badges.</summary>
    private static void RegisterFooter()
    {
        GameObject footer = Prefab(FooterPath, typeof(Footer));
        // Each of the six footer buttons sits under "Horizontal" and has a "Badge" child. The test
        // later reads Horizontal/FootQuest/Badge/badgeText.
        GameObject row = Child(footer, "Horizontal");
        foreach (string name in new[] { "FootHome", "FootQuest", "FootParty", "FootMate", "FootGacha", "FootBattle" })
            BadgeObject(Child(row, name), "Badge");
        EngineHost.SetField(footer.GetComponent<Footer>(), "FooterButtonBlocker", Child(footer, "FooterButtonBlocker"));
        EngineHost.RegisterAsset(FooterPath, footer);
    }

    private static bool BadgeShows(string path, string part)
    {
        // Finds the single Home component in the scene and reports activeSelf of the named part
        // under the given badge.
        return UnityEngine.Object.FindObjectOfType<Home>().transform.Find(path + "/" + part).gameObject.activeSelf;
    }

    [Fact]
    public void HomeScreenShowsTheUsersDataAndBadgesAndPlaysTheMainTheme()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            RegisterFooter();
            HeaderPanel.Register();
            RegisterHome();
            // The reset time is 800 s ahead, written as four 180 s steps plus 80 s. With stamina
            // 20 and max 25, the countdown is expected to read 1:19 or 1:18 after 1.1 s. The two
            // values allow for the truncated Now() and for frame timing.
            game.SetAnswer("users/get", UserAnswer(20, 5, Now() + 4 * 180 + 80));
            // Present 3 is expected as the text "3". Achievement 1 is expected to show the
            // exclamation mark. Friend 0 and shop 0 are expected to hide the badge base. Quest
            // flag 1 is expected to put "NEW" on the footer's quest badge.
            game.SetAnswer("user/badges/get", "{\"user_badges\":{\"unreceived_present_count\":3,\"new_achievement_count\":1,\"new_friend_count\":0,\"new_gacha_event_flag\":0,\"new_quest_flag\":1,\"new_shop_dice_flag\":0}}");
            // The pathList opens Footer, Header and Home together. All three are registered just
            // above, so the transition can load them.
            GameObject toHome = TransitionButtonObject(GameObject.FindWithTag("PanelRoot"), "ToHome", TransitionMode.Transition, null, null, FooterPath, HeaderPanel.Path, HomePath);

            ClickTransition(toHome);
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));

            Assert.Equal("7", HeaderPanel.Text("textRank"));
            Assert.Equal("0", HeaderPanel.Text("textCoin"));
            // A coin value of "0" is expected to turn the coin text red.
            Assert.Equal(Color.red, GameObject.FindWithTag("PanelRoot").transform.Find("Header/UserParam/textCoin").GetComponent<TextMeshProUGUI>().color);
            Assert.Equal("30", HeaderPanel.Text("textSapphire"));
            // "46" fits (420-350)/(500-350), which is 46.67%, cut down to a whole number.
            Assert.Equal("46", HeaderPanel.Text("textExp"));
            Assert.Equal("20", HeaderPanel.Text("textStamina"));
            Assert.Equal("/25", HeaderPanel.Text("textMaxStamina"));
            EngineHost.RunSeconds(1.1f);
            Assert.Matches("^あと1:(19|18)$", HeaderPanel.Text("textStaminaMaxDate"));
            Assert.False(GameObject.FindWithTag("PanelRoot").transform.Find("Header/HeaderButtonBlocker").gameObject.activeSelf);

            Assert.True(game.RunUntil(() => BadgeShows("presentBadge", "badgeText")));
            Assert.Equal("3", UnityEngine.Object.FindObjectOfType<Home>().transform.Find("presentBadge/badgeText").GetComponent<Text>().text);
            Assert.True(BadgeShows("achievementBadge", "exclamationMark"));
            Assert.False(BadgeShows("friendBadge", "baseImage"));
            Assert.False(BadgeShows("shopBadge", "baseImage"));
            Assert.Equal("NEW", Find("Footer").transform.Find("Horizontal/FootQuest/Badge/badgeText").GetComponent<Text>().text);

            AudioSource bgm = GameObject.Find("AudioManager").transform.Find("BGM").GetComponent<AudioSource>();
            // BGM may start after the transition, so the test waits for it. The clip name is the
            // last part of its resource path.
            Assert.True(game.RunUntil(() => bgm.isPlaying));
            Assert.Equal("MainTheme", bgm.clip.name);
            Assert.True(bgm.loop);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- options and audio ----------------------------------------------------------------------

    private const string OptionPath = "SamplePanels/Main/Menu/Popup/OptionPopup";
    /// <summary>
    /// Row order matches the clicks array in OpenOption (vibrate, skill, effect). The two are
    /// paired by index, so reordering either one changes which handler each row gets.
    /// </summary>
    private static readonly string[] OptionRows = { "Vibration", "Skill", "Effect" };

    /// <summary>The option popup: three sliders with their texts, and an On and Off button for each setting.</summary>
    private static void RegisterOption()
    {
        GameObject popup = Prefab(OptionPath, typeof(MenuOption));
        MenuOption option = popup.GetComponent<MenuOption>();
        // Sliders and their texts hang directly under the popup root. The On and Off buttons sit
        // under Window/OptionList/<row>/Button.
        Fields<Slider>(option, "bgmSlider", "seSlider", "voiceSlider");
        Fields<Text>(option, "bgmVolumeText", "seVolumeText", "voiceVolumeText");
        GameObject list = Child(Child(popup, "Window"), "OptionList");
        foreach (string row in OptionRows)
        {
            GameObject buttons = Child(Child(list, row), "Button");
            Child(buttons, "On", typeof(Button));
            Child(buttons, "Off", typeof(Button));
        }
        EngineHost.RegisterAsset(OptionPath, popup);
    }

    /// <summary>Opens the option popup and wires its sliders and buttons as the prefab does.</summary>
    private static MenuOption OpenOption(GameHarness game)
    {
        // Code-built prefabs have no persistent listeners. So after the popup opens, each slider
        // and button gets its MenuOption handler here. Both On and Off of a row call the same
        // handler.
        TransitionManager.Instance.OpenPopup(OptionPath, GameObject.FindWithTag("PanelRoot"));
        Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));
        MenuOption option = Find("OptionPopup").GetComponent<MenuOption>();
        Slider("bgmSlider").onValueChanged.AddListener(option.OnValueChangeBGMVolume);
        Slider("seSlider").onValueChanged.AddListener(option.OnValueChangeSEVolume);
        Slider("voiceSlider").onValueChanged.AddListener(option.OnValueChangeVoiceVolume);
        UnityEngine.Events.UnityAction[] clicks = { option.OnClickVibrate, option.OnClickSkill, option.OnClickEffect };
        for (int i = 0; i < OptionRows.Length; i++)
            foreach (string state in new[] { "On", "Off" })
                OptionButton(OptionRows[i], state).GetComponent<Button>().onClick.AddListener(clicks[i]);
        return option;
    }

    private static Slider Slider(string name) { return Find("OptionPopup").transform.Find(name).GetComponent<Slider>(); }

    private static GameObject OptionButton(string row, string state)
    {
        return Find("OptionPopup").transform.Find("Window/OptionList/" + row + "/Button/" + state).gameObject;
    }

    private static AudioManager Audio() { return AudioManager.Instance; }

    private static float Mixer(string name)
    {
        float value;
        // Reads AudioManager's non-public "mixer" field by reflection and returns the value of the
        // exposed parameter. The assert fails if GetFloat finds no parameter of that name.
        Assert.True(((UnityEngine.Audio.AudioMixer)typeof(AudioManager).GetField("mixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Audio())).GetFloat(name, out value));
        return value;
    }

    /// <summary>
    /// Audio sources are children of the "AudioManager" object: BGM, SE01, SE02, Voice01, Voice02
    /// and so on.
    /// </summary>
    private static AudioSource Source(string name) { return GameObject.Find("AudioManager").transform.Find(name).GetComponent<AudioSource>(); }

    [Fact]
    public void OptionsAreKeptThroughClientPrefsAndAppliedByTheAudioManagerAfterARestart()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            RegisterOption();
            OpenOption(game);
            // The BGM slider starts at full volume, 1.
            Assert.Equal(1f, Slider("bgmSlider").value);

            // Setting Slider.value raises onValueChanged, which runs the handler wired in
            // OpenOption. SE at 0 is expected to mute its sources.
            Slider("bgmSlider").value = 0.5f;
            Slider("seSlider").value = 0f;
            // Clicking the button that is showing flips the setting. After Vibration On, only Off
            // is active. After Skill On, SkillSetting becomes OFF, while Effect, which was not
            // clicked, stays ON.
            Click(OptionButton("Vibration", "On"));
            Click(OptionButton("Skill", "On"));

            Assert.Equal("50", Find("OptionPopup").transform.Find("bgmVolumeText").GetComponent<Text>().text);
            // 0.5 is expected to give -20 dB. Alongside the theory below (1 to 0, 0.0625 to -80),
            // the expected values fit 20·log2(volume).
            Assert.Equal(-20f, Mixer("BGM"), 3);
            Assert.True(Source("SE01").mute);
            Assert.True(OptionButton("Vibration", "Off").activeSelf);
            Assert.False(OptionButton("Vibration", "On").activeSelf);
            Assert.Equal(ConstantValue.Menu.Option.OFF, ClientPrefs.Instance.optionKey.SkillSetting);
            Assert.Equal(ConstantValue.Menu.Option.ON, ClientPrefs.Instance.optionKey.EffectSetting);

            // After Restart, the values must come back from ClientPrefs. SE02 is muted too, not
            // just SE01, and voice stays unmuted.
            game.Restart();
            EngineHost.RunFrames(2);
            Assert.Equal(-20f, Mixer("BGM"), 3);
            Assert.True(Source("SE02").mute);
            Assert.False(Source("Voice01").mute);
            Assert.Equal(ConstantValue.Menu.Option.OFF, ClientPrefs.Instance.optionKey.SkillSetting);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void AudioManagerPlaysBgmSeAndVoiceThroughItsSources()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            AudioSource bgm = Source("BGM");
            // The test waits until Battle is playing at volume 1, so any fade-in has finished.
            Audio().PlayBGM("BGM/Battle", true, 0.2f, 0.2f);
            Assert.True(game.RunUntil(() => bgm.isPlaying && bgm.clip.name == "Battle" && bgm.volume == 1f));

            // The first free SE and voice sources are SE01 and Voice01. The SE keeps the 0.7
            // volume it was given.
            AudioSource se = Audio().PlaySE("SE/Tap", 0.7f);
            AudioSource voice = Audio().PlayVoice("Voice/Hello");
            Assert.Same(Source("SE01"), se);
            Assert.Equal(0.7f, se.volume);
            Assert.Equal("Tap", se.clip.name);
            Assert.Same(Source("Voice01"), voice);
            Assert.True(Audio().IsSEPlaying("SE/Tap"));
            Assert.True(Audio().IsVoicePlaying());

            Audio().StopVoice();
            // Two frames let the stop take effect before checking IsVoicePlaying.
            EngineHost.RunFrames(2);
            Assert.False(Audio().IsVoicePlaying());
            EngineHost.RunSeconds(1.1f);
            Assert.False(Audio().IsSEPlaying("SE/Tap"));

            Audio().StopBGM(0.2f);
            // StopBGM is expected to bring the BGM source's volume down to exactly 0.
            Assert.True(game.RunUntil(() => bgm.volume == 0f));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// 0.0625 already gives the -80 floor but stays unmuted. Only exactly 0 mutes the BGM and voice
    /// sources.
    /// </summary>
    [Theory]
    [InlineData(1f, 0f, false)]
    [InlineData(0.5f, -20f, false)]
    [InlineData(0.0625f, -80f, false)]
    [InlineData(0f, -80f, true)]
    public void VolumeSetsTheMixerInDecibelsAndMutesOnlyAtZero(float volume, float db, bool muted)
    {
        using (GameHarness game = new GameHarness())
        {
            game.Boot();
            EngineHost.RunFrames(2);
            Audio().SetBGMVolume(volume);
            Audio().SetVoiceVolume(volume);
            Assert.Equal(db, Mixer("BGM"), 3);
            Assert.Equal(db, Mixer("VoiceMaster"), 3);
            Assert.Equal(muted, Source("BGM").mute);
            Assert.Equal(muted, Source("Voice02").mute);
        }
    }

    [Fact]
    public void SeWithEverySourceBusyTakesOverTheOldestOne()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Boot();
            EngineHost.RunFrames(2);
            // One looping SE plus three more fill every SE source. Because they loop, none frees
            // up while the fifth request is made.
            AudioSource first = Audio().PlaySE("SE/A", 1f, true);
            for (int i = 0; i < 3; i++) Audio().PlaySE("SE/B" + i, 1f, true);

            AudioSource next = Audio().PlaySE("SE/C");

            // The fifth SE reuses the source of the first one, the oldest. The first clip stops,
            // while B0 keeps playing.
            Assert.Same(first, next);
            Assert.Equal("C", next.clip.name);
            Assert.False(Audio().IsSEPlaying("SE/A"));
            Assert.True(Audio().IsSEPlaying("SE/B0"));
        }
    }

    [Theory]
    [InlineData(false)]   // one voice
    [InlineData(true)]    // a second voice while the first still lowers the BGM
    public void CharacterVoiceLowersTheBgmWhileItPlaysAndRaisesItAgain(bool secondVoice)
    {
        using (GameHarness game = new GameHarness())
        {
            game.Boot();
            EngineHost.RunFrames(2);
            // Starting a character voice sets the playing state at once, before any frame runs.
            Audio().playCharactorVoice("Voice/Attack");
            Assert.True(Audio().IsCharactorVoicePlayingState());
            string last = "Voice/Attack";
            if (secondVoice)
            {
                EngineHost.RunFrames(3);
                // Three frames in, the BGM is partway down, between -19 and -0.1 dB. The second
                // voice starts at that point.
                Assert.InRange(Mixer("BGM"), -19f, -0.1f);
                Audio().playCharactorVoice(last = "Voice/Guard");
            }
            Assert.True(game.RunUntil(() => Audio().IsVoicePlaying(last)));
            // While the voice plays, BGM sits at -20 dB. The check comes after the second voice
            // too, so a second voice does not lower it further.
            Assert.Equal(-20f, Mixer("BGM"), 3);

            Assert.True(game.RunUntil(() => !Audio().IsCharactorVoicePlayingState()));
            // The BGM comes back to its level from before the first voice.
            game.RunUntil(() => Mixer("BGM") == 0f, 300);
            Assert.Equal(0f, Mixer("BGM"), 3);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- common popup and pause ------------------------------------------------------------------

    /// <summary>The common popup and button prefabs of Resources/GeneralPopup.</summary>
    private static void RegisterCommonPopup()
    {
        // The popup root itself carries a ClosePopup TransitionButton that points at itself. A
        // button with no action of its own uses this to close the popup.
        GameObject popup = Prefab("GeneralPopup/CommonBasePopup", typeof(CommonPopupOpen));
        CommonPopupOpen open = popup.GetComponent<CommonPopupOpen>();
        Fields<RectTransform>(open, "window", "horizontal");
        Fields<Text>(open, "mainText");
        Fields<LayoutElement>(open, "marginTop", "marginMiddle", "marginBottom");
        Transition(popup, TransitionMode.ClosePopup, close: popup);
        EngineHost.RegisterAsset("GeneralPopup/CommonBasePopup", popup);

        GameObject button = Prefab("GeneralPopup/CommonBaseButton", typeof(CommonButton));
        CommonButton common = button.GetComponent<CommonButton>();
        // The clickable Button is a child named "Button" under the common button. Tests click that
        // child, not the root.
        EngineHost.SetField(common, "button", Child(button, "Button", typeof(Button)).GetComponent<Button>());
        EngineHost.SetField(common, "rectTransform", button.GetComponent<RectTransform>());
        Fields<Text>(common, "text");
        EngineHost.RegisterAsset("GeneralPopup/CommonBaseButton", button);
    }

    private static CommonButtonParam ButtonParam(string name, float width)
    {
        // Each parameter gets an empty UnityEvent. Height is always 100, and width comes from the
        // caller.
        return new CommonButtonParam { name = name, size = new Vector2(width, 100), unityEvent = new UnityEngine.Events.UnityEvent() };
    }

    /// <summary>A CommonPopupController with its popups set as in the inspector.</summary>
    private static CommonPopupController PopupController(params CommonPopupParam[] popups)
    {
        // The object is created inactive so that commonPopupParam is set before Awake and OnEnable
        // run on activation. One frame then lets Start run.
        GameObject go = new GameObject("Popups");
        go.SetActive(false);
        CommonPopupController controller = go.AddComponent<CommonPopupController>();
        controller.commonPopupParam = popups;
        go.SetActive(true);
        EngineHost.RunFrames(1);
        return controller;
    }

    [Fact]
    public void CommonPopupIsBuiltFromItsParametersItsActionButtonRunsItsActionAndItsBareButtonClosesIt()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            RegisterCommonPopup();
            RegisterPopup(PopupPath);
            // As the inspector wires them: the second button's action opens the sample popup, and a
            // button of the scene opens common popup 0.
            GameObject root = GameObject.FindWithTag("PanelRoot");
            // The action button has an empty name and width 300. Its persistent listener opens the
            // sample popup through a TransitionButton on a separate "Retry" object.
            CommonButtonParam action = ButtonParam("", 300);
            UnityEventTools.AddPersistentListener(action.unityEvent, Transition(Child(root, "Retry"), TransitionMode.OpenPopup, PopupPath).DoTransition);
            CommonPopupController controller = PopupController(new CommonPopupParam
            {
                message = "Retry?",
                marginTop = 30,
                commonButtonParam = new[] { ButtonParam("", 0), action },
            });
            GameObject open = Child(root, "Open", typeof(Button));
            // A persistent int listener passes 0 on click, so the button opens the first
            // CommonPopupParam.
            UnityEventTools.AddIntPersistentListener(open.GetComponent<Button>().onClick, controller.OpenCommonPopup, 0);

            Click(open);
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));

            GameObject popup = Find("CommonBasePopup");
            Assert.Equal("Retry?", popup.transform.Find("mainText").GetComponent<Text>().text);
            // The popup is expected to have an 850-wide window and a marginTop of 30 taken from
            // the parameter.
            Assert.Equal(850f, popup.transform.Find("window").GetComponent<RectTransform>().sizeDelta.x);
            Assert.Equal(30f, popup.transform.Find("marginTop").GetComponent<LayoutElement>().preferredHeight);
            CommonButton[] buttons = popup.GetComponentsInChildren<CommonButton>();
            // Both names are empty, but each button gets a different label. The button without an
            // action gets one label and the button with the action gets the other. The width-0
            // button falls back to 240 by 120 instead of 0 by 100.
            Assert.Equal(new[] { "閉じる", "未設定" }, buttons.Select(b => b.transform.Find("text").GetComponent<Text>().text));
            Assert.Equal(new Vector2(240, 120), buttons[0].GetComponent<RectTransform>().sizeDelta);

            // The action opens the sample popup while the common popup stays open.
            Click(buttons[1].transform.Find("Button").gameObject);
            Assert.True(game.RunUntil(() => Find("SamplePopup") != null && !TransitionManager.Instance.IsTransitioning));
            Assert.NotNull(Find("CommonBasePopup"));

            // The bare button closes the common popup itself, through the popup root's ClosePopup
            // TransitionButton.
            Click(buttons[0].transform.Find("Button").gameObject);
            Assert.True(game.RunUntil(() => TransitionManager.Instance.CloseNotification && Find("CommonBasePopup") == null));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// The cases are an empty message with one button, a message with no buttons, and index 1 when
    /// only index 0 exists. Each must open nothing and start no transition.
    /// </summary>
    [Theory]
    [InlineData("", 1, 0)]
    [InlineData("Retry?", 0, 0)]
    [InlineData("Retry?", 1, 1)]
    public void CommonPopupWithoutMessageOrButtonsOrOutOfRangeOpensNothing(string message, int buttons, int popupNum)
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            RegisterCommonPopup();
            CommonPopupController controller = PopupController(new CommonPopupParam
            {
                message = message,
                commonButtonParam = Enumerable.Range(0, buttons).Select(i => ButtonParam("OK", 0)).ToArray(),
            });

            controller.OpenCommonPopup(popupNum);
            EngineHost.RunFrames(2);

            Assert.Null(Find("CommonBasePopup"));
            Assert.False(TransitionManager.Instance.IsTransitioning);
        }
    }

    /// <summary>
    /// Before the pause, reset is 800 s away at stamina 20, which is five recoveries short of 25.
    /// At 260 s away (one 180 s step plus 80 s) two remain, so the expected value is "23". A reset
    /// time already past gives the cap, "25".
    /// </summary>
    [Theory]
    [InlineData(1 * 180 + 80, "23")]
    [InlineData(-10, "25")]
    public void ResumeRecountsTheStaminaRecoveredWhileTheAppWasPaused(long resetAfterPause, string stamina)
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            game.SetAnswer("users/get", UserAnswer(20, 5, Now() + 4 * 180 + 80));
            HeaderPanel.Open(game);
            Assert.Equal("20", HeaderPanel.Text("textStamina"));

            EngineHost.Pause(true);
            // Written between Pause(true) and Pause(false), so resume sees the new reset time and
            // recounts stamina from it.
            DataContainer.Instance.userData.ResetStaminaTime = (int)(Now() + resetAfterPause);
            EngineHost.Pause(false);

            Assert.Equal(stamina, HeaderPanel.Text("textStamina"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
