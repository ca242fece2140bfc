/*
 * Plays the multiplayer flows by pressing buttons wired as their prefabs would be, against a
 * StandInPhotonServer started per test on port 0, so it takes a free port, and a GameHarness
 * booted through MultiTests.Boot. Each test registers the prefabs it will reach before opening a
 * screen, because transitions load them by the registered path. Wire adds persistent onClick
 * listeners, To fills a TransitionButton's path list, and CharaScreens.Click presses a button.
 * Every step waits with MultiTests.Until, usually together with Idle, before the next click. Every
 * test ends by asserting that EngineHost.Exceptions is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using PhotonServer;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The multiplayer jobs as a player does them from the buttons: joining by a room's number, making a
/// room on a stage, the standby window's toggles and back button, the deck chosen before joining, and
/// a member losing the room in the boss phase, the master's first turn there. The other phone is a raw client (PhotonTestClient).
/// </summary>
public class MultiJobTests
{
    /// <summary>
    /// The asset paths that prefabs are registered under and that path lists name. A three-entry
    /// list names the footer, the header panel and then the window to show.
    /// </summary>
    private const string Footer = "SamplePanels/Main/Footer";
    private const string MultiQuestPath = "SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest";
    private const string DeckChoicePath = "SamplePanels/Main/Quest/MultiQuest/Window/MultiPlaySelectDeck";
    private const string AcceptPath = "SamplePanels/Main/Quest/MultiQuest/Window/MultiQuestAccept";
    private const string NoRoomPopupPath = "SamplePanels/Main/Quest/MultiQuest/Popup/RoomCodeFailedPopup";
    /// <summary>
    /// A prefix, not a full path: the dungeon prefabs' names are appended to it, e.g. "Map0_World0"
    /// or "SelectStageWindow".
    /// </summary>
    private const string DungeonPrefab = "SamplePanels/Main/Quest/DungeonPrefab/";

    /// <summary>
    /// Reads the same controller that MultiTests uses, so the asserts here see the game's own
    /// Photon client state.
    /// </summary>
    private static PhotonController Photon { get { return MultiTests.Photon; } }

    /// <summary>
    /// Gives null when no such object is found, so one helper serves both to wait for a screen to
    /// appear and to assert that it is gone.
    /// </summary>
    private static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    /// <summary>
    /// True once no transition runs; a click made during a transition is dropped, so waits before a
    /// click include it.
    /// </summary>
    private static bool Idle { get { return !TransitionManager.Instance.IsTransitioning; } }

    /// <summary>A button of a prefab whose onClick the inspector wires to these calls.</summary>
    private static GameObject Wire(GameObject go, params UnityAction[] calls)
    {
        // Reuses a Button the object already has, so further listeners join its onClick instead of
        // adding a second Button. The listeners run in the order given, which matters where a
        // popup's own handler must run before its transition.
        Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        foreach (UnityAction call in calls) UnityEventTools.AddPersistentListener(button.onClick, call);
        return go;
    }

    private static TransitionButton To(GameObject go, params string[] paths)
    {
        // Replaces the whole path list but leaves TransitionMode as it was, so callers that need
        // another mode set it themselves.
        TransitionButton transition = go.GetComponent<TransitionButton>() ?? go.AddComponent<TransitionButton>();
        transition.PathList = new List<string>(paths);
        return transition;
    }

    /// <summary>A popup prefab with a button "Close" set to close it; returns the button for its onClick.</summary>
    private static GameObject Popup(string path, params System.Type[] components)
    {
        // The prefab is named after the path's last segment, e.g. "Photon/PhotonDisconnectPopup"
        // gives "PhotonDisconnectPopup"; with no slash LastIndexOf gives -1 and the whole path is
        // used. RectTransform comes before the extra components.
        GameObject popup = EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1), new[] { typeof(RectTransform) }.Concat(components).ToArray());
        GameObject close = EngineHost.CreateUIObject("Close", popup.transform);
        // The Close button is set to close this popup, but nothing is wired to its onClick here;
        // the caller either wires DoTransition or changes the mode first, as the disconnect test
        // does.
        TransitionButton closing = close.AddComponent<TransitionButton>();
        closing.TransitionMode = TransitionMode.ClosePopup;
        closing.ClosePopup = popup;
        EngineHost.RegisterAsset(path, popup);
        return close;
    }

    private static GameHarness Boot(StandInPhotonServer photon)
    {
        // A static field outlives a test, so a value left by an earlier test in the same process
        // would carry over without this reset before boot.
        MultiPlayStandby.isPhaseShift = false;   // as at the game's start
        GameHarness game = MultiTests.Boot(photon);
        // Five decks whose first characters are 11 to 15. With the first deck chosen the strip's
        // first three cells read 15, 11, 12; one right shift brings 12 into the middle and sends
        // deck id 2.
        game.SetAnswer("user/decks/all", CharaData.Decks(CharaData.DeckLine(11, 0, 0), CharaData.DeckLine(12, 0, 0), CharaData.DeckLine(13, 0, 0), CharaData.DeckLine(14, 0, 0), CharaData.DeckLine(15, 0, 0)));
        return game;
    }

    /// <summary>
    /// The multi quest top as its prefab holds it (it sets the quest type to multi): the room number's
    /// field, the join button leading to the deck choice, the create button, and the popup of a number not found.
    /// </summary>
    private static void RegisterMultiQuest()
    {
        // The quest type component is set to multi, as the screen's prefab sets it.
        GameObject screen = CharaScreens.Prefab(MultiQuestPath, typeof(SetQuestType), typeof(MultiQuest));
        EngineHost.SetField(screen.GetComponent<SetQuestType>(), "questType", eQuestType.multi);
        MultiQuest quest = screen.GetComponent<MultiQuest>();
        // The input field shows its value through a Text, and the screen's CodeText child serves
        // as that component.
        CharaScreens.Child(screen.transform, "CodeField", typeof(InputField)).GetComponent<InputField>().textComponent = screen.transform.Find("CodeText").GetComponent<Text>();
        GameObject join = screen.transform.Find("CodeJoinButton").gameObject;
        // Join leads through the deck choice, which is why tests that join register it first.
        To(join, Footer, HeaderPanel.Path, DeckChoicePath);
        Wire(join, quest.OnClickCodeJoinButton);
        GameObject create = screen.transform.Find("CreateRoomButton").gameObject;
        // The third path is left empty; the window that follows create (Map0_World0 in the create
        // test) is not named in this list.
        To(create, Footer, HeaderPanel.Path, "");
        Wire(create, quest.OnClickCreateRoomButton);
        // The screen's own transition for a number not found opens the popup registered just
        // below.
        TransitionButton failed = screen.transform.Find("RoomCodeFailedTransition").GetComponent<TransitionButton>();
        failed.TransitionMode = TransitionMode.OpenPopup;
        failed.Path = NoRoomPopupPath;
        GameObject close = Popup(NoRoomPopupPath);
        // The popup's Close button closes it through its own ClosePopup transition.
        Wire(close, close.GetComponent<TransitionButton>().DoTransition);
    }

    /// <summary>Opens the multi quest top from the quest screen's multi button.</summary>
    private static Transform OpenMultiQuest()
    {
        RegisterMultiQuest();
        // A button made under PanelRoot stands in for the quest screen's multi button. Wire
        // returns the object, so To's DoTransition can be wired and clicked in one expression.
        GameObject button = EngineHost.CreateUIObject("MultiButton", GameObject.FindWithTag("PanelRoot").transform);
        CharaScreens.Click(Wire(button, To(button, Footer, HeaderPanel.Path, MultiQuestPath).DoTransition));
        Assert.True(MultiTests.Until(() => Find<MultiQuest>() != null && Idle));
        return Find<MultiQuest>().transform;
    }

    /// <summary>The deck choice before joining (the deck strip with its arrows); its decision button joins and moves on to the standby room.</summary>
    private static void RegisterDeckChoice()
    {
        // The member type of deck strip is used here; the standby window below uses the host type
        // on the same list path.
        GameObject screen = CharaScreens.DeckPrefabs(DeckChoicePath, eShowDeckType.multiMember, "MultiDeckMask/MultiDeckList", typeof(MultiPlaySelectDeck));
        Wire(screen.transform.Find("rightButton").gameObject, screen.GetComponent<ShiftDeckList>().RightShift);
        GameObject decision = screen.transform.Find("DecisionButton").gameObject;
        To(decision, Footer, HeaderPanel.Path, AcceptPath);
        Wire(decision, screen.GetComponent<MultiPlaySelectDeck>().OnClickDecisionButton);
    }

    /// <summary>Types the number into the multi quest top's field and presses join.</summary>
    private static void JoinByCode(Transform quest, string number)
    {
        // Sets the field's text directly rather than typing keys, then presses join.
        quest.Find("CodeField").GetComponent<InputField>().text = number;
        CharaScreens.Click(quest.Find("CodeJoinButton").gameObject);
    }

    private static string[] DeckStrip()
    {
        // Reads the character id shown in each of the first three deck cells; Take(3) gives fewer
        // entries if fewer cells exist.
        return Find<DispDeckData>().decks.Take(3).Select(d => d.transform.Find("DeckBase1/CharaButton/CharaIdParam").GetComponent<Text>().text).ToArray();
    }

    [Fact]
    public void JoiningByCodeOpensTheDeckChoiceAndANumberNotFoundOpensItsPopup()
    {
        // Each test starts its own server so rooms and lobby lists from other tests can't be seen.
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient master = MultiTests.Host(photon, "24680", "U0009", 4, "0"))
        {
            RegisterDeckChoice();
            Transform quest = OpenMultiQuest();

            // A number with no room opens the popup and must not open the deck choice.
            JoinByCode(quest, "13579");
            Assert.True(MultiTests.Until(() => CharaScreens.Exists("RoomCodeFailedPopup") && Idle));
            Assert.Null(Find<MultiPlaySelectDeck>());
            CharaScreens.Click(GameObject.Find("RoomCodeFailedPopup").transform.Find("Close").gameObject);
            Assert.True(MultiTests.Until(() => !CharaScreens.Exists("RoomCodeFailedPopup") && Idle));

            // The master's room number, so the deck choice opens in place of the multi quest top.
            JoinByCode(quest, "24680");
            Assert.True(MultiTests.Until(() => Find<DispDeckData>()?.decks != null && Find<MultiQuest>() == null && Idle));
            // The strip starts on the first deck, with the last deck (15) shown to its left.
            Assert.Equal(new[] { "15", "11", "12" }, DeckStrip());
            Assert.True(Photon.InsideLobby);                      // the lobby is kept for the join
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    [Fact]
    public void JoiningByCodeWhileThePhotonServerRefusesTheConnectionEndsInTheConnectionErrorPopup()
    {
        // Boot still takes this server's address, which now points at a closed port.
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        photon.Stop();                                            // its port now refuses the connection
        using (GameHarness game = Boot(photon))
        {
            Transform quest = OpenMultiQuest();
            JoinByCode(quest, "24680");
            // The loading panel must be up while the connection is being tried.
            LoadingPanelController loading = Find<LoadingPanelController>();
            Assert.True(loading.IsLoading);

            // Runs one second past the timeout so the join attempt gives up before the popup is
            // awaited.
            EngineHost.RunSeconds(ConstantValue.Common.timeOut + 1);
            Assert.True(MultiTests.Until(() => CharaScreens.Exists("ConnectionErrorPopup") && Idle));
            // After the failure the loading panel is down and the player stays on the multi quest
            // top.
            Assert.False(loading.IsLoading);
            Assert.NotNull(Find<MultiQuest>());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void DeckChosenBeforeJoiningIsTheOneTheMasterSeesTheGuestEnterWith()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient master = MultiTests.HostWithManager(photon))
        {
            RegisterDeckChoice();
            JoinByCode(OpenMultiQuest(), "24680");
            Assert.True(MultiTests.Until(() => Find<DispDeckData>()?.decks != null && Idle));

            // One right shift moves deck 12 into the middle cell, the deck that the decision
            // button sends.
            CharaScreens.Click(Find<ShiftDeckList>().transform.Find("rightButton").gameObject);
            Assert.True(MultiTests.Until(() => DeckStrip()[1] == "12"));
            CharaScreens.Click(Find<MultiPlaySelectDeck>().transform.Find("DecisionButton").gameObject);

            // The master client records each message; the last "enter" carries the guest's player
            // properties.
            Assert.True(MultiTests.Until(() => master.Last("enter") != null && Find<MultiPlaySelectDeck>() == null && Idle));
            JsonNode guest = master.Last("enter")["player"]["props"];
            // Deck 12 is the second deck, so the id sent is 2; the name is the harness user's.
            Assert.Equal(2, (int)guest["userDeckId"]["v"]);
            Assert.Equal("Tester", (string)guest["userName"]["v"]);
            Assert.True(Photon.InRoom);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The master's standby window as its prefab holds it: the deck strip, the recruiting toggles' buttons and the back button to the multi quest top.</summary>
    private static void RegisterStandby()
    {
        // The host type of deck strip, on the same list path as the deck choice.
        GameObject screen = CharaScreens.DeckPrefabs(MultiTests.StandbyPath, eShowDeckType.multiHost, "MultiDeckMask/MultiDeckList", typeof(MultiPlayStandby));
        MultiPlayStandby standby = screen.GetComponent<MultiPlayStandby>();
        Wire(CharaScreens.Child(screen.transform, "RandomButton"), standby.OnDispRandomButton);
        Wire(CharaScreens.Child(screen.transform, "FriendButton"), standby.OnDispFriendButton);
        // The back button leads to the multi quest top, so tests that press it also register that
        // screen.
        To(screen.transform.Find("backButton").gameObject, Footer, HeaderPanel.Path, MultiQuestPath);
        Wire(screen.transform.Find("backButton").gameObject, standby.OnClickBackButton);
    }

    private static string RoomCode()
    {
        // Null while no standby window exists; otherwise the text is the "部屋ID:" prefix followed
        // by the room's name.
        return GameObject.Find("MultiPlayStandby")?.transform.Find("RoomCodeText").GetComponent<Text>().text;
    }

    /// <summary>The lobby's last list as the other phone has it: the room's shown property.</summary>
    private static string Listed(PhotonTestClient other, string room, string property)
    {
        // Prefers the newest "rooms" update and falls back to the first "lobby" answer.
        JsonObject list = other.Last("rooms") ?? other.Last("lobby");
        // Any missing link (no list yet, the room not listed, the property absent) gives null, so
        // a wait on the result keeps polling until the room appears.
        JsonNode listed = list?["rooms"].AsArray().FirstOrDefault(r => (string)r["name"] == room);
        return (string)listed?["props"][property]?["v"];
    }

    [Fact]
    public void CreatingARoomOnAStageLandsInTheStandbyWindowWithTheRoomOthersFindInTheLobby()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient other = new PhotonTestClient(photon.Address, "U0002"))
        {
            RegisterStandby();
            // The dungeon list prefab is loaded back from the registry so its Dungeon0 button can
            // be wired to open dungeon 0.
            QuestTests.RegisterDungeonList(0);
            GameObject dungeonList = (GameObject)Resources.Load(DungeonPrefab + "Map0_World0");
            UnityEventTools.AddIntPersistentListener(dungeonList.transform.Find("Dungeon0").GetComponent<Button>().onClick, dungeonList.GetComponent<SwitchDungeonButton>().OnClickDungeonButton, 0);
            // A stage window with one stage button whose stageNum is 1; the test expects this to
            // give questData.stageId 2.
            GameObject stages = EngineHost.CreatePrefab("SelectStageWindow", typeof(RectTransform));
            GameObject stage = EngineHost.CreateUIObject("Stage2", stages.transform);
            SetStageId setStage = stage.AddComponent<SetStageId>();
            EngineHost.SetField(setStage, "stageNum", 1);
            EngineHost.SetField(setStage, "stageName", EngineHost.CreateUIObject("Name", stage.transform).AddComponent<Text>());
            // Three empty paths, so the stage button's transition names no target of its own here.
            To(stage, "", "", "");
            Wire(stage, setStage.SetStageIdRun);
            EngineHost.RegisterAsset(DungeonPrefab + "SelectStageWindow", stages);
            // The other phone enters the same lobby so it receives the room list that Listed
            // reads.
            other.Send(new JsonObject { ["op"] = "lobby", ["lobby"] = MultiTests.Lobby });

            CharaScreens.Click(OpenMultiQuest().Find("CreateRoomButton").gameObject);
            Assert.True(MultiTests.Until(() => CharaScreens.Exists("Map0_World0") && Idle));
            CharaScreens.Click(GameObject.Find("Map0_World0").transform.Find("Dungeon0").gameObject);
            Assert.True(MultiTests.Until(() => CharaScreens.Exists("SelectStageWindow") && Idle));
            CharaScreens.Click(GameObject.Find("SelectStageWindow").transform.Find("Stage2").gameObject);

            // The standby window exists and shows a room number once the room has been made.
            Assert.True(MultiTests.Until(() => RoomCode() != null && RoomCode().StartsWith("部屋ID:") && Idle));
            string room = RoomCode().Substring("部屋ID:".Length);
            // The room is found in the other phone's list with the master's name, so others can
            // see it.
            Assert.True(MultiTests.Until(() => Listed(other, room, "userName") == "Tester"));
            Assert.Equal(2, DataContainer.Instance.questData.stageId);
            Assert.True(Photon.IsMasterClient);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>Opens the master's standby window from the stage's button (as SetStageId points it) and waits for its room; more adds to the registered prefabs first.</summary>
    private static string OpenStandby(System.Action more = null)
    {
        RegisterStandby();
        // Extra registrations run after the standby window is registered and before the window is
        // opened.
        more?.Invoke();
        // A made button stands in for the stage's button that opens the standby window.
        GameObject button = EngineHost.CreateUIObject("StageButton", GameObject.FindWithTag("PanelRoot").transform);
        CharaScreens.Click(Wire(button, To(button, Footer, HeaderPanel.Path, MultiTests.StandbyPath).DoTransition));
        // Returns the room's name without the prefix, as Listed and the join messages use it.
        Assert.True(MultiTests.Until(() => RoomCode() != null && RoomCode().StartsWith("部屋ID:") && Idle));
        return RoomCode().Substring("部屋ID:".Length);
    }

    [Fact]
    public void MastersRandomAndFriendButtonsSetTheRoomsFlagsTheLobbyShowsAndTheirTags()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient other = new PhotonTestClient(photon.Address, "U0002"))
        {
            string room = OpenStandby();
            other.Send(new JsonObject { ["op"] = "lobby", ["lobby"] = MultiTests.Lobby });
            // Both flags start at "0" before any toggle is pressed.
            Assert.True(MultiTests.Until(() => Listed(other, room, "isRandomMatching") == "0" && Listed(other, room, "isFriendSearch") == "0"));
            Transform standby = Find<MultiPlayStandby>().transform;

            // Random and Friend are separate toggles; pressing both sets both flags and shows both
            // images.
            CharaScreens.Click(standby.Find("RandomButton").gameObject);
            CharaScreens.Click(standby.Find("FriendButton").gameObject);
            Assert.True(MultiTests.Until(() => Listed(other, room, "isRandomMatching") == "1" && Listed(other, room, "isFriendSearch") == "1"));
            Assert.True(standby.Find("DispAroundImg").gameObject.activeSelf && standby.Find("DispFriendImg").gameObject.activeSelf);

            // A second press of Random turns only the random flag off; the friend flag stays "1".
            CharaScreens.Click(standby.Find("RandomButton").gameObject);
            Assert.True(MultiTests.Until(() => Listed(other, room, "isRandomMatching") == "0"));
            Assert.Equal("1", Listed(other, room, "isFriendSearch"));
            Assert.False(standby.Find("DispAroundImg").gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    [Fact]
    public void MasterBackingOutOfTheStandbyDissolvesTheRoomForTheGuest()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            RegisterMultiQuest();
            string room = OpenStandby();
            // The guest joins the master's room by name with its own player properties.
            guest.Send(new JsonObject { ["op"] = "join", ["room"] = room, ["name"] = "U0002", ["pprops"] = PhotonTestClient.PlayerProps("Guest") });
            // The master must see both members before it backs out.
            Assert.True(MultiTests.Until(() => Photon.RoomMenberCount == 2));

            CharaScreens.Click(Find<MultiPlayStandby>().transform.Find("backButton").gameObject);

            Assert.True(MultiTests.Until(() => Find<MultiQuest>() != null && Find<MultiPlayStandby>() == null && Idle));
            // The guest is told the room is dissolved and is put out of it; once it has left, the master goes.
            Assert.True(MultiTests.Until(() => MultiTests.LastRpc(guest, "PhotonDissolutionRoom") != null && guest.Last("kick") != null));
            // The master disconnects only after the guest has left.
            guest.Send(new JsonObject { ["op"] = "leave" });
            Assert.True(MultiTests.Until(() => !Photon.IsConnect));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    [Fact]
    public void GuestLosingTheRoomInTheBossPhaseGetsTheDisconnectPopupWhoseButtonClearsTheFieldAndLeadsToTheMultiQuestTop()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            RegisterMultiQuest();
            // The popup's Close button is used as its OK button.
            GameObject ok = Popup("Photon/PhotonDisconnectPopup", typeof(PhotonDisconnectPopup));
            TransitionButton toTop = To(ok, Footer, HeaderPanel.Path, MultiQuestPath);
            // The button both closes the popup and moves on to the multi quest top in one
            // transition.
            toTop.TransitionMode = TransitionMode.ClosePopupAndTransition;
            // The popup's handler runs before the transition, so the field is cleared before the
            // screen changes.
            Wire(ok, ok.transform.parent.GetComponent<PhotonDisconnectPopup>().OnButtonClick, toTop.DoTransition);
            // The game joins as a guest and starts the quest; the master is the raw client
            // returned here.
            PhotonTestClient master = MultiTests.GuestStartsTheQuest(photon);
            BossScreen.RegisterPrefabs();
            BossScreen.Screen();
            // The boss phase is ready once the master has received the guest's boss-phase init
            // call.
            Assert.True(MultiTests.Until(() => MultiTests.LastRpc(master, "PhotonInitCompBossPhase") != null && Idle));
            Assert.NotNull(GameObject.Find("BattleObjectField"));

            // Stopping the server drops the connection from under the game in the middle of the
            // battle.
            photon.Stop();                                          // the room is lost under the guest
            Assert.True(MultiTests.Until(() => Find<PhotonDisconnectPopup>() != null && Idle));
            CharaScreens.Click(Find<PhotonDisconnectPopup>().transform.Find("Close").gameObject);
            // One frame after the click the battle field must already be gone, before the
            // transition ends.
            EngineHost.RunFrames(1);
            Assert.Null(GameObject.Find("BattleObjectField"));      // the battle field is cleared at once

            Assert.True(MultiTests.Until(() => Find<MultiQuest>() != null && Find<PhotonDisconnectPopup>() == null && Idle));
            master.Dispose();
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The master's deck slot die opens the change-dice window; its back button returns to the standby window of the same room, still connected.</summary>
    [Fact]
    public void BackFromTheChangeDiceOpenedFromTheStandbysDeckSlotReturnsToTheSameRoomStillConnected()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            // Two dice in the user's list, ids 5 and 6.
            game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(5, 1, 1, 0), CharaData.Dice(6, 2, 3, 0)));
            CharaTests.ChangeDicePrefabs();
            // Makes the deck slots touchable before the standby window is opened.
            string room = OpenStandby(DeckTests.TouchableSlots);

            // The die button of the second deck cell opens the change-dice window.
            DeckTests.Touch(Find<DispDeckData>().decks[1].transform.Find("DeckBase1/DiceButton").gameObject);
            // The two dice show as active cells and the standby window is closed.
            Assert.True(MultiTests.Until(() => Object.FindObjectsOfType<ListDiceBase>().Count(c => c.gameObject.activeInHierarchy) == 2 && Find<MultiPlayStandby>() == null && Idle));
            // Dice 5 is marked as equipped.
            Assert.True(((GameObject)ShopScreens.Field(CharaTests.DiceCell(5), "equipmentText")).activeSelf);
            CharaScreens.Click(GameObject.Find("ChangeDice").transform.Find("backButton").gameObject);

            // Back returns to the standby window showing the same room number.
            Assert.True(MultiTests.Until(() => RoomCode() == "部屋ID:" + room && Find<ChangeDice>() == null && Idle));
            EngineHost.RunSeconds(0.5f);   // a master dropping the connection goes once its room is empty
            Assert.True(Photon.IsConnect && Photon.InRoom);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The master's first turn: the your-turn banner slides in under SubCanvas/SubPanelRoot, then the master's throw hits the boss for all.</summary>
    [Fact]
    public void MastersFirstTurnShowsTheYourTurnBannerAndThenTheMastersThrowHitsTheBossForAll()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            // The banner prefab: its Animation (the slide-in clip) and YourTurnDisp playing it.
            GameObject banner = EngineHost.CreatePrefab("YourTurnDisp", typeof(RectTransform), typeof(Animation), typeof(YourTurnDisp));
            EngineHost.SetField(banner.GetComponent<YourTurnDisp>(), "anim", banner.GetComponent<Animation>());
            // The banner is registered under the boss phase's path, where the turn display is
            // loaded from.
            EngineHost.RegisterAsset(BossScreen.Dungeon + "BossPhase/YourTurnDisp", banner);
            // The quest is set to multi on stage 2 before the boss phase is started.
            DataContainer.Instance.questData.questType = eQuestType.multi;
            DataContainer.Instance.questData.stageId = 2;
            // Hero 0, the master's, is the fastest.
            BossPhase phase = MultiTests.StartMultiBossPhase(game, guest, Battle.QuestStartJson.Replace("\"agility\": \"30\"", "\"agility\": \"60\""));
            Transform subPanelRoot = GameObject.FindWithTag("SubCanvas").transform.Find("SubPanelRoot");
            // The banner is shown under SubPanelRoot of the SubCanvas.
            Assert.True(MultiTests.Until(() => Find<YourTurnDisp>()?.transform.parent == subPanelRoot));
            // Input is blocked and the player has no control while the banner slides in.
            Assert.True(GameObject.Find("ButtonBlocker").transform.Find("Block").gameObject.activeSelf);   // no input while it slides in
            Assert.False(phase.userControls);

            // Control returns only once the banner is gone.
            Assert.True(MultiTests.Until(() => Find<YourTurnDisp>() == null && phase.userControls));
            Assert.False(GameObject.Find("ButtonBlocker").transform.Find("Block").gameObject.activeSelf);
            // The master's hero, index 0, moves first, as its higher agility makes it the fastest.
            Assert.Equal(0, phase.nextChara);
            // Forces the dice results to 1 and 2 so the damage to the boss is fixed.
            phase.SetForceDiceNumberDebug(new[] { 1, 2 });
            BossPhaseTests.Throw(phase);
            // Waits for the guest to receive the dice result and for the boss's hit points to drop
            // below 500.
            Assert.True(MultiTests.Until(() => MultiTests.LastRpc(guest, "PhotonDiceResult") != null && phase.GetComponent<BattleControl>().GetUnitCurrentHp(Battle.Boss) < 500));
            // The second argument of the dice result call is 0, the master's hero.
            Assert.Equal(0, (int)MultiTests.LastRpc(guest, "PhotonDiceResult")["args"][1]["v"]);
            Assert.Equal(460, phase.GetComponent<BattleControl>().GetUnitCurrentHp(Battle.Boss));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }
}
