/*
 * Drives the game's tutorial end to end through a GameHarness with xUnit. Each test registers
 * hand-built prefabs at the resource paths the game loads: the TutorialControl with its ordered
 * list of content paths, each content's TutorialContent steps, and the screens those steps open.
 * It then sets PlayerPrefs such as the saved uid and Tutorial progress, boots, and waits on scene
 * state with RunUntil before acting through UI events. The helpers set private serialized fields
 * through EngineHost.SetField, so a helper must run before the step that instantiates its asset,
 * and a helper that calls Resources.Load on a path needs that path registered first. Server
 * replies are fixed per path with SetAnswer and posts are read back from game.Server. Most tests
 * end by requiring EngineHost.Exceptions to be empty, so any exception thrown during the run fails
 * them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tutorial from the start's new-player path: GameController.LoadTutorial instantiates the
/// TutorialControl prefab the test registers, which steps through the contents (prefabs holding
/// TutorialContent and the screen of each part).
/// </summary>
public class TutorialTests
{
    /// <summary>
    /// The path the control prefab is registered at; the tests expect GameController.LoadTutorial
    /// to load it from here, so it must match the path the game uses.
    /// </summary>
    private const string ControlPath = "SamplePanels/Tutorial/TutorialControl";
    /// <summary>
    /// Every control built here lists this content first, so a run with no saved progress starts on
    /// the nickname screen.
    /// </summary>
    private const string NickNameContent = "SamplePanels/Tutorial/NickName/NickNameContent";
    /// <summary>
    /// The displayPath of the nickname content's single step, and the path RegisterNickName
    /// registers the screen under.
    /// </summary>
    private const string NickNameScreen = "SamplePanels/Tutorial/NickName/InputNickName";

    // ---- prefabs, as the tutorial's prefab files hold them ----

    /// <summary>The TutorialControl prefab with its list of content prefabs.</summary>
    private static void RegisterControl(params string[] contents)
    {
        // The control carries both TutorialControl and a TransitionButton; the button's PathList
        // is where the game goes once the last content ends.
        GameObject control = EngineHost.CreatePrefab("TutorialControl", typeof(TutorialControl), typeof(TransitionButton));
        // Given the tag the prefab holds.
        control.tag = "TutorialControl";
        // contentslList is the ordered list of content paths. A saved Tutorial progress value
        // indexes into it: 1 resumes at the second entry, and a value past the end starts again at
        // the first.
        control.GetComponent<TutorialControl>().contentslList = contents;
        // GameControllerPaths[0] is also where RegisterHome puts the Home prefab, and the
        // finishing test expects the GameController's TransitionButton to point here after the
        // last content.
        control.GetComponent<TransitionButton>().PathList = new System.Collections.Generic.List<string> { MainScene.GameControllerPaths[0] };
        // Resources.Load of this path is expected to return this same object, which is why later
        // helpers can load a prefab back and change it before the game instantiates it.
        EngineHost.RegisterAsset(ControlPath, control);
    }

    private static TutorialContent.ContentParam Step(TutorialContent.TutorialMode mode, string path = null)
    {
        // mateComment defaults to an empty string and displayPath to null, for steps that open no
        // screen of their own, such as message or graphic updates on the mate already shown.
        return new TutorialContent.ContentParam { tutorialMode = mode, displayPath = path, mateComment = "" };
    }

    /// <summary>A content prefab: TutorialContent with its steps, plus the part's own component.</summary>
    private static GameObject RegisterContent(string path, Type part, params TutorialContent.ContentParam[] steps)
    {
        // The prefab is named after the last part of its path (GuideContent for the guide path),
        // which is the name Find and Exists look for. part, when given, adds the content's own
        // component, such as TutorialGacha or TutorialBossPhase.
        GameObject content = part == null
            ? EngineHost.CreatePrefab(System.IO.Path.GetFileName(path), typeof(TutorialContent))
            : EngineHost.CreatePrefab(System.IO.Path.GetFileName(path), typeof(TutorialContent), part);
        // Steps run in array order; TutorialContent.currentIndex counts through them from zero, as
        // the modal test checks.
        content.GetComponent<TutorialContent>().stepList = steps;
        EngineHost.RegisterAsset(path, content);
        // Returned so callers can add components, such as the gacha's TransitionButton, to the
        // registered prefab.
        return content;
    }

    /// <summary>The nickname content: one screen step with InputNickName, its field and button wired as the prefab does.</summary>
    private static void RegisterNickName()
    {
        // One TutorialScreen step whose displayPath is the screen registered below; neither is
        // loaded before boot, so the order of the two registrations does not matter.
        RegisterContent(NickNameContent, null, Step(TutorialContent.TutorialMode.TutorialScreen, NickNameScreen));
        // The input, the word check and the tutorial's nickname component sit on one object.
        GameObject screen = EngineHost.CreatePrefab("InputNickName", typeof(RectTransform), typeof(InputNickName), typeof(CheckNgWord), typeof(TutorialNickName));
        EngineHost.CreateUIObject("Title", screen.transform).AddComponent<Animation>();
        EngineHost.CreateUIObject("Window", screen.transform).AddComponent<Animation>();
        InputField field = EngineHost.CreateUIObject("InputField", screen.transform).AddComponent<InputField>();
        Button apply = EngineHost.CreateUIObject("ApplyButton", screen.transform).AddComponent<Button>();
        InputNickName input = screen.GetComponent<InputNickName>();
        // The length limit field is set to 10 through reflection, as the prefab holds it.
        EngineHost.SetField(input, "LimitStringLength", 10);
        EngineHost.SetField(input, "inputField", field);
        EngineHost.SetField(input, "applyButton", apply);
        EngineHost.RegisterAsset(NickNameScreen, screen);
    }

    private static GameObject Find(string name)
    {
        // Searches every Transform that FindObjectsOfType returns, which leaves out inactive
        // objects, so a hidden or destroyed screen counts as absent; with duplicate names,
        // whichever comes first in that result wins.
        Transform t = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(x => x.name == name);
        // Null when nothing by that name is active, which is what Exists and the waits test
        // against.
        return t == null ? null : t.gameObject;
    }

    /// <summary>Types a name and presses the apply button, with the listeners the prefab wires.</summary>
    private static void EnterName(string name)
    {
        // Throws if no active object is named InputNickName, so callers first wait for the screen
        // to exist.
        InputNickName input = Find("InputNickName").GetComponent<InputNickName>();
        InputField field = input.GetComponentInChildren<InputField>();
        Button apply = input.GetComponentInChildren<Button>();
        // These listeners are added by hand because the prefab built here has none wired. They
        // must come before the text is set, since setting InputField.text raises onValueChanged
        // and so OnValueChanged sees the typed name.
        field.onValueChanged.AddListener(input.OnValueChanged);
        apply.onClick.AddListener(input.SaveText);
        field.text = name;
        // Button.OnPointerClick only invokes onClick while the button is active and interactable,
        // so SaveText runs only if the name left the apply button enabled; the refused-name test
        // expects it disabled.
        apply.OnPointerClick(new PointerEventData(EventSystem.current));
    }


    private const string GuideContent = "SamplePanels/Tutorial/Guide/GuideContent";
    private const string MateScreen = "SamplePanels/Tutorial/MateScreen";

    /// <summary>The mate's message window: the children TutorialMateScreen looks up.</summary>
    private static void RegisterMateScreen()
    {
        // The mate screen prefab; RectTransform lets it sit under the canvas, and Animation is on
        // the root beside TutorialMateScreen.
        GameObject mate = EngineHost.CreatePrefab("MateScreen", typeof(RectTransform), typeof(TutorialMateScreen), typeof(Animation));
        EngineHost.CreateUIObject("MateImage", mate.transform).AddComponent<Image>();
        // MessageArea is nested under TextMessage and holds the only Text in the prefab, so
        // GetComponentInChildren<Text>, as used by TapMate and MateSays, finds this one.
        GameObject area = EngineHost.CreateUIObject("MessageArea", EngineHost.CreateUIObject("TextMessage", mate.transform).transform);
        Text text = EngineHost.CreateUIObject("Text", area.transform).AddComponent<Text>();
        EngineHost.CreateUIObject("BlockScreen", mate.transform);
        EngineHost.CreateUIObject("BlackScreen", mate.transform).AddComponent<Image>();
        // messageText points at that same Text, so what the mate writes is what the tests read.
        EngineHost.SetField(mate.GetComponent<TutorialMateScreen>(), "messageText", text);
        // An empty sprite list; the graphic-step test swaps in four sprites and expects state
        // diff2 to show the one at index 2.
        EngineHost.SetField(mate.GetComponent<TutorialMateScreen>(), "mateSprites", new Sprite[0]);
        EngineHost.RegisterAsset(MateScreen, mate);
    }

    /// <summary>A guide content: the mate says two messages.</summary>
    private static void RegisterGuide()
    {
        RegisterMateScreen();
        // The first step opens the mate screen with its message.
        TutorialContent.ContentParam first = Step(TutorialContent.TutorialMode.TutorialScreen, MateScreen);
        first.mateComment = "Welcome!";
        // The second only changes the message, so it needs no displayPath and works on the screen
        // the first step left open.
        TutorialContent.ContentParam second = Step(TutorialContent.TutorialMode.MateMessageUpdate);
        second.mateComment = "Go!";
        RegisterContent(GuideContent, null, first, second);
    }

    /// <summary>Waits for the mate's message to be typed out and taps it (pointer down and up, as its event trigger sends).</summary>
    private static void TapMate(GameHarness game, string message)
    {
        // Waits for the full message, not just for the screen, since the text is expected to be
        // shown gradually and only matches once complete.
        Assert.True(game.RunUntil(() => Find("MateScreen") != null && Find("MateScreen").GetComponentInChildren<Text>().text == message));
        // A short pause of game time between the text being complete and the tap.
        EngineHost.RunSeconds(0.2f);
        TutorialMateScreen mate = Find("MateScreen").GetComponent<TutorialMateScreen>();
        // Down then up, in that order, as one tap; the tests expect this pair to move the content
        // to its next step.
        mate.OnClickDownMessage();
        mate.OnClickUpMessage();
    }

    /// <summary>
    /// True only for an active object of that name.
    /// </summary>
    private static bool Exists(string name) { return Find(name) != null; }

    /// <summary>
    /// The &amp;&amp; keeps the text lookup from running, and throwing on a null Find, while no
    /// mate screen is active.
    /// </summary>
    private static bool MateSays(string message) { return Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == message; }


    private const string GachaContent = "SamplePanels/Tutorial/Gacha/GachaContent";

    private static string Chara(int id, string name)
    {
        // JSON for one user character with every value as a string. character_id is 10 more than
        // id and hitpoint 100 more, so Chara(1, "Becky") gives character_id 11 and hitpoint 101;
        // the image and voice paths are built from the name.
        return "{\"id\":\"" + id + "\",\"character_id\":\"" + (10 + id) + "\",\"character_name\":\"" + name + "\",\"job_name\":\"Knight\",\"hitpoint\":\"" + (100 + id) + "\",\"image1\":\"Chara/" + name + "\",\"image2\":\"Chara/" + name + "2\",\"job_image\":\"Job/1\",\"sound4\":\"VOICE/" + name + "\"}";
    }

    /// <summary>The tutorial's three characters: the list (out of id order) and each one's detail.</summary>
    private static void AnswerTutorialCharacters(GameHarness game)
    {
        // The list comes as ids 3, 1, 2, while the gacha test expects the cards dealt by id: Becky
        // (1), Ado (2), Alice (3).
        game.SetAnswer("user/characters/tutorial", "{\"user_characters\":[" + Chara(3, "Alice") + "," + Chara(1, "Becky") + "," + Chara(2, "Ado") + "]}");
        // Each detail path carries the uid U0001 the tests save in PlayerPrefs and the character's
        // id, so each card's detail request has its own answer.
        game.SetAnswer("user/characters/get/U0001/1", "{\"user_character\":" + Chara(1, "Becky") + "}");
        game.SetAnswer("user/characters/get/U0001/2", "{\"user_character\":" + Chara(2, "Ado") + "}");
        game.SetAnswer("user/characters/get/U0001/3", "{\"user_character\":" + Chara(3, "Alice") + "}");
    }

    private const string QuestContent = "SamplePanels/Tutorial/ReleasePhase/ReleasePhaseContent";

    private static string QuestChara(int characterId, int position)
    {
        // One quest character: hitpoint is 100 more than characterId (18 gives 118), and its die
        // has a single face numbered 5 with no actions; the quest test reads that 5 back as
        // characterDice.numbers[0].number.
        return "{\"character_id\":\"" + characterId + "\",\"character_level\":\"1\",\"hitpoint\":\"" + (100 + characterId) + "\",\"battle_position\":\"" + position + "\",\"job_name\":\"Knight\","
            + "\"dice\":{\"id\":\"" + characterId + "\",\"numbers\":[{\"number\":\"5\",\"actions\":[]}]},\"skills\":[]}";
    }

    /// <summary>The tutorial quest: its stage with one boss, the player's three characters and the helper.</summary>
    private const string TutorialQuest = "{\"stage\":{\"id\":\"1\",\"reward_exp\":\"10\",\"reward_coin\":\"100\",\"time_limit\":\"120\",\"bomb_count\":\"5\",\"tigereye_count\":\"1\","
        + "\"dungeon_name\":\"First Cave\",\"stage_name\":\"Stage 1\",\"bosses\":[{\"id\":\"9\",\"name\":\"Dragon\",\"hitpoint\":\"500\",\"attack\":\"20\",\"battle_conditions\":[],\"weaks\":[]}]},\"characters\":[";

    /// <summary>The release phase content and the help button it puts beside the menu.</summary>
    private static void RegisterReleasePhase(params TutorialContent.ContentParam[] steps)
    {
        // TutorialReleasePhase goes on the content prefab as its part.
        RegisterContent(QuestContent, typeof(TutorialReleasePhase), steps);
        // The help button's DrataniaButton sits on a child named HelpButton, which the quest play
        // test finds by that name and waits on until it is interactable.
        GameObject help = EngineHost.CreatePrefab("Tutorial_ReleasePhase_HelpButton", typeof(RectTransform), typeof(TutorialHelpButtonDisp));
        EngineHost.SetField(help.GetComponent<TutorialHelpButtonDisp>(), "helpButton", EngineHost.CreateUIObject("HelpButton", help.transform).AddComponent<DrataniaButton>());
        EngineHost.RegisterAsset("SamplePanels/Tutorial/ReleasePhase/Tutorial_ReleasePhase_HelpButton", help);
    }

    // ---- jobs ----

    [Fact]
    public void NewPlayerRegistersANickNameKeepsTheUidAndMovesOn()
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, "SamplePanels/Tutorial/Next");
            RegisterNickName();
            // With no saved uid, boot takes the new-player path and starts at the first content,
            // the nickname screen.
            game.Boot();
            Assert.True(game.RunUntil(() => Find("InputNickName") != null));
            // The child BGM of AudioManager is expected to be playing the MainTheme clip in a loop
            // while the nickname screen is up.
            AudioSource bgm = GameObject.Find("AudioManager").transform.Find("BGM").GetComponent<AudioSource>();
            Assert.True(game.RunUntil(() => bgm.isPlaying && bgm.clip.name == "MainTheme" && bgm.loop));

            EnterName("Hero");

            Assert.True(game.RunUntil(() => Find("Next") != null));
            // Single fails the test unless auth/add_user was posted exactly once.
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "auth/add_user");
            Assert.Equal("Hero", post.Fields["name"]);
            // The uuid sent must be the one kept in PlayerPrefs, and the uid from the answer,
            // U0001, must end up both saved and in DataContainer's user data.
            Assert.Equal(PlayerPrefs.GetString("uuid"), post.Fields["uuid"]);
            Assert.Equal("U0001", PlayerPrefs.GetString("uid"));
            Assert.Equal("U0001", DataContainer.Instance.userData.Uid);
            // Progress 1 is the index of the next content in the list; the finished nickname
            // content is expected to be gone.
            Assert.Equal(1, ClientPrefs.Instance.tutorialProgress);
            Assert.Null(Find("NickNameContent"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void ARestartResumesAtTheSavedContent()
    {
        using (GameHarness game = new GameHarness())
        {
            // The same two contents are registered both before and after the restart, so the
            // resumed run finds the guide at index 1.
            RegisterControl(NickNameContent, GuideContent);
            RegisterNickName();
            RegisterGuide();
            game.Boot();
            Assert.True(game.RunUntil(() => Exists("InputNickName")));
            EnterName("Hero");
            Assert.True(game.RunUntil(() => Exists("GuideContent")));

            // Restart boots the game again; the prefabs are registered once more before it runs
            // on, and the saved progress should skip the nickname.
            game.Restart();
            RegisterControl(NickNameContent, GuideContent);
            RegisterNickName();
            RegisterGuide();

            Assert.True(game.RunUntil(() => Exists("GuideContent")));
            Assert.False(Exists("InputNickName"));
            // The restarted run is expected to hold an access token while add_user was still
            // posted only once, so the saved uid is used instead of registering again.
            Assert.Equal("sample-access-token-0001", DataContainer.Instance.userData.AccessToken);
            Assert.Single(game.Server.ReceivedPosts, p => p.Path == "auth/add_user");
        }
    }

    [Fact]
    public void FinishingTheLastContentSavesTheEndAndLeadsToHome()
    {
        using (GameHarness game = new GameHarness())
        {
            // An answer with no bonus acquired is set first, for the daily bonus request made once
            // Home opens.
            game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
            RegisterControl(NickNameContent, GuideContent);
            RegisterGuide();
            // A saved uid with Tutorial 1 resumes at index 1, the guide, so the nickname screen is
            // never needed.
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();

            TapMate(game, "Welcome!");
            TapMate(game, "Go!");

            Assert.True(game.RunUntil(() => Exists("Home")));
            // -1 marks the tutorial as finished; BootHome saves the same value to start a player
            // already past it.
            Assert.Equal(-1, ClientPrefs.Instance.tutorialProgress);
            Assert.False(Exists("TutorialControl"));
            // The GameController's TransitionButton is expected to point at the path
            // RegisterControl gave the control's own TransitionButton.
            Assert.Equal(MainScene.GameControllerPaths[0], GameObject.FindWithTag("GameController").GetComponent<TransitionButton>().Path);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TheTutorialGachaShowsTheThreeStartingCharactersAndMovesOn()
    {
        using (GameHarness game = new GameHarness())
        {
            AnswerTutorialCharacters(game);
            RegisterControl(NickNameContent, GachaContent, GuideContent);
            RegisterGuide();
            // The mate waits while the characters load; then the game screen: the draw's performance.
            TutorialContent.ContentParam draw = Step(TutorialContent.TutorialMode.GameScreen);
            // The TransitionButton is added to the registered content prefab and the draw step
            // refers to it, so the game screen step uses its paths, the book select and the
            // performance screens.
            draw.transitionButton = RegisterContent(GachaContent, typeof(TutorialGacha), Mate("Drawing"), draw).AddComponent<TransitionButton>();
            draw.transitionButton.PathList = new System.Collections.Generic.List<string> { ShopScreens.GachaBookSelect, ShopScreens.GachaPerformance };
            ShopScreens.RegisterGachaResult();
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();

            // The book starts the counter, which stops in the two hundreds for these first characters.
            Assert.True(game.RunUntil(() => Exists("GachaPerformance") && !Exists("MateScreen") && !TransitionManager.Instance.IsTransitioning));
            Transform performance = Find("GachaPerformance").transform;
            ShopScreens.Click(performance.Find("Performance/Book").gameObject);
            Assert.True(game.RunUntil(() => Exists("GachaCharaList")));
            Sprite[] digits = (Sprite[])ShopScreens.Field(performance.GetComponent<GachaNumberCount>(), "numberImage");
            // digits is the counter's sprite table; IndexOf gives the value whose sprite the image
            // of the Numbers child at index 4 shows, here 2.
            Assert.Equal(2, Array.IndexOf(digits, performance.Find("Performance/Counter/Numbers").GetChild(4).Find("Image").GetComponent<Image>().sprite));

            // Each card is dealt in id order, and each, a first character, opens its detail until the player closes it.
            foreach (string name in new[] { "Becky", "Ado", "Alice" })
            {
                // Each card waits for its detail and for any transition to end, checks the name,
                // and closes it with BackButton before the next one.
                Assert.True(game.RunUntil(() => Exists("GachCharacterDisp") && !TransitionManager.Instance.IsTransitioning));
                Assert.Equal(name, Find("GachCharacterDisp").GetComponentsInChildren<Text>().Single(t => t.name == "characterName").text);
                ShopScreens.Click(Find("GachCharacterDisp").transform.Find("BackButton").gameObject);
                Assert.True(game.RunUntil(() => !Exists("GachCharacterDisp")));
            }
            Transform list = performance.Find("GachaCharaList");
            // The cards sit at slots Index:3 to Index:5, each holding Character:(i - 3), so
            // Index:3/Character:0 reads Becky, Index:4/Character:1 Ado and Index:5/Character:2
            // Alice.
            Assert.Equal(new[] { "Becky", "Ado", "Alice" }, new[] { 3, 4, 5 }.Select(i => list.Find("AlignmentPanel/CharaList/Index:" + i + "/Character:" + (i - 3) + "/BackGround/Name/Text").GetComponent<Text>().text));
            Assert.False(list.Find("gotoTopButton").gameObject.activeSelf);
            TransitionButton back = list.Find("AlignmentPanel/BackButton").GetComponent<TransitionButton>();
            // In the tutorial, the list's back button is expected to lead to the Dummy path, and
            // the top button to be hidden.
            Assert.Equal(new[] { "SamplePanels/Tutorial/Dummy" }, back.PathList);

            // Left alone on the list, the tutorial leaves it by the back button and moves on.
            Assert.True(game.RunUntil(() => Exists("GuideContent") && !Exists("GachaCharaList")));
            // Progress 2 is the index of GuideContent, the third entry.
            Assert.Equal(2, ClientPrefs.Instance.tutorialProgress);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TheTutorialQuestIsFetchedAndTurnedIntoTheSingleQuestItStarts()
    {
        using (GameHarness game = new GameHarness())
        {
            // The four characters take positions 1 to 4, and the appended text closes the
            // characters array and the object that TutorialQuest leaves open.
            game.SetAnswer("tutorial/start", TutorialQuest + QuestChara(18, 1) + "," + QuestChara(30, 2) + "," + QuestChara(72, 3) + "," + QuestChara(36, 4) + "]}");
            RegisterControl(NickNameContent, QuestContent);
            RegisterMateScreen();
            TutorialContent.ContentParam wait = Step(TutorialContent.TutorialMode.TutorialScreen, MateScreen);
            wait.mateComment = "Wait";
            TutorialContent.ContentParam hello = Step(TutorialContent.TutorialMode.TutorialScreen, MateScreen);
            // {name} is expected to be replaced by the player's name, which reads Tester here.
            hello.mateComment = "{name}, go!";
            RegisterReleasePhase(wait, hello);
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();

            Assert.True(game.RunUntil(() => Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Tester, go!"));
            QuestStartData quest = DataContainer.Instance.questStartData;
            Assert.Equal("Dragon", quest.bosses.Single().bossName);
            Assert.Equal(120, quest.timeLimit);
            // Positions 1 to 3 form the player's party in MemberUsers[0], and the character at
            // position 4, id 36, is the one member of MemberUsers[1].
            Assert.Equal(new[] { 18, 30, 72 }, quest.MemberUsers[0].character.Select(c => c.characterId));
            Assert.Equal(36, quest.MemberUsers[1].character.Single().characterId);
            Assert.Equal(5, quest.MemberUsers[0].character[0].characterDice.numbers[0].number);
            // The release phase content is expected to turn the fetched quest into a single quest
            // named after its dungeon.
            Assert.Equal(eQuestType.single, DataContainer.Instance.questData.questType);
            Assert.Equal("First Cave", DataContainer.Instance.questData.selectDungeonName);
            Assert.True(game.RunUntil(() => Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Tester, go!"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private const string BossContent = "SamplePanels/Tutorial/BossPhase/BossPhaseContent";
    private const string ReleasePath = "SamplePanels/Main/Quest/Window/Dungeon/ReleasePhase/ReleasePhase";
    private const string BossPath = "SamplePanels/Main/Quest/Window/Dungeon/BossPhase/BossPhase";

    /// <summary>A tutorial character with a die whose every face attacks once, and one attacking skill; the second is the fastest.</summary>
    private static string FullChara(int characterId, int position)
    {
        // Six faces numbered 1 to 6, each with one action named a plus its number (face 5's is
        // a5), which is why every dice message after the fixed fives reads a5 followed by a space.
        string faces = string.Join(",", Enumerable.Range(1, 6).Select(n => "{\"number\":\"" + n + "\",\"dice_number_id\":\"" + n + "\",\"actions\":[{\"action_id\":\"1\",\"action_name\":\"a" + n + "\",\"action_type_id\":\"1\",\"action_point\":\"1.0\",\"action_point_type\":\"1\",\"use_hp\":\"0\",\"turn_count\":\"0\",\"battle_action_type_id\":\"1\"}]}"));
        // Agility is 70 at position 2 and 60 minus ten times the position elsewhere: 50, 30 and 20
        // for positions 1, 3 and 4.
        return "{\"character_id\":\"" + characterId + "\",\"character_name\":\"C" + characterId + "\",\"character_level\":\"1\",\"hitpoint\":\"100\",\"attack\":\"40\",\"defense\":\"10\",\"heal\":\"20\",\"agility\":\"" + (position == 2 ? 70 : 60 - position * 10) + "\","
            + "\"battle_position\":\"" + position + "\",\"job_name\":\"Knight\",\"image1\":\"Chara/c1\",\"image2\":\"Chara/c2\",\"image3\":\"Chara/c3\",\"image4\":\"Chara/c4\",\"image5\":\"Chara/c5\",\"job_image1\":\"Job/j1\",\"dice\":{\"id\":\"" + characterId + "\",\"name\":\"d\",\"level\":\"1\",\"count\":\"6\",\"image1\":\"Dice/dice_1\",\"image2\":\"0\",\"numbers\":[" + faces + "]},"
            + "\"skills\":[{\"id\":\"1\",\"skill_id\":\"1\",\"name\":\"Slash\",\"description\":\"hits\",\"secret_flag\":\"0\",\"image1\":\"\",\"skill_actions\":[{\"id\":\"1\",\"action_id\":\"1\",\"action_type_id\":\"1\",\"battle_action_type_id\":\"1\",\"action_point_type\":\"1\",\"action_point\":\"1.0\",\"action_name\":\"a1\",\"times\":\"1\",\"rate\":\"100\",\"value\":\"0\",\"use_hp\":\"0\",\"turn_count\":\"0\"}]}]}";
    }

    /// <summary>
    /// The tutorial quest: the release phase content (the mate, a blank that moves the game to the
    /// release phase behind it, the description, the panel to open, the help button) and the boss
    /// phase content (its steps round the forced dice, the skill and the result).
    /// </summary>
    private static void RegisterTutorialQuest()
    {
        // Must come first: the next line loads the mate screen prefab back and registers it again
        // as the board description.
        RegisterMateScreen();
        EngineHost.RegisterAsset("SamplePanels/Tutorial/ReleasePhase/ReleasePhaseDescription2", Resources.Load<GameObject>(MateScreen));
        // The blank screen is also a Button so it can be tapped; this blank moves on by itself
        // after 0.5 seconds.
        EngineHost.RegisterAsset(BlankScreen, EngineHost.CreatePrefab("BlankScreen", typeof(RectTransform), typeof(TutorialBlankScreen), typeof(Button)));
        TutorialContent.ContentParam blank = Step(TutorialContent.TutorialMode.BlankScreen, BlankScreen);
        blank.autoTransitionTimer = 0.5f;
        // The three message updates after Mate("Open this panel") change the text on the mate
        // screen that step left open, and the play test taps through them one by one.
        RegisterReleasePhase(Mate("Wait"), Mate("{name}, go!"), blank, Step(TutorialContent.TutorialMode.GameScreenBackground),
            Described("SamplePanels/Tutorial/ReleasePhase/ReleasePhaseDescription2", "The board"),
            Mate("Open this panel"), Update("Well done"), Update("Help is here"), Update("Use it"), Step(TutorialContent.TutorialMode.GameScreen), Mate("The boss!"));
        // The boss content: a mate step ends with a game screen step (the screens go, the play goes on).
        TutorialContent.ContentParam back = Step(TutorialContent.TutorialMode.GameScreen);
        // The same back step object appears three times, so anything set on it, such as the
        // transitionButton below, holds at each place.
        RegisterContent(BossContent, typeof(TutorialBossPhase), Mate("Fight!"), Mate("Throw the dice"), back, Mate("Throw now"), Update("Next hero"),
            Mate("Now a skill"), back, Step(TutorialContent.TutorialMode.TutorialScreen, LeadPointChara), Face(), Face(), Face(), Mate("Tap it"), Update("Watch"), Mate("Help is here"), back);
        // The pointing screen for the hero whose turn it is: its mark over one of the four heroes' places.
        RegisterLeadPoint(LeadPointChara, screen =>
        {
            GameObject heroes = EngineHost.CreateUIObject("Characters", screen.transform);
            // Four hero places at x -405, -135, 135 and 405. The play test expects the mask's
            // right and left parts at -305 and -505, that is 100 either side of the first place,
            // -405, half the ViewRect's width of 200.
            foreach (float x in new[] { -405f, -135f, 135f, 405f }) EngineHost.CreateUIObject("Chara", heroes.transform).transform.localPosition = new Vector3(x, 0, 0);
            EngineHost.SetField(screen.AddComponent<TutorialBossPhaseGetActive>(), "characters", heroes);
        });
        // Loaded back after registration, so the TransitionButton goes onto the registered prefab
        // itself.
        GameObject boss = Resources.Load<GameObject>(BossContent);
        TransitionButton toGame = boss.AddComponent<TransitionButton>();
        toGame.TransitionMode = TransitionMode.ClosePopup;   // closes nothing: back to the game screen
        // Each boss step gets this one button, so whichever step hands control to the game uses
        // it; ContentParam is changed through the loop variable, so it is a class.
        foreach (TutorialContent.ContentParam step in boss.GetComponent<TutorialContent>().stepList) step.transitionButton = toGame;
        GameObject release = Resources.Load<GameObject>(QuestContent);
        TransitionButton toRelease = release.AddComponent<TransitionButton>();
        toRelease.PathList = new System.Collections.Generic.List<string> { ReleasePath };
        // The release steps get a button leading to ReleasePath, the release phase screen
        // RegisterQuestScreens registers.
        foreach (TutorialContent.ContentParam step in release.GetComponent<TutorialContent>().stepList) step.transitionButton = toRelease;
    }

    /// <summary>The release and boss phase screens (they reach for the scene's EasyTouch and canvases as they are built).</summary>
    private static void RegisterQuestScreens()
    {
        ReleaseScreen.RegisterPrefabs();
        // Screen(null) builds each screen and its gameObject is registered under the Main/Quest
        // path the tutorial opens; the play test calls this after Boot.
        EngineHost.RegisterAsset(ReleasePath, ReleaseScreen.Screen(null).gameObject);
        BossScreen.RegisterPrefabs();
        BossPhase boss = BossScreen.Screen(null);
        // A MenuButton child, so the play test can check that the tutorial hides it.
        EngineHost.CreateUIObject("MenuButton", boss.transform);
        EngineHost.RegisterAsset(BossPath, boss.gameObject);
        // A hero's icon opens the skill popup, which closes itself once a skill is chosen.
        TransitionButton icon = (TransitionButton)typeof(CharaLabel).GetField("transitionButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(Resources.Load<GameObject>(BossScreen.Dungeon + "BossPhase/CharaLabel").GetComponent<CharaLabel>());
        // The CharaLabel prefab's private transitionButton, reached by reflection, is set to open
        // the skill popup registered at this same path below.
        icon.TransitionMode = TransitionMode.OpenPopup;
        icon.Path = BossScreen.Dungeon + "BossPhase/SkillOugiPopup";
        GameObject skills = EngineHost.CreatePrefab("SkillOugiPopup", typeof(RectTransform), typeof(Animation), typeof(TransitionButton), typeof(SkillOugiPopup));
        skills.GetComponent<TransitionButton>().TransitionMode = TransitionMode.ClosePopup;
        // The popup's own button closes the popup itself, which is how it leaves once a skill is
        // chosen.
        skills.GetComponent<TransitionButton>().ClosePopup = skills;
        EngineHost.CreateUIObject("TransitionConfirm", skills.transform).AddComponent<TransitionButton>();
        // Three skill slots, each given a Button and a Text; the play test expects only the first
        // to be active, for the one skill each character has.
        GameObject[] slots = Enumerable.Range(0, 3).Select(i => EngineHost.CreateUIObject("Skill" + i, skills.transform)).ToArray();
        EngineHost.SetField(skills.GetComponent<SkillOugiPopup>(), "SkillOugiObj", slots);
        EngineHost.SetField(skills.GetComponent<SkillOugiPopup>(), "SkillOugiButton", slots.Select(o => o.AddComponent<Button>()).ToArray());
        EngineHost.SetField(skills.GetComponent<SkillOugiPopup>(), "SkillOugiText", slots.Select(o => EngineHost.CreateUIObject("Text", o.transform).AddComponent<Text>()).ToArray());
        EngineHost.RegisterAsset(icon.Path, skills);
        BossScreen.RegisterResult();
        // Two boss phase help prefabs, each built like the release phase one with a DrataniaButton
        // on a HelpButton child.
        foreach (string help in new[] { "Tutorial_BossPhase_HelpButton", "Tutorial_BossPhase_HelpButtonImage" })
        {
            GameObject button = EngineHost.CreatePrefab(help, typeof(RectTransform), typeof(TutorialHelpButtonDisp));
            EngineHost.SetField(button.GetComponent<TutorialHelpButtonDisp>(), "helpButton", EngineHost.CreateUIObject("HelpButton", button.transform).AddComponent<DrataniaButton>());
            EngineHost.RegisterAsset("SamplePanels/Tutorial/BossPhase/" + help, button);
        }
    }

    private static TutorialContent.ContentParam Described(string path, string comment)
    {
        // A TutorialScreen step on any screen with a message; the board description uses it with
        // the mate screen prefab registered under another path.
        TutorialContent.ContentParam step = Step(TutorialContent.TutorialMode.TutorialScreen, path);
        step.mateComment = comment;
        return step;
    }

    private static TutorialContent.ContentParam Face()
    {
        TutorialContent.ContentParam step = Step(TutorialContent.TutorialMode.MateGraphicUpdate);
        // A graphic step that sets the mate picture to diff1 and leaves the message as it is.
        step.mateGraphicState = TutorialMateScreen.MateGraphicState.diff1;
        return step;
    }

    private static TutorialContent.ContentParam Update(string comment)
    {
        // A message step that changes the text on the mate screen already open, with no screen of
        // its own.
        TutorialContent.ContentParam step = Step(TutorialContent.TutorialMode.MateMessageUpdate);
        step.mateComment = comment;
        return step;
    }

    [Fact]
    public void TheTutorialQuestIsPlayedOnTheFixedBoardAndDiceToItsResult()
    {
        using (GameHarness game = new GameHarness())
        {
            // TutorialQuest with three edits by string replacement (a 30 time limit, boss images
            // and a stage image) plus four FullChara characters. A Replace whose text is not found
            // changes nothing, so TutorialQuest must keep these substrings.
            game.SetAnswer("tutorial/start", TutorialQuest.Replace("\"time_limit\":\"120\"", "\"time_limit\":\"30\"").Replace("\"name\":\"Dragon\"", "\"name\":\"Dragon\",\"image1\":\"Boss/b1\",\"image2\":\"Boss/b2\"").Replace("\"bosses\"", "\"image1\":\"Stage/s1\",\"bosses\"") + FullChara(18, 1) + "," + FullChara(30, 2) + "," + FullChara(72, 3) + "," + FullChara(36, 4) + "]}");
            // The answer posted to at the win; its reward_coin of 100 is what the result screen is
            // expected to show.
            game.SetAnswer("tutorial/result", "{\"rank_up\":0,\"got_rewards\":{\"reward_exp\":\"10\",\"reward_coin\":\"100\",\"reward_ability_stone\":\"1\"}}");
            // The release phase is at index 1, the boss phase at 2 and the guide at 3, matching
            // the progress checks of 2 and 3 later.
            RegisterControl(NickNameContent, QuestContent, BossContent, GuideContent);
            RegisterGuide();
            RegisterTutorialQuest();
            // The release phase's help: one page that starts by itself, opened by the help button.
            RegisterHelp("SamplePanels/Tutorial/ReleasePhase/Tutorial_ReleasePhase_Help", 1, true);
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            // Skills and effects are both off, so the skill step runs with no confirmation and no
            // cut-in.
            PlayerPrefs.SetInt(ConstantValue.Common.KeySkill, ConstantValue.Menu.Option.OFF);
            PlayerPrefs.SetInt(ConstantValue.Common.KeyEffect, ConstantValue.Menu.Option.OFF);
            game.Boot();
            // The quest screens are built only once the game has booted.
            RegisterQuestScreens();

            TapMate(game, "Tester, go!");
            // A longer wait limit, since the description comes after the blank and the game's move
            // to the release phase.
            Assert.True(game.RunUntil(() => Exists("ReleasePhaseDescription2") && Find("ReleasePhaseDescription2").GetComponentInChildren<Text>().text == "The board", 3000));
            EngineHost.RunSeconds(0.2f);
            Find("ReleasePhaseDescription2").GetComponent<TutorialMateScreen>().OnClickDownMessage();
            Find("ReleasePhaseDescription2").GetComponent<TutorialMateScreen>().OnClickUpMessage();
            Assert.True(game.RunUntil(() => Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Open this panel"));
            ReleasePhasePhoton board = UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>();
            // A touch start through EasyTouch on panelArray[4, 3] stands for the player opening
            // the panel the mate points to.
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchStart(new HedgehogTeam.EasyTouch.Gesture { pickedObject = board.panelArray[4, 3] });
            Assert.True(game.RunUntil(() => Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Well done"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TutorialHelpButtonDisp>());
            TapMate(game, "Well done");
            TapMate(game, "Help is here");
            TapMate(game, "Use it");
            // The help button stops the count until its page is closed.
            DrataniaButton help = Find("HelpButton").GetComponent<DrataniaButton>();
            Assert.True(game.RunUntil(() => help.interactable));
            help.OnPointerClick(new PointerEventData(EventSystem.current));
            GameObject page = ShownPage(game, 0);
            CountDownTimer timer = UnityEngine.Object.FindObjectOfType<CountDownTimer>();
            // The count is expected to stand still: MasterTime is the same after two seconds with
            // the help page open.
            float left = timer.MasterTime;
            EngineHost.RunSeconds(2f);
            Assert.Equal(left, timer.MasterTime);
            // The page's CloseButton is wired to OnClickCloseModal by hand before the click.
            Click(page.transform.Find("CloseButton").gameObject, page.GetComponent<TutorialHelpModalScreen>().OnClickCloseModal);
            Assert.True(game.RunUntil(() => Help() == null));
            // The player plays on until the time is up; the boss phase comes and the help button goes.
            Assert.True(game.RunUntil(() => Exists("BossPhase"), 3000));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialHelpButtonDisp>() == null, 10));
            Assert.Equal(1, DataContainer.Instance.dungeonMultiData.TigersEyeCount.Sum());   // the fixed pattern's one tiger's eye, under the pointed panel
            // The mate comes back once the move to the boss has played out.
            Assert.True(game.RunUntil(() => Exists("MateScreen")));
            Assert.Null(UnityEngine.Object.FindObjectOfType<ReleaseToBoss>());
            TapMate(game, "The boss!");

            // The boss phase content follows, on the quest the release phase turned into a single quest.
            Assert.True(game.RunUntil(() => Exists("BossPhaseContent") && Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Throw the dice"));
            // Progress 2 is the boss content's index in the list.
            Assert.Equal(2, ClientPrefs.Instance.tutorialProgress);
            Assert.Equal(eQuestType.single, DataContainer.Instance.questData.questType);
            BossPhase phase = Find("BossPhase").GetComponent<BossPhase>();
            // The tutorial is expected to hide the boss screen's menu button.
            Assert.False(phase.transform.Find("MenuButton").gameObject.activeSelf);
            TapMate(game, "Throw the dice");

            // The first throw shows the tutorial's fixed dice: both fives.
            Assert.True(game.RunUntil(() => MateSays("Throw now") && phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
            BossPhaseTests.Throw(phase);
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == "DiceMessage" && t.text != "")));
            // Only the messages with text are checked.
            Assert.All(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "DiceMessage" && t.text != ""), t => Assert.Equal("a5 ", t.text));   // each face's action is named after it
            Assert.True(game.RunUntil(() => MateSays("Now a skill"), 3000));
            TapMate(game, "Now a skill");

            // The pointing screen opens round the hero whose turn it is, the first (the owner of the one tiger's eye, whose first skill it frees).
            Assert.True(game.RunUntil(() => Exists("LeadPointChara")));
            // Two frames let the pointing screen lay out its mask before positions are read.
            EngineHost.RunFrames(2);
            Transform lead = Find("LeadPointChara").transform;
            // Both parts keep y 300, the ViewRect's y from RegisterLeadPoint, while x follows the
            // first hero's place.
            Assert.Equal((new Vector3(-305, 300, 0), new Vector3(-505, 300, 0)), (lead.Find("BlackScreen/Right").localPosition, lead.Find("BlackScreen/Left").localPosition));
            Assert.True(lead.Find("BlackScreen").gameObject.activeSelf && lead.Find("PointMark").gameObject.activeSelf);
            // The skill: the hero's icon opens the popup, a skill is chosen (no confirmation, no cut-in: both options off).
            CharaLabel label = CharaLabel.GetCharaLabel(phase.nextChara);
            Button frame = label.transform.Find("turnFrame").GetComponent<Button>();
            frame.onClick.AddListener(label.OnClickIcon);
            frame.OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.True(game.RunUntil(() => MateSays("Tap it") && Exists("SkillOugiPopup") && !Exists("LeadPointChara")));
            // The popup is expected to be placed under the SubPanelRoot object.
            Assert.Equal(GameObject.FindWithTag("SubPanelRoot").transform, Find("SkillOugiPopup").transform.parent);
            SkillOugiPopup popup = Find("SkillOugiPopup").GetComponent<SkillOugiPopup>();
            Button first = popup.transform.Find("Skill0").GetComponent<Button>();
            Assert.False(popup.transform.Find("Skill1").gameObject.activeSelf);
            // OnClickSkillOugiButton(0) chooses the first skill.
            first.onClick.AddListener(() => popup.OnClickSkillOugiButton(0));
            first.OnPointerClick(new PointerEventData(EventSystem.current));
            TapMate(game, "Help is here");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialHelpButtonDisp>() != null));

            // The player throws on until the boss falls; the result comes.
            DiceShoot shoot = phase.transform.Find("DiceShootTrigger").GetComponent<DiceShoot>();
            // At most 40 throws. Each pass waits until the result shows or the player may throw
            // (dice enabled, player's turn, no skill running); the loop stops once the result
            // exists or a wait runs out.
            for (int i = 0; i < 40 && game.RunUntil(() => Exists("Result") || shoot.IsDiceEnable && phase.IsPlayerTurn && !phase.isSkillRunning, 3000) && !Exists("Result"); i++)
            {
                BossPhaseTests.Throw(phase);
                EngineHost.RunFrames(2);
            }
            Assert.True(game.RunUntil(() => Exists("Result") && !TransitionManager.Instance.IsTransitioning, 3000));
            Assert.Equal(BossPhase.ePhaseStatus.BossPhaseWon, phase.phaseStatus);
            // StartsWith allows more after tutorial/result; exactly one such post must exist, and
            // its result field of 1 goes with BossPhaseWon.
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path.StartsWith("tutorial/result"));
            Assert.Equal("1", post.Fields["result"]);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialHelpButtonDisp>());
            Assert.Equal(GameObject.FindWithTag("SubPanelRoot").transform, Find("Result").transform.parent);
            // rewardCoinParam is a private Text on DispResult, read by reflection; 100 matches
            // reward_coin in the result answer.
            Assert.Equal("100", ((Text)typeof(DispResult).GetField("rewardCoinParam", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Find("Result").GetComponent<DispResult>())).text);
            SwitchFriendRequest friend = Find("Result").GetComponent<SwitchFriendRequest>();
            // In the tutorial the friend request path is expected to be the Dummy path.
            Assert.Equal(new[] { "SamplePanels/Tutorial/Dummy" }, friend.friendConfirmPath);

            // The result's button leaves it; the tutorial moves on to its next content.
            friend.SwitchFriendRequestPath();
            Assert.True(game.RunUntil(() => Exists("GuideContent") && !Exists("Result"), 3000));
            // 3 is the guide's index; it is saved both in ClientPrefs and under the Tutorial key
            // in PlayerPrefs, which boot reads to resume.
            Assert.Equal(3, ClientPrefs.Instance.tutorialProgress);
            Assert.Equal(3, PlayerPrefs.GetInt("Tutorial"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- rules the jobs rest on ----

    [Theory]
    [InlineData("Mr.sex")]
    [InlineData("死神")]
    [InlineData(" Hero")]
    [InlineData("A\U0001F600")]
    public void AnNgNameIsRefusedBeforeAnyRequest(string name)
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, GuideContent);
            RegisterNickName();
            game.Boot();
            Assert.True(game.RunUntil(() => Exists("InputNickName")));

            // Each name is expected to be refused by the nickname screen itself: an NG popup
            // opens, the field is cleared, the apply button is disabled, nothing is posted and
            // progress stays at 0.
            EnterName(name);
            // A fixed thirty frames rather than a wait, since the checks are about what must not
            // happen.
            EngineHost.RunFrames(30);

            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("NickNameNGPopup"));
            Assert.Empty(game.Server.ReceivedPosts);
            Assert.Equal("", Find("InputNickName").GetComponentInChildren<InputField>().text);
            Assert.False(Find("InputNickName").GetComponentInChildren<Button>().interactable);
            Assert.Equal(0, ClientPrefs.Instance.tutorialProgress);
        }
    }

    [Fact]
    public void AFailedRegistrationOpensTheErrorPopupAndStaysOnTheNickName()
    {
        using (GameHarness game = new GameHarness())
        {
            // An answer carrying an error_code stands for a failed registration.
            game.SetAnswer("auth/add_user", "{\"error_code\":\"500\",\"error_message\":\"down\"}");
            RegisterControl(NickNameContent, GuideContent);
            RegisterNickName();
            game.Boot();
            Assert.True(game.RunUntil(() => Exists("InputNickName")));

            EnterName("Hero");

            Assert.True(game.RunUntil(() => Exists("ConnectionErrorPopup")));
            Assert.True(Exists("InputNickName"));
            // Nothing is saved: no uid, and progress stays at 0.
            Assert.Equal("", PlayerPrefs.GetString("uid"));
            Assert.Equal(0, ClientPrefs.Instance.tutorialProgress);
        }
    }

    [Fact]
    public void ASavedProgressPastTheListRestartsAtTheFirstContent()
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, GuideContent);
            RegisterNickName();
            PlayerPrefs.SetString("uid", "U0001");
            // 7 is past the two-entry list, so the tutorial is expected to start over at index 0,
            // the nickname screen.
            PlayerPrefs.SetInt("Tutorial", 7);
            game.Boot();

            Assert.True(game.RunUntil(() => Exists("InputNickName")));
            Assert.False(Exists("GuideContent"));
        }
    }

    // ---- help and modal screens ----

    private const string HomeGuide = "SamplePanels/Tutorial/Guide/HomeGuide";

    /// <summary>
    /// A guide prefab: TutorialHelpContent waiting for TutorialGuide to start it, and its pages
    /// (hidden until shown), each a TutorialHelpModalScreen; the last page has the close button.
    /// </summary>
    internal static void RegisterHelp(string path, int pages, bool autoStart = false)
    {
        // pages must be at least 1, since the close button goes on list[pages - 1].
        GameObject guide = EngineHost.CreatePrefab(System.IO.Path.GetFileName(path), typeof(RectTransform), typeof(TutorialHelpContent));
        GameObject[] list = new GameObject[pages];
        for (int i = 0; i < pages; i++)
        {
            list[i] = EngineHost.CreateUIObject("Page" + i, guide.transform);
            list[i].AddComponent<Animation>();
            TutorialHelpModalScreen page = list[i].AddComponent<TutorialHelpModalScreen>();
            // firstModal and lastModal mark the ends; the flick test expects no turn before page 0
            // or after the last page.
            EngineHost.SetField(page, "firstModal", i == 0);
            EngineHost.SetField(page, "lastModal", i == pages - 1);
            // Every page starts hidden; ShownPage waits for the one the guide activates.
            list[i].SetActive(false);
        }
        EngineHost.CreateUIObject("CloseButton", list[pages - 1].transform).AddComponent<Button>();
        EngineHost.SetField(guide.GetComponent<TutorialHelpContent>(), "pageList", list);
        // isAutoStart is true only for the release phase help, which the help button opens.
        EngineHost.SetField(guide.GetComponent<TutorialHelpContent>(), "isAutoStart", autoStart);
        EngineHost.RegisterAsset(path, guide);
    }

    /// <summary>The home screen prefab, with the parts Home reads.</summary>
    private static void RegisterHome()
    {
        // Home goes at GameControllerPaths[0], where both a finished player's boot and the
        // tutorial's end lead.
        EngineHost.RegisterAsset(MainScene.GameControllerPaths[0], EngineHost.CreatePrefab("Home", typeof(Home), typeof(TransitionButton), typeof(HomeBadgeController)));
    }

    /// <summary>A player past the tutorial, booted to the home screen.</summary>
    private static void BootHome(GameHarness game)
    {
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        PlayerPrefs.SetString("uid", "U0001");
        // -1 marks the tutorial as done, so boot goes to Home rather than into the tutorial.
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        Assert.True(game.RunUntil(() => Exists("Home") && !TransitionManager.Instance.IsTransitioning));
    }

    private static TutorialHelpContent Help() { return UnityEngine.Object.FindObjectOfType<TutorialHelpContent>(); }

    /// <summary>Waits until the shown page has finished entering and the buttons are free again.</summary>
    internal static GameObject ShownPage(GameHarness game, int index)
    {
        // Waits for the page to be active and the ButtonBlocker's Block to be off, then runs two
        // more frames before returning it.
        Assert.True(game.RunUntil(() => Help() != null && Help().transform.Find("Page" + index).gameObject.activeSelf && !Blocked()));
        EngineHost.RunFrames(2);
        return Help().transform.Find("Page" + index).gameObject;
    }

    /// <summary>
    /// FindWithTag returns null when no object has the ButtonBlocker tag, and this line then
    /// throws, so it only works once the game has booted.
    /// </summary>
    private static bool Blocked() { return GameObject.FindWithTag("ButtonBlocker").transform.Find("Block").gameObject.activeSelf; }

    /// <summary>A finger put down on the page and lifted dx pixels to the side.</summary>
    private static void Flick(GameObject page, float dx)
    {
        InputTouchBase touch = page.GetComponent<InputTouchBase>();
        // Down at (540, 960) and up dx to the side at the same height, so dx -300 lifts at x 240,
        // a leftward flick.
        touch.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(540, 960) });
        touch.OnPointerUp(new PointerEventData(EventSystem.current) { position = new Vector2(540 + dx, 960) });
    }

    private static void Click(GameObject button, UnityEngine.Events.UnityAction handler)
    {
        // Adds the handler the prefab would wire, then clicks; onClick only runs while the button
        // is active and interactable.
        button.GetComponent<Button>().onClick.AddListener(handler);
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }

    [Fact]
    public void HomeShowsItsGuideOnceItsPagesTurnByFlickAndTheButtonClosesIt()
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterHome();
            RegisterHelp(HomeGuide, 2);
            // TakeOverFlg is set before boot, and Home is expected to show its guide on this first
            // open.
            PlayerPrefs.SetInt(ConstantValue.Common.TakeOverFlg, 1);
            BootHome(game);

            GameObject first = ShownPage(game, 0);
            Assert.Equal(GameObject.FindWithTag("SubPanelRoot").transform, Help().transform.parent);
            // The guide is marked READ in PlayerPrefs as soon as it shows, which is why the second
            // ShowTutorialGuide call opens nothing.
            Assert.Equal(ClientPrefs.TutorialGuide.READ, PlayerPrefs.GetInt(ConstantValue.TutorialGuide.Home));
            Flick(first, -300);
            first.GetComponent<TutorialHelpModalScreen>().ScreenOutEvent();   // the event at the end of its MordalOut clip
            GameObject last = ShownPage(game, 1);
            Assert.False(first.activeSelf);

            Click(last.transform.Find("CloseButton").gameObject, last.GetComponent<TutorialHelpModalScreen>().OnClickCloseModal);
            Assert.True(game.RunUntil(() => Help() == null));
            Assert.False(Blocked());

            // Asking again after the guide was read is expected to open no guide.
            UnityEngine.Object.FindObjectOfType<Home>().ShowTutorialGuide();
            EngineHost.RunFrames(5);
            Assert.Null(Help());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Theory]
    [InlineData(1, -300f, 2)]  // leftward: the next page
    [InlineData(1, 300f, 0)]   // rightward: the page before
    [InlineData(1, -90f, 1)]   // a drag of 100 or less turns no page
    [InlineData(0, 300f, 0)]   // nothing before the first page
    [InlineData(2, -300f, 2)]  // nothing after the last page
    public void AGuidePageTurnsByTheFlicksDirectionWithinItsPages(int from, float dx, int to)
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterHelp("SamplePanels/Tutorial/Guide/QuestGuide", 3);
            BootHome(game);
            // Opens the quest guide by its key on a player already at Home.
            TutorialGuide.ShowModal(TransitionManager.Instance, ConstantValue.TutorialGuide.Quest);
            GameObject page = ShownPage(game, 0);
            // Turns forward to page from, waiting for each page to be shown before the next flick.
            for (int i = 0; i < from; i++)
            {
                Flick(page, -300);
                page = ShownPage(game, i + 1);
            }

            Flick(page, dx);
            // 1.2 seconds lets any page turn finish. With from 1 and dx -90 the finger moves 90
            // pixels, within the 100 that turns no page, so currentIndex stays 1.
            EngineHost.RunSeconds(1.2f);

            Assert.Equal(to, Help().currentIndex);
            Assert.True(ShownPage(game, to).activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private const string ModalScreen = "SamplePanels/Tutorial/Modal/ExplainModal";

    /// <summary>The red modal with its out clip and the button over it that takes the tap.</summary>
    private static void RegisterModal()
    {
        // The modal is also its own Button, so the tap lands on the modal itself.
        GameObject modal = EngineHost.CreatePrefab("ExplainModal", typeof(RectTransform), typeof(Animation), typeof(TutorialMordalScreen), typeof(Button));
        EngineHost.RegisterAsset(ModalScreen, modal);
    }

    private static TutorialContent.ContentParam Mate(string comment)
    {
        TutorialContent.ContentParam step = Step(TutorialContent.TutorialMode.TutorialScreen, MateScreen);
        step.mateComment = comment;
        return step;
    }

    [Fact]
    public void AModalStepOpensOverTheMateAndOneTapOnItMovesToTheNextStep()
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, GuideContent);
            RegisterMateScreen();
            RegisterModal();
            // Step indexes: Look 0, the modal 1, Next 2, End 3.
            RegisterContent(GuideContent, null, Mate("Look"), Step(TutorialContent.TutorialMode.MordalScreen, ModalScreen), Mate("Next"), Mate("End"));
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();

            TapMate(game, "Look");
            Assert.True(game.RunUntil(() => Exists("ExplainModal") && !Blocked()));
            Assert.True(Exists("MateScreen"));
            TutorialMordalScreen modal = Find("ExplainModal").GetComponent<TutorialMordalScreen>();
            // Two clicks in a row, yet only one step is expected to advance, so currentIndex ends
            // at 2 (Next), not 3 (End).
            Click(modal.gameObject, modal.OnClickMordalEvent);
            Click(modal.gameObject, modal.OnClickMordalEvent);
            modal.ScreenOutEvent();   // the event at the end of its MordalOut clip

            Assert.True(game.RunUntil(() => !Exists("ExplainModal") && Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Next"));
            Assert.Equal(2, Find("GuideContent").GetComponent<TutorialContent>().currentIndex);
            Assert.True(game.RunUntil(() => !Blocked()));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private const string BlankScreen = "SamplePanels/Tutorial/BlankScreen";

    [Theory]
    [InlineData(1f, false)]   // moves on by itself after its time
    [InlineData(0f, true)]    // without a time, waits for the tap
    public void ABlankStepShowsTheNextStepsModalAndMovesOnAfterItsTimeOrATap(float seconds, bool tap)
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, GuideContent);
            RegisterMateScreen();
            RegisterModal();
            EngineHost.RegisterAsset(BlankScreen, EngineHost.CreatePrefab("BlankScreen", typeof(RectTransform), typeof(TutorialBlankScreen), typeof(Button)));
            TutorialContent.ContentParam blank = Step(TutorialContent.TutorialMode.BlankScreen, BlankScreen);
            // A time of 0 means the blank waits for a tap.
            blank.autoTransitionTimer = seconds;
            RegisterContent(GuideContent, null, blank, Step(TutorialContent.TutorialMode.MordalScreen, ModalScreen), Mate("Next"));
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();

            // The blank step is expected to show the next step's modal together with it.
            Assert.True(game.RunUntil(() => Exists("BlankScreen") && Exists("ExplainModal")));
            // After 1.5 seconds a blank with 1 second has moved on, while one with no time is
            // still waiting.
            EngineHost.RunSeconds(1.5f);
            if (tap)
            {
                Assert.True(Exists("BlankScreen"));
                Click(Find("BlankScreen"), Find("BlankScreen").GetComponent<TutorialBlankScreen>().OnClickScreenEvent);
            }

            Assert.True(game.RunUntil(() => !Exists("BlankScreen") && Exists("MateScreen") && Find("MateScreen").GetComponentInChildren<Text>().text == "Next"));
            Assert.True(game.RunUntil(() => !Blocked()));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TheMateDimsTheBackgroundWhenAskedAndChangesItsPictureOnAGraphicStep()
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, GuideContent);
            RegisterMateScreen();
            // Four sprites at indexes 0 to 3, put on the registered mate screen before boot.
            Sprite[] faces = Enumerable.Range(0, 4).Select(i => Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
            EngineHost.SetField(Resources.Load<GameObject>(MateScreen).GetComponent<TutorialMateScreen>(), "mateSprites", faces);
            TutorialContent.ContentParam hello = Mate("Hi");
            // enableBlackGround is expected to show BlackScreen at half opacity, alpha 0.5.
            hello.enableBlackGround = true;
            TutorialContent.ContentParam smile = Step(TutorialContent.TutorialMode.MateGraphicUpdate);
            smile.mateGraphicState = TutorialMateScreen.MateGraphicState.diff2;
            TutorialContent.ContentParam bye = Step(TutorialContent.TutorialMode.MateMessageUpdate);
            bye.mateComment = "Bye";
            RegisterContent(GuideContent, null, hello, smile, bye);
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();

            TapMate(game, "Hi");
            Transform mate = Find("MateScreen").transform;
            Assert.Equal(0.5f, mate.Find("BlackScreen").GetComponent<Image>().color.a);
            // diff2 is expected to show faces[2], and the block screen to be off afterwards.
            Assert.True(game.RunUntil(() => mate.Find("MateImage").GetComponent<Image>().sprite == faces[2]));
            Assert.False(mate.Find("BlockScreen").gameObject.activeSelf);
            // The graphic step leaves the message at Hi, so the same text is tapped again to reach
            // Bye.
            TapMate(game, "Hi");
            Assert.True(game.RunUntil(() => mate.GetComponentInChildren<Text>().text == "Bye"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private const string LeadPointScreen = "SamplePanels/Tutorial/LeadPoint/LeadPointScreen";
    private const string LeadPointChara = "SamplePanels/Tutorial/LeadPoint/LeadPointChara";

    /// <summary>The pointing screen: the mark, the black mask in four parts around the area, and the block screen (then build's parts).</summary>
    private static void RegisterLeadPoint(string path = LeadPointScreen, Action<GameObject> build = null)
    {
        GameObject screen = EngineHost.CreatePrefab(System.IO.Path.GetFileName(path), typeof(RectTransform), typeof(TutorialLeadPointScreen));
        TutorialLeadPointScreen lead = screen.GetComponent<TutorialLeadPointScreen>();
        GameObject black = EngineHost.CreateUIObject("BlackScreen", screen.transform);
        foreach (string part in new[] { "Top", "Bottom", "Right", "Left" }) EngineHost.CreateUIObject(part, black.transform);
        RectTransform view = EngineHost.CreateUIObject("ViewRect", screen.transform).GetComponent<RectTransform>();
        // ViewRect is centred at (100, 300) and is 200 by 100. The touch test expects Top at y 350
        // (300 plus half of 100), Right at x 200 (100 plus half of 200), and Left as tall as the
        // area, 100.
        view.localPosition = new Vector3(100, 300, 0);
        view.sizeDelta = new Vector2(200, 100);
        EngineHost.SetField(lead, "pointMark", EngineHost.CreateUIObject("PointMark", screen.transform));
        EngineHost.SetField(lead, "blockScreen", EngineHost.CreateUIObject("BlockScreen", screen.transform));
        EngineHost.SetField(lead, "blackScreen", black);
        // viewRect is a public field, set directly rather than through SetField.
        lead.viewRect = view;
        lead.enableCancelling = true;
        // build adds extra parts, such as the boss phase's hero places, before the prefab is
        // registered.
        if (build != null) build(screen);
        EngineHost.RegisterAsset(path, screen);
    }

    [Theory]
    [InlineData(650f, 1270f, true)]    // inside the area: the mask opens while the finger stays
    [InlineData(900f, 1270f, false)]   // beside it: nothing opens
    public void ThePointingScreenMasksAroundItsAreaAndOpensWhileTheAreaIsTouched(float x, float y, bool opens)
    {
        using (GameHarness game = new GameHarness())
        {
            RegisterControl(NickNameContent, GuideContent);
            RegisterLeadPoint();
            RegisterContent(GuideContent, null, Step(TutorialContent.TutorialMode.TutorialScreen, LeadPointScreen));
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", 1);
            game.Boot();
            // The screen-space canvas takes the screen's size.
            GameObject.FindWithTag("MainCanvas").GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            Assert.True(game.RunUntil(() => Exists("LeadPointScreen")));
            EngineHost.RunFrames(2);
            Transform screen = Find("LeadPointScreen").transform;
            Assert.Equal(new Vector3(0, 350, 0), screen.Find("BlackScreen/Top").localPosition);
            Assert.Equal(new Vector3(200, 300, 0), screen.Find("BlackScreen/Right").localPosition);
            Assert.Equal(100f, screen.Find("BlackScreen/Left").GetComponent<RectTransform>().sizeDelta.y);

            // One point keeps a finger down across frames; calling with none, as below, lifts it.
            EngineHost.SetTouches(new Vector2(x, y));
            EngineHost.RunFrames(2);
            // While the area is touched the mask and mark hide and the block screen shows; a touch
            // beside it changes none of them.
            Assert.Equal(!opens, screen.Find("BlackScreen").gameObject.activeSelf);
            Assert.Equal(!opens, screen.Find("PointMark").gameObject.activeSelf);
            Assert.Equal(opens, screen.Find("BlockScreen").gameObject.activeSelf);

            EngineHost.SetTouches();
            EngineHost.RunFrames(2);
            Assert.True(screen.Find("BlackScreen").gameObject.activeSelf);
            Assert.False(screen.Find("BlockScreen").gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private const string InternalPopup = "SamplePanels/Tutorial/InternalPopup";

    [Fact]
    public void AnInternalPopupBlocksTheScreenWhileItOpensAndItsButtonClosesIt()
    {
        using (GameHarness game = new GameHarness())
        {
            GameObject prefab = EngineHost.CreatePrefab("InternalPopup", typeof(RectTransform), typeof(Animation), typeof(TutorialInternalPopup));
            EngineHost.SetField(prefab.GetComponent<TutorialInternalPopup>(), "anim", prefab.GetComponent<Animation>());
            EngineHost.CreateUIObject("CloseButton", prefab.transform).AddComponent<Button>();
            EngineHost.RegisterAsset(InternalPopup, prefab);
            BootHome(game);

            // Made straight from ResourceManager and put under PanelRoot, outside any tutorial
            // step.
            GameObject popup = ResourceManager.Instance.GetPrefab(InternalPopup);
            popup.transform.SetParent(GameObject.FindWithTag("PanelRoot").transform, false);
            EngineHost.RunFrames(2);
            // Two frames in, the ButtonBlocker is expected to be on while the popup opens, and to
            // turn off afterwards.
            Assert.True(Blocked());
            Assert.True(game.RunUntil(() => !Blocked()));

            Click(popup.transform.Find("CloseButton").gameObject, popup.GetComponent<TutorialInternalPopup>().OnClickClose);
            // Half a second after the close click the screen is still blocked while the popup
            // leaves.
            EngineHost.RunSeconds(0.5f);
            Assert.True(Blocked());
            // Unity's equality makes a destroyed object compare equal to null, so this waits for
            // the popup to be destroyed.
            Assert.True(game.RunUntil(() => popup == null));
            Assert.False(Blocked());
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
