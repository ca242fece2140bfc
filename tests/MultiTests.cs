/*
 * Tests multiplayer by running a StandInPhotonServer on a free port and pointing PUN at it. The
 * game is one room member, driven through its PhotonController; PhotonTestClient objects play the
 * others by sending raw ops (lobby, create, join, inst, rpc) and reading what they receive with
 * Last. Boot prepares a returning player at home with one deck, the PhotonManager prefab and the
 * header. Until runs frames with a short sleep each, so the network threads move between them.
 * StartMultiQuest answers each barrier RPC of the master's quest start in turn, and the boss and
 * release phase helpers build on it; JoinAsGuest and GuestStartsTheQuest make the game the guest
 * of a raw master. Every test stops the server after the harness and clients are disposed.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using PhotonServer;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Multiplayer over the Photon server stand-in (started in-process on a free port of 127.0.0.1 and
/// named to PUN by PhotonNetwork.PhotonServerSettings). The game is one player; the other player is
/// a raw protocol client in the test process (PhotonTestClient) going through the same server.
/// </summary>
public class MultiTests
{
    /// <summary>
    /// The raw masters instantiate the PhotonManager under this same path, so the game can build
    /// the cached object from the prefab Boot registers.
    /// </summary>
    internal const string PhotonManagerPath = "SamplePanels/Main/Quest/Window/Dungeon/PhotonManager";
    /// <summary>
    /// Lobby name that both the game's rooms and the raw clients' rooms use.
    /// </summary>
    internal const string Lobby = "dratania";

    /// <summary>A returning player at home, with one deck, the PhotonManager prefab and PUN pointed at the stand-in.</summary>
    internal static GameHarness Boot(StandInPhotonServer photon)
    {
        // The caller owns the harness and disposes it with using.
        GameHarness game = new GameHarness();
        // The server address must be set before boot, since PUN reads PhotonServerSettings when it
        // connects.
        PhotonNetwork.PhotonServerSettings.ServerAddress = photon.Address;
        // A false bonus flag sends the returning player straight to Home.
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "Home")));
        // The user data is fetched and awaited here, so the name that room and player properties
        // carry is loaded before any room is made.
        bool got = false;
        ServerConnectionManager.Instance.GetComponent<ServerRequest>().GetUserData(() => got = true, error => { });
        Assert.True(game.RunUntil(() => got));
        // A single leader with fixed images and levels, so screens that show the leader have data.
        UserDeckCharacters leader = new UserDeckCharacters { level = 12, potentialLevel = "2", image2 = "Chara/c2", baseJobId = 1, diceImage1 = "Dice/d2", jobImage = "Job/j2" };
        // Deck id 3 is the one later posted as hudid when the master starts a multi quest.
        DataContainer.Instance.deckData.userDecks = new[] { new UserDecks { id = 3, userDeckCharacters = new[] { leader } } };
        // The PhotonManager prefab needs a PhotonView to be instantiated over the network.
        EngineHost.RegisterAsset(PhotonManagerPath, EngineHost.CreatePrefab("PhotonManager", typeof(PhotonView), typeof(PhotonManager)));
        // The footer and header panels the quest screens are opened beside.
        EngineHost.CreateUIObject("Footer", GameObject.FindWithTag("PanelRoot").transform).tag = "Footer";
        HeaderPanel.Open(game);
        return game;
    }

    /// <summary>Runs frames until the condition holds, letting the network threads work between frames.</summary>
    internal static bool Until(Func<bool> condition)
    {
        // Stops after 5000 frames, each preceded by a sleep of at least a millisecond; the caller
        // asserts the result.
        return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(1); return condition(); }, 5000);
    }

    /// <summary>
    /// Looked up by tag on each access, so it follows the current PhotonController object.
    /// </summary>
    internal static PhotonController Photon { get { return GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>(); } }

    /// <summary>
    /// Creates the screen object under PanelRoot and returns the new component, leaving its fields
    /// for the caller to set.
    /// </summary>
    private static T Screen<T>(string name) where T : Component
    {
        GameObject go = EngineHost.CreateUIObject(name, GameObject.FindWithTag("PanelRoot").transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Creates a parentless UI object, used for components a screen only holds in a field.
    /// </summary>
    private static T UI<T>(string name) where T : Component { return EngineHost.CreateUIObject(name).AddComponent<T>(); }

    /// <summary>The master's standby screen: it connects, makes a numbered room and shows the number.</summary>
    private static string MakeRoomAsMaster()
    {
        // isPhaseShift is static, so it is cleared before each standby screen starts; an earlier
        // screen may have left it set.
        MultiPlayStandby.isPhaseShift = false;
        MultiPlayStandby standby = Screen<MultiPlayStandby>("MultiPlayStandby");
        Text code = UI<Text>("RoomCode");
        EngineHost.SetField(standby, "RoomCodeText", code);
        EngineHost.SetField(standby, "DispAroundImg", UI<Image>("Around"));
        EngineHost.SetField(standby, "DispFriendImg", UI<Image>("Friend"));
        // The standby connects and makes the room on its own. The room code text starting with the
        // "部屋ID:" label marks that the room exists.
        Assert.True(Until(() => code.text != null && code.text.StartsWith("部屋ID:")));
        // The room number is the room's name as stored in DataContainer.
        return DataContainer.Instance.dungeonMultiData.RoomName;
    }

    [Fact]
    public void MasterMakesANumberedRoomThatAnotherPlayerFindsInTheLobbyAndJoins()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            string number = MakeRoomAsMaster();
            // The room name is a five-digit number without a leading zero.
            Assert.Matches("^[1-9][0-9]{4}$", number);
            Assert.True(Photon.IsMasterClient);
            Assert.NotNull(Photon.photonManager);

            // Joining the lobby makes the server send its room list to the guest.
            guest.Send(new JsonObject { ["op"] = "lobby", ["lobby"] = Lobby });
            // The lobby's answer carries its room list.
            Assert.True(Until(() => guest.Last("lobby", m => m["rooms"].AsArray().Any(r => (string)r["name"] == number)) != null));
            JsonNode listed = guest.Last("lobby").AsObject()["rooms"].AsArray().First(r => (string)r["name"] == number);
            // Lobby properties arrive as typed values, so the user name is read from its "v"
            // member.
            Assert.Equal("Tester", (string)listed["props"]["userName"]["v"]);

            // The guest joins by room name, with player properties built by
            // PhotonTestClient.PlayerProps.
            guest.Send(new JsonObject { ["op"] = "join", ["room"] = number, ["name"] = "U0002", ["pprops"] = PhotonTestClient.PlayerProps("Guest") });
            Assert.True(Until(() => Photon.RoomMenberCount == 2));
            // Names and uids are listed master first, then the guest.
            Assert.Equal(new[] { "Tester", "Guest" }, Photon.GetPlayerNameList());
            Assert.Equal(new[] { "U0001", "U0002" }, Photon.GetPlayerUIdList());
            // The guest's joined message reports actor 1 as master.
            Assert.Equal(1, (int)guest.Last("joined")["master"]);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>
    /// Prefab path of the standby window, used both to register its deck prefabs and as a
    /// transition target.
    /// </summary>
    internal const string StandbyPath = "SamplePanels/Main/Quest/NormalQuest/Window/MultiPlayStandby";

    /// <summary>The master's deck slot opens the chara select; its back button returns to the standby window and the same room.</summary>
    [Fact]
    public void BackFromTheCharaSelectOpenedFromTheStandbyWindowReturnsToTheRoom()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            // Five identical deck lines are served for the deck list the standby window shows.
            game.SetAnswer("user/decks/all", CharaData.Decks(Enumerable.Repeat(CharaData.DeckLine(11, 0, 0), 5).ToArray()));
            CharaScreens.DeckPrefabs(StandbyPath, eShowDeckType.multiHost, "MultiDeckMask/MultiDeckList", typeof(MultiPlayStandby));
            // The back button is tagged with SingleCharaSelect as its window type; the test
            // expects its return to reach the standby window.
            GameObject backButton = CharaScreens.Prefab("SamplePanels/Main/Party/Window/CharaSelect", typeof(SingleCharaSelect)).transform.Find("backButton").gameObject;
            backButton.AddComponent<Button>();
            backButton.AddComponent<ReplaceTransitionPath>().ThisWindowType = eTransitionSource.SingleCharaSelect;
            MultiPlayStandby.isPhaseShift = false;
            // Like the stage button, its paths open the footer, the header and the standby window
            // together.
            TransitionButton toStandby = UI<TransitionButton>("ToStandby");   // the stage's button, as SetStageId points it
            toStandby.PathList = new System.Collections.Generic.List<string> { "SamplePanels/Main/Footer", HeaderPanel.Path, StandbyPath };
            toStandby.DoTransition();
            // Returns null while no standby window exists, so the wait below can poll before the
            // window is built.
            Func<string> code = () => GameObject.Find("MultiPlayStandby")?.transform.Find("RoomCodeText").GetComponent<Text>().text;
            Assert.True(Until(() => code() != null && code().StartsWith("部屋ID:") && !TransitionManager.Instance.IsTransitioning));
            string room = code();

            // The first chara button of the second deck (index 1) is clicked.
            GameObject chara = UnityEngine.Object.FindObjectOfType<DispDeckData>().decks[1].transform.Find("DeckBase1/CharaButton").gameObject;
            // The source is registered before the selection runs, as listeners fire in the order
            // they were added.
            chara.GetComponent<Button>().onClick.AddListener(chara.GetComponent<RegistTransitionSource>().RegistSource);
            chara.GetComponent<Button>().onClick.AddListener(chara.GetComponent<SelectDeckChara>().SelectDeckCharaRun);
            CharaScreens.Click(chara);
            Assert.True(Until(() => GameObject.Find("CharaSelect") != null && !TransitionManager.Instance.IsTransitioning));
            GameObject back = GameObject.Find("CharaSelect").transform.Find("backButton").gameObject;
            back.GetComponent<Button>().onClick.AddListener(UnityEngine.Object.FindObjectOfType<SingleCharaSelect>().OnClickBackButton);
            CharaScreens.Click(back);

            // Returning must show the same room code, so the room was kept rather than made again.
            Assert.True(Until(() => code() == room && GameObject.Find("CharaSelect") == null && !TransitionManager.Instance.IsTransitioning));
            Assert.True(Photon.InRoom);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The deck choice screen joins the room picked by number: an open room lets the player in (the master's PhotonManager arrives and the screen moves on); a full or closed one is refused.</summary>
    [Theory]
    [InlineData(4, true, true)]
    [InlineData(1, true, false)]
    [InlineData(4, false, false)]
    public void JoiningByNumberEntersAnOpenRoomAndIsRefusedAFullOrClosedOne(int maxPlayers, bool open, bool joins)
    {
        // A room of max 1 already holds its master, so it is full. A room with open false is
        // closed. Only the open room with space lets the game in.
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient master = new PhotonTestClient(photon.Address, "U0009"))
        {
            // The raw master makes room 24680 visible in the lobby, with lobby properties for the
            // master's name and uid.
            master.Send(new JsonObject
            {
                ["op"] = "create", ["room"] = "24680", ["lobby"] = Lobby, ["max"] = maxPlayers, ["open"] = open, ["visible"] = true, ["name"] = "U0009",
                ["props"] = new JsonObject { ["userName"] = PhotonTestClient.Str("Host"), ["userId"] = PhotonTestClient.Str("U0009") },
                ["lobbyProps"] = new JsonArray("userName", "userId"), ["pprops"] = PhotonTestClient.PlayerProps("Host"),
            });
            // The PhotonManager is instantiated with view 1001 so it sits in the room's cache and
            // reaches a player who joins later.
            master.Send(new JsonObject { ["op"] = "inst", ["prefab"] = PhotonManagerPath, ["ids"] = new JsonArray(1001), ["pos"] = new JsonObject { ["t"] = "V3", ["v"] = new JsonArray(0, 0, 0) }, ["rot"] = new JsonObject { ["t"] = "Q", ["v"] = new JsonArray(0, 0, 0, 1) }, ["group"] = 0 });

            Photon.Connect();
            // The lobby's room list must hold the raw master's room before joining by number.
            Assert.True(Until(() => Photon.InsideLobby && Photon.GetRoomList() != null && Photon.GetRoomList().Length == 1));
            // Finding the room by number succeeds in all three cases and records its master's
            // name; only the join below can fail.
            Assert.True(Photon.SetCodeJoinRoom("24680"));
            Assert.Equal("Host", DataContainer.Instance.dungeonMultiData.MultiRoomInfo[0].roomMasterName);

            MultiPlaySelectDeck select = Screen<MultiPlaySelectDeck>("MultiPlaySelectDeck");
            TransitionButton decision = UI<TransitionButton>("Decision");
            EngineHost.SetField(select, "DecisionButton", decision);
            EngineHost.RunFrames(2);
            // The loading panel stays up while the join is in progress; its end marks the outcome.
            LoadingPanelController loading = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
            select.OnClickDecisionButton();

            Assert.True(Until(() => !loading.IsLoading));
            // A few more frames let the cached PhotonManager arrive and the screen react after the
            // loading ends.
            EngineHost.RunFrames(5);
            Assert.Equal(joins, Photon.InRoom);
            Assert.Equal(joins, select.isPhaseShift);
            if (joins) Assert.Equal(2, Photon.RoomMenberCount);
            // The game's PhotonManager is the cached one, carrying the master's view id.
            if (joins) Assert.Equal(1001, Photon.photonManager.photonView.viewID);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>
    /// Makes a raw host's room with isRandomMatching set to randomFlag. It is listed as a lobby
    /// property so the game's lobby list can filter on it. The caller disposes the client.
    /// </summary>
    internal static PhotonTestClient Host(StandInPhotonServer photon, string room, string uid, int maxPlayers, string randomFlag)
    {
        PhotonTestClient host = new PhotonTestClient(photon.Address, uid);
        host.Send(new JsonObject
        {
            ["op"] = "create", ["room"] = room, ["lobby"] = Lobby, ["max"] = maxPlayers, ["name"] = uid,
            ["props"] = new JsonObject { ["userName"] = PhotonTestClient.Str("Host " + room), ["userId"] = PhotonTestClient.Str(uid), ["isRandomMatching"] = PhotonTestClient.Str(randomFlag) },
            ["lobbyProps"] = new JsonArray("userName", "userId", "isRandomMatching"), ["pprops"] = PhotonTestClient.PlayerProps("Host " + room),
        });
        return host;
    }

    /// <summary>The room label prefab the RandomMatching scroll lists rooms with.</summary>
    private static void RegisterRoomLabel()
    {
        // Room label prefab with the four texts MultiRoomLabel fills for each listed room.
        GameObject label = EngineHost.CreateUIObject("MultiRoomLabel");
        MultiRoomLabel component = label.AddComponent<MultiRoomLabel>();
        foreach (string field in new[] { "roomName", "roomMasterName", "dungeonName", "roomID" })
            EngineHost.SetField(component, field, EngineHost.CreateUIObject(field, label.transform).AddComponent<Text>());
        EngineHost.RegisterAsset("SamplePanels/Main/Quest/MultiQuest/Window/MultiRoomLabel", label);
    }

    /// <summary>
    /// Three rooms are set up: random and open (11111), not random (22222), and random but full
    /// with max 1 (33333).
    /// </summary>
    [Fact]
    public void RandomMatchingListsOpenRandomRoomsAndJoinsThePickedOne()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient random = Host(photon, "11111", "U0011", 4, "1"))
        using (PhotonTestClient notRandom = Host(photon, "22222", "U0022", 4, "0"))
        using (PhotonTestClient full = Host(photon, "33333", "U0033", 1, "1"))
        {
            // The server must hold all three rooms before the game asks for the list.
            Assert.True(Until(() => photon.RoomNames.Length == 3));
            RegisterRoomLabel();
            MultiQuest quest = Screen<MultiQuest>("MultiQuest");
            EngineHost.SetField(quest, "RandomMatchingButton", UI<TransitionButton>("RandomMatchingButton"));
            EngineHost.RunFrames(2);
            // The button connects to the lobby and fills MultiRoomInfo; the wait also covers the
            // loading panel closing.
            quest.OnClickRandomMatchingButton();
            Assert.True(Until(() => Photon.InsideLobby && !GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>().IsLoading));

            DungeonMultiData.RoomInfo[] rooms = DataContainer.Instance.dungeonMultiData.MultiRoomInfo;
            // Only the open random room is kept; the non-random room and the full one are left
            // out.
            Assert.Equal(new[] { "11111" }, rooms.Select(r => r.roomId));
            // The room's master uid comes from the userId lobby property of the raw host.
            Assert.Equal("U0011", rooms[0].roomMasterUid);

            // The RandomMatching window the button opens, with its scroll.
            RandomMatching matching = Screen<RandomMatching>("RandomMatching");
            GameObject scrollObject = EngineHost.CreateUIObject("Scroll", matching.transform);
            CommonScroll scroll = scrollObject.AddComponent<CommonScroll>();
            GameObject content = EngineHost.CreateUIObject("Content", scrollObject.transform);
            content.AddComponent<VerticalLayoutGroup>();
            // CommonScroll needs its content and its top and bottom spacer elements before it can
            // lay out the labels.
            EngineHost.SetField(scroll, "contentRectTransform", content.GetComponent<RectTransform>());
            EngineHost.SetField(scroll, "topSpaceElement", EngineHost.CreateUIObject("Top", content.transform).AddComponent<LayoutElement>());
            EngineHost.SetField(scroll, "bottomSpaceElement", EngineHost.CreateUIObject("Bottom", content.transform).AddComponent<LayoutElement>());
            EngineHost.SetField(matching, "commonScroll", scroll);
            EngineHost.SetField(matching, "roomNoneTextObj", EngineHost.CreateUIObject("RoomNone", matching.transform));
            // The window gets its own TransitionButton, which the join from a label can move on
            // with.
            matching.gameObject.AddComponent<TransitionButton>();
            // Two frames let RandomMatching start and fill the scroll from MultiRoomInfo.
            EngineHost.RunFrames(2);
            MultiRoomLabel label = content.GetComponentsInChildren<MultiRoomLabel>().Single();
            // The room number is shown with an "ID:" prefix.
            Assert.Equal("ID:11111", content.GetComponentsInChildren<Text>().Single(t => t.name == "roomID").text);
            // Picking the label records the room; the deck choice below is what joins it.
            label.OnclickJoinRoomButton();

            MultiPlaySelectDeck select = Screen<MultiPlaySelectDeck>("MultiPlaySelectDeck");
            EngineHost.SetField(select, "DecisionButton", UI<TransitionButton>("Decision"));
            EngineHost.RunFrames(2);
            select.OnClickDecisionButton();
            Assert.True(Until(() => Photon.InRoom));
            Assert.Equal("11111", Photon.Room.Name);
            // The host's client sees an enter message once the game is in its room.
            Assert.True(Until(() => random.Last("enter") != null));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The member label prefab of the standby room (MultiQuestAccept).</summary>
    private static void RegisterPlayerLabel()
    {
        // Member label prefab: name and rank texts, images, a waiting marker and an icon mask with
        // level, pattern, leader and frame children.
        GameObject label = EngineHost.CreateUIObject("MultiPlayerLabel");
        foreach (string text in new[] { "PlayerName", "PlayerRank" }) EngineHost.CreateUIObject(text, label.transform).AddComponent<Text>();
        foreach (string image in new[] { "Background", "IconMask", "Dice", "Ribbon", "JobImage" }) EngineHost.CreateUIObject(image, label.transform).AddComponent<Image>();
        EngineHost.CreateUIObject("Waiting", label.transform);
        Transform mask = label.transform.Find("IconMask");
        EngineHost.CreateUIObject("LevelParam", mask).AddComponent<Text>();
        EngineHost.CreateUIObject("BackPattern", mask);
        EngineHost.CreateUIObject("LeaderChara", mask).AddComponent<Image>();
        EngineHost.CreateUIObject("IconFlame", mask).AddComponent<Image>();
        EngineHost.RegisterAsset("SamplePanels/Main/Quest/MultiQuest/Window/MultiPlayerLabel", label);
    }

    /// <summary>The standby room (MultiQuestAccept) with its start button (QuestStart), which moves on to the release phase; the master's unless a guest's cancel button is given.</summary>
    private static MultiQuestAccept StandbyScreen(GameObject cancel = null)
    {
        // Registers the member label first, so the standby room can make one label per member.
        RegisterPlayerLabel();
        GameObject accept = EngineHost.CreateUIObject("MultiQuestAccept", GameObject.FindWithTag("PanelRoot").transform);
        GameObject startButton = EngineHost.CreateUIObject("QuestStartButton", accept.transform);
        startButton.AddComponent<Button>();
        // The start button leads to the release phase screen.
        startButton.AddComponent<TransitionButton>().PathList = new System.Collections.Generic.List<string> { "SamplePanels/Main/Quest/Window/Dungeon/ReleasePhase/ReleasePhase" };
        startButton.AddComponent<QuestStart>();
        EngineHost.CreateUIObject("PlayerListVertical", accept.transform);
        MultiQuestAccept screen = accept.AddComponent<MultiQuestAccept>();
        EngineHost.SetField(screen, "roomIdText", EngineHost.CreateUIObject("RoomId", accept.transform).AddComponent<Text>());
        // The master's standby room gets a plain TransitionButton object as its cancel button; a
        // guest passes its own.
        EngineHost.SetField(screen, "cancelButton", cancel ?? UI<TransitionButton>("Cancel").gameObject);
        EngineHost.SetField(screen, "dechSelectButton", EngineHost.CreateUIObject("DeckSelect"));
        // Two frames let MultiQuestAccept start and read the current room.
        EngineHost.RunFrames(2);
        return screen;
    }

    [Fact]
    public void StandbyRoomListsTheMembersAndTheMastersStartReachesAllAndPostsTheMultiQuestStart()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            // The multi quest start post needs an answer, and the stage id set here is what the
            // post carries as sid.
            game.SetAnswer("multi/quests/start", "{}");
            DataContainer.Instance.questData.questType = eQuestType.multi;
            DataContainer.Instance.questData.stageId = 31;
            string number = MakeRoomAsMaster();

            MultiQuestAccept screen = StandbyScreen();
            GameObject accept = screen.gameObject;
            Button start = accept.transform.Find("QuestStartButton").GetComponent<Button>();
            Assert.Equal(number, accept.transform.Find("RoomId").GetComponent<Text>().text);
            // The start stays disabled while the master is alone in the room.
            Assert.False(start.interactable);

            guest.Send(new JsonObject { ["op"] = "join", ["room"] = number, ["name"] = "U0002", ["pprops"] = PhotonTestClient.PlayerProps("Guest") });
            // The guest's join enables the start button.
            Assert.True(Until(() => start.interactable));
            Text[] names = accept.GetComponentsInChildren<Text>().Where(t => t.name == "PlayerName").ToArray();
            // The first two member labels show the master, then the guest.
            Assert.Equal(new[] { "Tester", "Guest" }, names.Take(2).Select(t => t.text));

            screen.OnClickPlayStartButton();
            Assert.True(Until(() => game.Server.ReceivedPosts.Any(p => p.Path.StartsWith("multi/quests/start/U0001"))));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Last(p => p.Path.StartsWith("multi/quests/start/"));
            Assert.Equal("31", post.Fields["sid"]);
            // hudid is the deck id 3 set in Boot, and muids is the guest's uid.
            Assert.Equal("3", post.Fields["hudid"]);
            Assert.Equal("U0002", post.Fields["muids"]);
            Assert.Equal("7", post.Fields["mudids"]);
            // The start sends PhotonMoveReleasePhase to the guest as well.
            Assert.NotNull(guest.Last("rpc", m => (string)m["method"] == "PhotonMoveReleasePhase"));
            // The members' uids are stored master first.
            Assert.Equal(new[] { "U0001", "U0002" }, DataContainer.Instance.dungeonMultiData.PlayerUIds);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>
    /// Used as the view id of every raw rpc aimed at the PhotonManager.
    /// </summary>
    internal const int ManagerView = 1001;   // the master's (actor 1) PhotonManager

    /// <summary>
    /// The game as master of a two-player room started from the standby room: the quest start's
    /// data shared with the guest (PhotonManager), the raw guest answering each barrier as the
    /// guest's game would.
    /// </summary>
    private static void StartMultiQuest(GameHarness game, PhotonTestClient guest, string questStart)
    {
        // The quest start answer is served before the room is made, so the start button's post
        // finds it.
        game.SetAnswer("multi/quests/start", questStart);
        string number = MakeRoomAsMaster();
        MultiQuestAccept standby = StandbyScreen();
        // The guest joins under its uid as player name.
        guest.Send(new JsonObject { ["op"] = "join", ["room"] = number, ["name"] = "U0002", ["pprops"] = PhotonTestClient.PlayerProps("U0002") });
        Assert.True(Until(() => Photon.RoomMenberCount == 2));
        // From here the master waits at each barrier until the guest answers.
        standby.OnClickPlayStartButton();
        // The quest start shared: each member reports ready, gets the stage and statuses, and reports back.
        Assert.True(Until(() => guest.Last("rpc", m => (string)m["method"] == "PhotonRcvWaitMultiDataReady") != null));
        guest.Rpc(ManagerView, "PhotonRcvWaitMultiData", "MasterClient", PhotonTestClient.Int(2), PhotonTestClient.Bool(false));
        Assert.True(Until(() => guest.Last("rpc", m => (string)m["method"] == "PhotonReceiveMultiData") != null));
        // The guest reports its data complete, after which the master moves to the release phase.
        guest.Rpc(ManagerView, "PhotonServerDataComp", "MasterClient", PhotonTestClient.Int(2));
        Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("ReleasePhase"))));
        // The four hero slots are split between actor 1 and actor 2 in turn.
        Assert.Equal(new[] { 1, 2, 1, 2 }, DataContainer.Instance.dungeonMultiData.PlayerNumToPIdList);
    }

    /// <summary>The multi quest started as above, then the boss phase screen made, with the guest answering its barriers;
    /// returns once the turn is set (or the master's "your turn" banner is up).</summary>
    internal static BossPhase StartMultiBossPhase(GameHarness game, PhotonTestClient guest, string questStart)
    {
        // Each boss phase barrier is answered in order, as for the quest start.
        StartMultiQuest(game, guest, questStart);
        BossScreen.RegisterPrefabs();
        BossPhase phase = BossScreen.Screen();
        guest.Rpc(ManagerView, "PhotonInitCompBossPhase", "MasterClient", PhotonTestClient.Int(2), PhotonTestClient.Bool(false));
        // The BossPhoton's view id is taken from the instantiate message the guest received, since
        // rpcs to it need that id.
        Assert.True(Until(() => guest.Last("inst", m => ((string)m["prefab"]).EndsWith("BossPhoton")) != null));
        int bossView = (int)guest.Last("inst", m => ((string)m["prefab"]).EndsWith("BossPhoton"))["ids"][0];
        guest.Rpc(bossView, "PhotonConnectingClient", "MasterClient", PhotonTestClient.Int(2));
        Assert.True(Until(() => guest.Last("rpc", m => (string)m["method"] == "PhotonBossPhaseAllDataSync") != null));
        guest.Rpc(bossView, "PhotonBossPhaseHostSyncCheck", "MasterClient", PhotonTestClient.Bool(false));
        // Returns once the master has set the first turn, shown either as the enemy's turn or as
        // the master's banner.
        Assert.True(Until(() => phase.mainState == BossPhase.BossPhaseMainState.EnemyTurn || phase.mainState == BossPhase.BossPhaseMainState.DispYourTurn));
        return phase;
    }

    [Fact]
    public void SyncedBossPhaseRunsTheGuestsThrowOnTheMasterSendsTheActionToAllAndEndsInTheMultiResult()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            // The result answer's reward_coin of 50 is what the test later waits to see in
            // resultData.
            game.SetAnswer("multi/quests/result", "{\"rank_up\":0,\"before_user_exp\":0,\"before_next_rank_exp\":0,\"before_current_rank_exp\":0,"
                + "\"got_rewards\":{\"reward_exp\":\"10\",\"reward_coin\":\"50\",\"reward_ability_stone\":\"1\"},\"cleared_quest\":{\"cleared_stage_id\":\"2\",\"user_stage_id\":\"2\"}}");
            DataContainer.Instance.questData.questType = eQuestType.multi;
            DataContainer.Instance.questData.stageId = 2;
            BossScreen.RegisterResult();
            // A boss of 30 HP; the fastest hero (1) is the guest's.
            BossPhase phase = StartMultiBossPhase(game, guest, Battle.QuestStartJson.Replace("\"hitpoint\": \"500\"", "\"hitpoint\": \"30\""));
            BattleControl control = phase.GetComponent<BattleControl>();
            // The first hero to act is 1, which belongs to the guest.
            Assert.Equal(1, phase.nextChara);
            // Same view id StartMultiBossPhase read, needed to address the guest's throw and sync
            // rpcs.
            int bossView = (int)guest.Last("inst", m => ((string)m["prefab"]).EndsWith("BossPhoton"))["ids"][0];

            // The guest throws attack and heal; the master works out the turn and sends it to all.
            guest.Rpc(bossView, "PhotonDiceThrow", "MasterClient", PhotonTestClient.Int(2), PhotonTestClient.Int(1), PhotonTestClient.Ints(1, 2),
                PhotonTestClient.Float(1f), PhotonTestClient.Int(0), PhotonTestClient.Bools(false, false, false, false));
            // The master broadcasts the dice result to all members.
            Assert.True(Until(() => guest.Last("rpc", m => (string)m["method"] == "PhotonDiceResult") != null));
            JsonArray result = guest.Last("rpc", m => (string)m["method"] == "PhotonDiceResult")["args"].AsArray();
            // The result's second argument carries the value 1.
            Assert.Equal(1, (int)result[1]["v"]);
            // The fifth argument is a custom-serialized value, typed "X".
            Assert.Equal("X", (string)result[4]["t"]);
            // The guest's throw is worked out on the master, bringing the boss to 0 HP and winning
            // the phase.
            Assert.True(Until(() => phase.phaseStatus == BossPhase.ePhaseStatus.BossPhaseWon));
            Assert.Equal(0, control.GetUnitCurrentHp(Battle.Boss));

            // The guest's animation done: the master ends the phase for all and gathers the members for the result.
            guest.Rpc(bossView, "PhotonPhaseSyncSet", "MasterClient", PhotonTestClient.Int(2));
            Assert.True(Until(() => guest.Last("rpc", m => (string)m["method"] == "PhotonBossPhaseWon") != null));
            // This step takes longer, so it gets up to 20000 frames.
            Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(1); return guest.Last("rpc", m => (string)m["method"] == "PhotonSaveMenberPhotonID") != null; }, 20000));
            // The guest answers the gathering of member ids, after which the master posts the
            // result.
            guest.Rpc(ManagerView, "PhotonSaveMenberPhotonIdComp", "MasterClient", PhotonTestClient.Int(2), PhotonTestClient.Bool(false), PhotonTestClient.Int(1));
            Assert.True(Until(() => game.Server.ReceivedPosts.Any(p => p.Path.StartsWith("multi/quests/result/U0001"))));

            // Exactly one result post is made. Its code, result and member uids are compared
            // together as a tuple.
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path.StartsWith("multi/quests/result/"));
            Assert.Equal(("QC-0001", "1", "U0002"), (post.Fields["code"], post.Fields["result"], post.Fields["uids"]));
            // The master also sends the guest to the result screen.
            Assert.NotNull(guest.Last("rpc", m => (string)m["method"] == "PhotonMoveResult"));
            // The coin reward from the posted answer reaches resultData.
            Assert.True(Until(() => DataContainer.Instance.resultData.gotRewards.rewardCoin == 50));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>
    /// Waits for an instantiate message whose prefab path ends with the given suffix, then returns
    /// its first view id.
    /// </summary>
    private static int ViewOf(PhotonTestClient client, string prefabEnd)
    {
        Assert.True(Until(() => client.Last("inst", m => ((string)m["prefab"]).EndsWith(prefabEnd)) != null));
        return (int)client.Last("inst", m => ((string)m["prefab"]).EndsWith(prefabEnd))["ids"][0];
    }

    /// <summary>
    /// The latest rpc the client received for the method, optionally filtered on its argument
    /// array; null if none matches.
    /// </summary>
    internal static JsonObject LastRpc(PhotonTestClient client, string method, Func<JsonArray, bool> args = null)
    {
        return client.Last("rpc", m => (string)m["method"] == method && (args == null || args(m["args"].AsArray())));
    }

    /// <summary>In a multi release phase the master holds the board: a guest's touch is opened there and sent to all; the count-down follows the lowest time any player reports.</summary>
    [Fact]
    public void MultiReleasePhaseOpensTheGuestsTouchOnTheMasterAndTheCountDownFollowsTheLowestTime()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            DataContainer.Instance.questData.questType = eQuestType.multi;
            DataContainer.Instance.questData.stageId = 2;
            StartMultiQuest(game, guest, Battle.QuestStartJson);
            ReleaseScreen.RegisterPrefabs();
            ReleasePhaseController controller = ReleaseScreen.Screen();
            // The release screen is activated, so its own start-up runs.
            controller.gameObject.SetActive(true);
            guest.Rpc(ManagerView, "PhotonMoveCompReleasePhase", "MasterClient", PhotonTestClient.Int(2), PhotonTestClient.Bool(false));
            // Waits until the master's release phase has finished its start-up and has shared the
            // quest code.
            Assert.True(Until(() => controller.InitState == ReleasePhaseController.releasePhaseInitState.done && LastRpc(guest, "PhotonUpdateQuestCode") != null));
            // View ids of the master's board and timer, for the guest's rpcs to them.
            int boardView = ViewOf(guest, "MineSweeper"), timerView = ViewOf(guest, "CountDownTimer");
            ReleasePhasePhoton board = UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>();
            CountDownTimer timer = UnityEngine.Object.FindObjectOfType<CountDownTimer>();

            // Ending the start count starts the running count-down, which the master then shares.
            ReleaseScreen.EndStartCount();
            Assert.True(Until(() => LastRpc(guest, "PhotonStartCountEnd") != null && LastRpc(guest, "UpdateCountTime") != null));
            // The guest reports 20 seconds left, lower than the master's own time.
            guest.Rpc(timerView, "UpdateMasterCountTime", "MasterClient", PhotonTestClient.Float(20f));
            // The master's next shared time must be at most the guest's 20 seconds.
            Assert.True(Until(() => LastRpc(guest, "UpdateCountTime", a => (float)a[0]["v"] <= 20f) != null));
            Assert.True(timer.MasterTime <= 20f);

            // The board has 81 cells, 9 per row, so index 1 * 9 + 1 is cell (1, 1).
            bool[] bombs = new bool[81];
            bombs[1 * 9 + 1] = true;
            // A fixed pattern makes the outcome known: one mine at (1, 1) and no tiger's eye.
            board.SetFixedPattern(bombs, new int[0]);
            // The guest's touch of cell (1, 1) goes to the master, which opens it on its board.
            guest.Rpc(boardView, "PanelCheck", "MasterClient", PhotonTestClient.Int(1), PhotonTestClient.Int(1), PhotonTestClient.Int(2), PhotonTestClient.Int(0));
            Assert.True(Until(() => LastRpc(guest, "PhotonPanelOpen") != null));
            JsonArray open = LastRpc(guest, "PhotonPanelOpen")["args"].AsArray();
            // The opened cell's coordinates come first, then its state (the mine), then the
            // remaining values.
            Assert.Equal(new[] { 1, 1, (int)PanelState.Mine, 0, 2, 1 }, open.Select(a => (int)a["v"]));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The multi release phase started with the guest, its count-down running (the master's board and timer).</summary>
    private static ReleasePhaseController StartMultiReleasePhase(GameHarness game, PhotonTestClient guest)
    {
        // Same path as the test above, ending once the count-down has started and been shared.
        DataContainer.Instance.questData.questType = eQuestType.multi;
        DataContainer.Instance.questData.stageId = 2;
        StartMultiQuest(game, guest, Battle.QuestStartJson);
        ReleaseScreen.RegisterPrefabs();
        ReleasePhaseController controller = ReleaseScreen.Screen();
        controller.gameObject.SetActive(true);
        guest.Rpc(ManagerView, "PhotonMoveCompReleasePhase", "MasterClient", PhotonTestClient.Int(2), PhotonTestClient.Bool(false));
        Assert.True(Until(() => controller.InitState == ReleasePhaseController.releasePhaseInitState.done && LastRpc(guest, "PhotonUpdateQuestCode") != null));
        ReleaseScreen.EndStartCount();
        Assert.True(Until(() => LastRpc(guest, "PhotonStartCountEnd") != null));
        return controller;
    }

    [Fact]
    public void MasterLosingTheRoomInTheReleasePhaseGoesOnAsSingleWithTheSalvagedBoardAndTime()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            // The popup prefab must be registered before the room is lost, since the master loads
            // it then.
            EngineHost.RegisterAsset("Photon/MasterDropToSinglePopup", EngineHost.CreatePrefab("MasterDropToSinglePopup", typeof(RectTransform), typeof(MasterDropToSinglePopup)));
            ReleasePhaseController controller = StartMultiReleasePhase(game, guest);
            // The salvaged board is rebuilt from this path, served here by the Resources
            // MineSweeper prefab.
            EngineHost.RegisterAsset("Prefabs/MineSweeperRestore", Resources.Load("Prefabs/MineSweeper", typeof(GameObject)));
            ReleasePhasePhoton board = UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>();
            bool[] bombs = new bool[81];
            bombs[1 * 9 + 1] = true;
            // A mine at (1, 1) and a tiger's eye at (7, 7), index 7 * 9 + 7.
            board.SetFixedPattern(bombs, new[] { 7 * 9 + 7 });
            // The guest opens the mine cell first, so the board that is saved holds an opened
            // cell.
            guest.Rpc(ViewOf(guest, "MineSweeper"), "PanelCheck", "MasterClient", PhotonTestClient.Int(1), PhotonTestClient.Int(1), PhotonTestClient.Int(2), PhotonTestClient.Int(0));
            Assert.True(Until(() => LastRpc(guest, "PhotonPanelOpen") != null && LastRpc(guest, "UpdateCountTime") != null));

            photon.Stop();                                          // the room is gone under the master
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MasterDropToSinglePopup>() != null && !TransitionManager.Instance.IsTransitioning));
            // The master carries on in PUN's offline mode, still in a room.
            Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
            Assert.Equal(eQuestType.single, DataContainer.Instance.questData.questType);
            float left = UnityEngine.Object.FindObjectOfType<CountDownTimer>().MasterTime;
            // Some time must be left when saved, neither none nor a full minute.
            Assert.InRange(left, 1f, 59f);

            // Closing the popup restores the saved board.
            UnityEngine.Object.FindObjectOfType<MasterDropToSinglePopup>().OnButtonClick();
            EngineHost.RunFrames(3);
            ReleasePhasePhoton restored = UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>();
            // The board is a new object, rebuilt from the saved state.
            Assert.NotSame(board, restored);
            // Reads a cell's private currentState by reflection and returns it as text.
            Func<int, int, string> state = (x, y) => typeof(MineSweeperPanel).GetField("currentState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(restored.panelArray[x, y].GetComponent<MineSweeperPanel>()).ToString();
            Assert.Equal("Mine", state(1, 1));
            // Play goes on alone: a touch opens the far corner's tiger's eye on this client.
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchStart(new HedgehogTeam.EasyTouch.Gesture { pickedObject = restored.panelArray[7, 7] });
            Assert.Equal("Opened", state(7, 7));
            // The count-down keeps running from the saved time, never going above it.
            Assert.InRange(UnityEngine.Object.FindObjectOfType<CountDownTimer>().MasterTime, 1f, left);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The master losing the room in the boss phase: with the release phase's salvage role it takes all heroes and throws on offline; without it, it is sent out.</summary>
    [Theory]
    [InlineData(true, "MasterDropToSinglePopup")]
    [InlineData(false, "PhotonDisconnectPopup")]
    public void MasterLosingTheRoomInTheBossPhaseThrowsOnOfflineOnlyWithTheSalvageRole(bool salvage, string popup)
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            // Both popup prefabs are registered because either may open, depending on salvage.
            foreach (string name in new[] { "MasterDropToSinglePopup", "PhotonDisconnectPopup" })
            {
                // Each popup's close button, its onClick wired in the inspector to the popup's closing transition.
                GameObject prefab = EngineHost.CreatePrefab(name, typeof(RectTransform));
                GameObject close = EngineHost.CreateUIObject("Close", prefab.transform);
                TransitionButton closing = close.AddComponent<TransitionButton>();
                closing.TransitionMode = TransitionMode.ClosePopup;
                closing.ClosePopup = prefab;
                // A persistent listener, so clicking Close runs the closing transition.
                UnityEventTools.AddPersistentListener(close.AddComponent<Button>().onClick, closing.DoTransition);
                EngineHost.RegisterAsset("Photon/" + name, prefab);
            }
            DataContainer.Instance.questData.questType = eQuestType.multi;
            DataContainer.Instance.questData.stageId = 2;
            BossPhase phase = StartMultiBossPhase(game, guest, Battle.QuestStartJson);
            // Set directly after the boss phase has started; in play the release phase's board
            // hands this flag on.
            Photon.doSalvage = salvage;                             // what the release phase's board handed on (MakeReleaseToBoss)
            // Kept to check that a new BossPhoton is made after the drop.
            BossPhoton before = phase.bossPhoton;

            photon.Stop();
            Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(popup))));
            // Only the salvage case switches to a single quest in offline mode.
            Assert.Equal(salvage, DataContainer.Instance.questData.questType == eQuestType.single && PhotonNetwork.offlineMode);
            if (salvage)
            {
                Assert.True(Until(() => phase.bossPhoton != null && phase.bossPhoton != before));
                // Every hero is taken over by this player.
                Assert.All(phase.GetComponent<BattleControl>().charaStatuses, c => Assert.Equal(phase.userPId, c.userPId));
                // The master closes the popup and throws alone, offline: the boss takes the hit.
                Transform shown = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name.StartsWith(popup));
                // The close click is made after transitions end, since a click during a transition
                // is dropped.
                Assert.True(Until(() => !TransitionManager.Instance.IsTransitioning));
                shown.Find("Close").GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                // The popup object is destroyed after closing, so the reference compares equal to
                // null.
                Assert.True(Until(() => shown == null));
                // Fixed dice values make the offline throw land.
                phase.SetForceDiceNumberDebug(new[] { 1, 1 });
                BossPhaseTests.Throw(phase);
                // The boss started at 500 HP in the quest start JSON, so any hit brings it lower.
                Assert.True(Until(() => phase.GetComponent<BattleControl>().GetUnitCurrentHp(Battle.Boss) < 500));
            }
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The raw master's room 24680, with the master's PhotonManager in its cache as the game's master makes it.</summary>
    internal static PhotonTestClient HostWithManager(StandInPhotonServer photon)
    {
        // A not-random room 24680 of up to four players. Its PhotonManager is cached with
        // ManagerView, so the game joining later gets it.
        PhotonTestClient master = Host(photon, "24680", "U0009", 4, "0");
        master.Send(new JsonObject { ["op"] = "inst", ["prefab"] = PhotonManagerPath, ["ids"] = new JsonArray(ManagerView), ["pos"] = new JsonObject { ["t"] = "V3", ["v"] = new JsonArray(0, 0, 0) }, ["rot"] = new JsonObject { ["t"] = "Q", ["v"] = new JsonArray(0, 0, 0, 1) }, ["group"] = 0 });
        return master;
    }

    /// <summary>The game joins a room of the raw master (whose PhotonManager arrives from the room's cache) by its number.</summary>
    private static PhotonTestClient JoinAsGuest(StandInPhotonServer photon)
    {
        PhotonTestClient master = HostWithManager(photon);
        Photon.Connect();
        Assert.True(Until(() => Photon.InsideLobby && Photon.GetRoomList() != null && Photon.GetRoomList().Length == 1));
        // Joining by number needs the room to be in the lobby list first.
        Assert.True(Photon.JoinRoomByNumber("24680"));
        // The join counts as done only once the cached PhotonManager has arrived.
        Assert.True(Until(() => Photon.InRoom && Photon.photonManager != null));
        return master;
    }

    /// <summary>A guest's standby room (MultiQuestAccept): its start button (QuestStart, hidden for a guest) moves on to the release phase.</summary>
    private static MultiQuestAccept GuestStandbyScreen()
    {
        // A guest's cancel button needs a TransitionButton, a ReplaceTransitionPath and a
        // TextImage child.
        GameObject cancel = EngineHost.CreateUIObject("Cancel");
        cancel.AddComponent<TransitionButton>();
        cancel.AddComponent<ReplaceTransitionPath>();
        EngineHost.CreateUIObject("TextImage", cancel.transform).AddComponent<Image>();
        return StandbyScreen(cancel);
    }

    [Fact]
    public void MasterDissolvingTheStandbyRoomSendsTheGuestOutWithTheMasterAwayPopup()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient master = JoinAsGuest(photon))
        {
            EngineHost.RegisterAsset("Photon/MasterAwayPopup", EngineHost.CreatePrefab("MasterAwayPopup", typeof(MasterAwayPopup)));
            GuestStandbyScreen();
            // The game is a guest here, so the master's dissolve reaches it.
            Assert.False(Photon.IsMasterClient);

            // The raw master calls the dissolve rpc on the PhotonManager for the other members
            // only.
            master.Send(new JsonObject { ["op"] = "rpc", ["view"] = 1001, ["method"] = "PhotonDissolutionRoom", ["target"] = "Others", ["args"] = new JsonArray() });
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MasterAwayPopup>() != null));
            // The game leaves the room, and the raw master sees the leave.
            Assert.True(Until(() => !Photon.InRoom && master.Last("leave") != null));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>A value of a type registered with PhotonPeer.RegisterType (PhotonSerializer's code), as the master's PUN sends it.</summary>
    private static JsonObject Custom(char code, object value)
    {
#pragma warning disable SYSLIB0011
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
        {
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, value);
            return new JsonObject { ["t"] = "X", ["code"] = (int)code, ["v"] = Convert.ToBase64String(stream.ToArray()) };
        }
#pragma warning restore SYSLIB0011
    }

    private static JsonObject Customs(char code, params object[] values)
    {
        // An "XA" array of values of one code, each value's base64 taken from Custom.
        return new JsonObject { ["t"] = "XA", ["code"] = (int)code, ["v"] = new JsonArray(values.Select(v => Custom(code, v)["v"].DeepClone()).ToArray()) };
    }

    /// <summary>The game as the guest of the raw master's room, in its standby room, taken by the master's start into the release phase with the quest's data shared.</summary>
    internal static PhotonTestClient GuestStartsTheQuest(StandInPhotonServer photon)
    {
        // The game joins the raw master's room and opens its guest standby room.
        PhotonTestClient master = JoinAsGuest(photon);
        DataContainer.Instance.questData.questType = eQuestType.multi;
        DataContainer.Instance.questData.stageId = 2;
        GuestStandbyScreen();

        // The master's start, then the quest start's data shared (what the master's PhotonManager sends).
        master.Rpc(ManagerView, "PhotonMoveReleasePhase", "All");
        master.Rpc(ManagerView, "PhotonRcvWaitMultiDataReady", "All");
        // The game answers the ready barrier, and only then is the data sent.
        Assert.True(Until(() => LastRpc(master, "PhotonRcvWaitMultiData") != null));
        DungeonMultiData.StageData stage = new DungeonMultiData.StageData { stageName = "S", stageImage = "Stage/s1", timeLimit = 60, bombCount = 10, tigereyeCount = 3 };
        object[] heroes = Enumerable.Range(0, 4).Select(i => (object)new DungeonMultiData.CharaStatus { image1 = "Chara/c" + i, image2 = "Chara/c" + i, image3 = "Chara/c" + i, jobImage = "Job/j1", name = "Hero" + i, level = 10, hitpoint = 100, hitpointMAX = 100 }).ToArray();
        // The data arguments are, in order: the stage, two string arrays, four heroes, the boss,
        // the player ints 1 and 2, and the uids master first.
        master.Rpc(ManagerView, "PhotonReceiveMultiData", "All", Custom('S', stage),
            new JsonObject { ["t"] = "S", ["v"] = new JsonArray(PhotonTestClient.Str("")) }, new JsonObject { ["t"] = "S", ["v"] = new JsonArray(Enumerable.Range(0, 4).Select(i => (JsonNode)PhotonTestClient.Str("")).ToArray()) },
            Customs('C', heroes), Customs('E', new DungeonMultiData.EnemyStatus { hitpoint = 500, hitpointMAX = 500, image1 = "Boss/b1", image2 = "Boss/b1" }),
            PhotonTestClient.Ints(1, 2), new JsonObject { ["t"] = "S", ["v"] = new JsonArray(PhotonTestClient.Str("U0009"), PhotonTestClient.Str("U0001")) });
        // The game reports its data complete.
        Assert.True(Until(() => LastRpc(master, "PhotonServerDataComp") != null));
        // The game's list matches what StartMultiQuest asserts on the master's side.
        Assert.Equal(new[] { 1, 2, 1, 2 }, DataContainer.Instance.dungeonMultiData.PlayerNumToPIdList);
        // The master confirms all data received, and the game moves to the release phase screen.
        master.Rpc(ManagerView, "PhotonRcvServerDataComp", "All");
        Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("ReleasePhase"))));
        return master;
    }

    [Fact]
    public void MasterDroppingOutInTheGuestsReleasePhaseOpensTheMasterDropoutPopup()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            EngineHost.RegisterAsset("Photon/MasterDropoutPopup", EngineHost.CreatePrefab("MasterDropoutPopup", typeof(RectTransform), typeof(MasterDropoutPopup)));
            PhotonTestClient master = GuestStartsTheQuest(photon);

            ReleaseScreen.RegisterPrefabs();
            ReleasePhaseController controller = ReleaseScreen.Screen();
            controller.gameObject.SetActive(true);
            // The game reports its release phase started, so the master is known to be past this
            // barrier.
            Assert.True(Until(() => LastRpc(master, "PhotonMoveCompReleasePhase") != null));
            Assert.False(Photon.IsMasterClient);

            // Disposing the client drops the master's connection.
            master.Dispose();                                       // the master drops out
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MasterDropoutPopup>() != null));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    [Fact]
    public void MasterDroppingMakesTheGuestPunsMasterButNotTheRoomsLiveMaster()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            PhotonTestClient master = JoinAsGuest(photon);
            Assert.True(Photon.IsMasterAlive());
            // Disposing the raw master leaves the game alone in the room.
            master.Dispose();

            // PUN passes the master role to the game.
            Assert.True(Until(() => PhotonNetwork.isMasterClient));
            Assert.False(Photon.IsMasterAlive());
            // The controller's own IsMasterClient does not follow PUN here, and the dropped master
            // is counted as left.
            Assert.False(Photon.IsMasterClient);
            Assert.Equal(1, Photon.RoomMenberCount);
            Assert.Equal(1, Photon.LeaveMemberCount);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>After a multi quest the result's members can be asked for friendship unless they are friends already or refuse; skipping takes a guest back to the multi quest window.</summary>
    [Theory]
    [InlineData("1", "0", true)]
    [InlineData("0", "0", false)]
    [InlineData("1", "1", false)]
    public void FriendRequestsAfterAMultiQuestOfferRequestableStrangersAndSkipLeadsBack(string requestable, string isFriend, bool button)
    {
        // A player from the multi result is offered a friend request only when requestable is "1"
        // and isFriend is "0". The button shows only in the first case.
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            // The result answer lists one member with the given flags.
            game.SetAnswer("multi/member/quests/result", "{\"rank_up\":0,\"before_user_exp\":0,\"before_next_rank_exp\":0,\"before_current_rank_exp\":0,"
                + "\"friend_requestable_users\":[{\"uid\":\"U0009\",\"user_name\":\"Host\",\"rank\":\"8\",\"is_friend\":\"" + isFriend + "\",\"friend_requestable\":\"" + requestable + "\","
                + "\"user_character_id\":\"5\",\"character_type\":\"1\",\"job_name\":\"J\",\"job_image\":\"Job/j1\",\"image2\":\"Chara/c1\",\"potential_level_id\":\"1\",\"level\":\"20\"}]}");
            DataContainer data = DataContainer.Instance;
            data.questData.questType = eQuestType.multi;
            // The game posts as a guest, and the data container must still show it as not the host
            // afterwards.
            data.dungeonMultiData.IsMaster = false;
            bool done = false;
            // The result post fills resultData with the requestable members.
            ServerConnectionManager.Instance.GetComponent<ServerRequest>().PostMultiResultData("Q1", "1", "0", "U0009", false, "0", "0", "0", "0", () => done = true, error => { });
            Assert.True(game.RunUntil(() => done));
            Assert.False(data.questData.isHost);
            // Only the first list item is marked as able to show a request button.
            data.resultData.isSendRequestButton = new[] { true, false, false };

            // The popup sits under SubPanelRoot, with three list items whose fields are set as the
            // inspector would.
            GameObject popupObject = EngineHost.CreateUIObject("MultiFriendRequestPopup", GameObject.FindWithTag("SubPanelRoot").transform);
            ShowMultiFriendRequestPopup popup = popupObject.AddComponent<ShowMultiFriendRequestPopup>();
            GameObject[] items = Enumerable.Range(0, 3).Select(i => EngineHost.CreateUIObject("Item" + i, popupObject.transform)).ToArray();
            GameObject[] buttons = items.Select(i => EngineHost.CreateUIObject("Request", i.transform)).ToArray();
            Func<string, Text[]> texts = n => items.Select(i => EngineHost.CreateUIObject(n, i.transform).AddComponent<Text>()).ToArray();
            Func<string, Image[]> images = n => items.Select(i => EngineHost.CreateUIObject(n, i.transform).AddComponent<Image>()).ToArray();
            Text[] names = texts("Name");
            EngineHost.SetField(popup, "listItem", items);
            EngineHost.SetField(popup, "friendButton", buttons);
            EngineHost.SetField(popup, "friendNameParam", names);
            EngineHost.SetField(popup, "friendCharaLevel", texts("Level"));
            EngineHost.SetField(popup, "friendRank", texts("Rank"));
            EngineHost.SetField(popup, "friendCharaIcon", images("Icon"));
            EngineHost.SetField(popup, "friendFlameIcon", images("Frame"));
            EngineHost.SetField(popup, "jobImage", images("Job"));
            EngineHost.SetField(popup, "flashAnime", items.Select(i => EngineHost.CreateUIObject("Flash", i.transform)).ToArray());
            MultiFriendRequestSkip skip = popupObject.AddComponent<MultiFriendRequestSkip>();
            TransitionButton back = UI<TransitionButton>("Skip");
            EngineHost.SetField(skip, "transitionButton", back);
            // Two frames let the popup start and fill the items from resultData.
            EngineHost.RunFrames(2);

            // Only the one listed member's item is shown.
            Assert.Equal(new[] { true, false, false }, items.Select(i => i.activeSelf));
            Assert.Equal("Host", names[0].text);
            Assert.Equal(button, buttons[0].activeSelf);

            // For a guest, skipping sets the back path to the multi quest window.
            skip.OnClickSkipButton();
            Assert.Equal("SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest", back.PathList.Last());
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }
}
