using System;
using System.Linq;
using System.Text.Json.Nodes;
using PhotonServer;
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
    private const string PhotonManagerPath = "SamplePanels/Main/Quest/Window/Dungeon/PhotonManager";
    private const string Lobby = "dratania";

    /// <summary>A returning player at home, with one deck, the PhotonManager prefab and PUN pointed at the stand-in.</summary>
    private static GameHarness Boot(StandInPhotonServer photon)
    {
        GameHarness game = new GameHarness();
        PhotonNetwork.PhotonServerSettings.ServerAddress = photon.Address;
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "Home")));
        bool got = false;
        ServerConnectionManager.Instance.GetComponent<ServerRequest>().GetUserData(() => got = true, error => { });
        Assert.True(game.RunUntil(() => got));
        UserDeckCharacters leader = new UserDeckCharacters { level = 12, potentialLevel = "2", image2 = "Chara/c2", baseJobId = 1, diceImage1 = "Dice/d2", jobImage = "Job/j2" };
        DataContainer.Instance.deckData.userDecks = new[] { new UserDecks { id = 3, userDeckCharacters = new[] { leader } } };
        EngineHost.RegisterAsset(PhotonManagerPath, EngineHost.CreatePrefab("PhotonManager", typeof(PhotonView), typeof(PhotonManager)));
        // The footer panel the quest screens are opened beside.
        EngineHost.CreateUIObject("Footer", GameObject.FindWithTag("PanelRoot").transform).tag = "Footer";
        return game;
    }

    /// <summary>Runs frames until the condition holds, letting the network threads work between frames.</summary>
    private static bool Until(Func<bool> condition)
    {
        return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(1); return condition(); }, 5000);
    }

    private static PhotonController Photon { get { return GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>(); } }

    private static T Screen<T>(string name) where T : Component
    {
        GameObject go = EngineHost.CreateUIObject(name, GameObject.FindWithTag("PanelRoot").transform);
        return go.AddComponent<T>();
    }

    private static T UI<T>(string name) where T : Component { return EngineHost.CreateUIObject(name).AddComponent<T>(); }

    /// <summary>The master's standby screen: it connects, makes a numbered room and shows the number.</summary>
    private static string MakeRoomAsMaster()
    {
        MultiPlayStandby.isPhaseShift = false;
        MultiPlayStandby standby = Screen<MultiPlayStandby>("MultiPlayStandby");
        Text code = UI<Text>("RoomCode");
        EngineHost.SetField(standby, "RoomCodeText", code);
        EngineHost.SetField(standby, "DispAroundImg", UI<Image>("Around"));
        EngineHost.SetField(standby, "DispFriendImg", UI<Image>("Friend"));
        Assert.True(Until(() => code.text != null && code.text.StartsWith("部屋ID:")));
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
            Assert.Matches("^[1-9][0-9]{4}$", number);
            Assert.True(Photon.IsMasterClient);
            Assert.NotNull(Photon.photonManager);

            guest.Send(new JsonObject { ["op"] = "lobby", ["lobby"] = Lobby });
            Assert.True(Until(() => guest.Last("rooms", m => m["rooms"].AsArray().Any(r => (string)r["name"] == number)) != null));
            JsonNode listed = guest.Last("rooms").AsObject()["rooms"].AsArray().First(r => (string)r["name"] == number);
            Assert.Equal("Tester", (string)listed["props"]["userName"]["v"]);

            guest.Send(new JsonObject { ["op"] = "join", ["room"] = number, ["name"] = "U0002", ["pprops"] = PhotonTestClient.PlayerProps("Guest") });
            Assert.True(Until(() => Photon.RoomMenberCount == 2));
            Assert.Equal(new[] { "Tester", "Guest" }, Photon.GetPlayerNameList());
            Assert.Equal(new[] { "U0001", "U0002" }, Photon.GetPlayerUIdList());
            Assert.Equal(1, (int)guest.Last("joined")["master"]);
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
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient master = new PhotonTestClient(photon.Address, "U0009"))
        {
            master.Send(new JsonObject
            {
                ["op"] = "create", ["room"] = "24680", ["lobby"] = Lobby, ["max"] = maxPlayers, ["open"] = open, ["visible"] = true, ["name"] = "U0009",
                ["props"] = new JsonObject { ["userName"] = PhotonTestClient.Str("Host"), ["userId"] = PhotonTestClient.Str("U0009") },
                ["lobbyProps"] = new JsonArray("userName", "userId"), ["pprops"] = PhotonTestClient.PlayerProps("Host"),
            });
            master.Send(new JsonObject { ["op"] = "inst", ["prefab"] = PhotonManagerPath, ["ids"] = new JsonArray(1001), ["pos"] = new JsonObject { ["t"] = "V3", ["v"] = new JsonArray(0, 0, 0) }, ["rot"] = new JsonObject { ["t"] = "Q", ["v"] = new JsonArray(0, 0, 0, 1) }, ["group"] = 0 });

            Photon.Connect();
            Assert.True(Until(() => Photon.InsideLobby && Photon.GetRoomList() != null && Photon.GetRoomList().Length == 1));
            Assert.True(Photon.SetCodeJoinRoom("24680"));
            Assert.Equal("Host", DataContainer.Instance.dungeonMultiData.MultiRoomInfo[0].roomMasterName);

            MultiPlaySelectDeck select = Screen<MultiPlaySelectDeck>("MultiPlaySelectDeck");
            TransitionButton decision = UI<TransitionButton>("Decision");
            EngineHost.SetField(select, "DecisionButton", decision);
            EngineHost.RunFrames(2);
            LoadingPanelController loading = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
            select.OnClickDecisionButton();

            Assert.True(Until(() => !loading.IsLoading));
            EngineHost.RunFrames(5);
            Assert.Equal(joins, Photon.InRoom);
            Assert.Equal(joins, select.isPhaseShift);
            if (joins) Assert.Equal(2, Photon.RoomMenberCount);
            if (joins) Assert.Equal(1001, Photon.photonManager.photonView.viewID);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    private static PhotonTestClient Host(StandInPhotonServer photon, string room, string uid, int maxPlayers, string randomFlag)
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
        GameObject label = EngineHost.CreateUIObject("MultiRoomLabel");
        MultiRoomLabel component = label.AddComponent<MultiRoomLabel>();
        foreach (string field in new[] { "roomName", "roomMasterName", "dungeonName", "roomID" })
            EngineHost.SetField(component, field, EngineHost.CreateUIObject(field, label.transform).AddComponent<Text>());
        EngineHost.RegisterAsset("SamplePanels/Main/Quest/MultiQuest/Window/MultiRoomLabel", label);
    }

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
            Assert.True(Until(() => photon.RoomNames.Length == 3));
            RegisterRoomLabel();
            MultiQuest quest = Screen<MultiQuest>("MultiQuest");
            EngineHost.SetField(quest, "RandomMatchingButton", UI<TransitionButton>("RandomMatchingButton"));
            EngineHost.RunFrames(2);
            quest.OnClickRandomMatchingButton();
            Assert.True(Until(() => Photon.InsideLobby && !GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>().IsLoading));

            DungeonMultiData.RoomInfo[] rooms = DataContainer.Instance.dungeonMultiData.MultiRoomInfo;
            Assert.Equal(new[] { "11111" }, rooms.Select(r => r.roomId));
            Assert.Equal("U0011", rooms[0].roomMasterUid);

            // The RandomMatching window the button opens, with its scroll.
            RandomMatching matching = Screen<RandomMatching>("RandomMatching");
            GameObject scrollObject = EngineHost.CreateUIObject("Scroll", matching.transform);
            CommonScroll scroll = scrollObject.AddComponent<CommonScroll>();
            GameObject content = EngineHost.CreateUIObject("Content", scrollObject.transform);
            content.AddComponent<VerticalLayoutGroup>();
            EngineHost.SetField(scroll, "contentRectTransform", content.GetComponent<RectTransform>());
            EngineHost.SetField(scroll, "topSpaceElement", EngineHost.CreateUIObject("Top", content.transform).AddComponent<LayoutElement>());
            EngineHost.SetField(scroll, "bottomSpaceElement", EngineHost.CreateUIObject("Bottom", content.transform).AddComponent<LayoutElement>());
            EngineHost.SetField(matching, "commonScroll", scroll);
            EngineHost.SetField(matching, "roomNoneTextObj", EngineHost.CreateUIObject("RoomNone", matching.transform));
            matching.gameObject.AddComponent<TransitionButton>();
            EngineHost.RunFrames(2);
            MultiRoomLabel label = content.GetComponentsInChildren<MultiRoomLabel>().Single();
            Assert.Equal("ID:11111", content.GetComponentsInChildren<Text>().Single(t => t.name == "roomID").text);
            label.OnclickJoinRoomButton();

            MultiPlaySelectDeck select = Screen<MultiPlaySelectDeck>("MultiPlaySelectDeck");
            EngineHost.SetField(select, "DecisionButton", UI<TransitionButton>("Decision"));
            EngineHost.RunFrames(2);
            select.OnClickDecisionButton();
            Assert.True(Until(() => Photon.InRoom));
            Assert.Equal("11111", Photon.Room.Name);
            Assert.True(Until(() => random.Last("enter") != null));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The member label prefab of the standby room (MultiQuestAccept).</summary>
    private static void RegisterPlayerLabel()
    {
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

    [Fact]
    public void StandbyRoomListsTheMembersAndTheMastersStartReachesAllAndPostsTheMultiQuestStart()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        using (PhotonTestClient guest = new PhotonTestClient(photon.Address, "U0002"))
        {
            game.SetAnswer("multi/quests/start", "{}");
            DataContainer.Instance.questData.questType = eQuestType.multi;
            DataContainer.Instance.questData.stageId = 31;
            string number = MakeRoomAsMaster();

            RegisterPlayerLabel();
            GameObject accept = EngineHost.CreateUIObject("MultiQuestAccept", GameObject.FindWithTag("PanelRoot").transform);
            GameObject startButton = EngineHost.CreateUIObject("QuestStartButton", accept.transform);
            Button start = startButton.AddComponent<Button>();
            startButton.AddComponent<QuestStart>();
            EngineHost.CreateUIObject("PlayerListVertical", accept.transform);
            MultiQuestAccept screen = accept.AddComponent<MultiQuestAccept>();
            Text roomId = UI<Text>("RoomId");
            EngineHost.SetField(screen, "roomIdText", roomId);
            EngineHost.SetField(screen, "cancelButton", UI<TransitionButton>("Cancel").gameObject);
            EngineHost.SetField(screen, "dechSelectButton", EngineHost.CreateUIObject("DeckSelect"));
            EngineHost.RunFrames(2);
            Assert.Equal(number, roomId.text);
            Assert.False(start.interactable);

            guest.Send(new JsonObject { ["op"] = "join", ["room"] = number, ["name"] = "U0002", ["pprops"] = PhotonTestClient.PlayerProps("Guest") });
            Assert.True(Until(() => start.interactable));
            Text[] names = accept.GetComponentsInChildren<Text>().Where(t => t.name == "PlayerName").ToArray();
            Assert.Equal(new[] { "Tester", "Guest" }, names.Take(2).Select(t => t.text));

            screen.OnClickPlayStartButton();
            Assert.True(Until(() => game.Server.ReceivedPosts.Any(p => p.Path.StartsWith("multi/quests/start/U0001"))));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Last(p => p.Path.StartsWith("multi/quests/start/"));
            Assert.Equal("31", post.Fields["sid"]);
            Assert.Equal("3", post.Fields["hudid"]);
            Assert.Equal("U0002", post.Fields["muids"]);
            Assert.Equal("7", post.Fields["mudids"]);
            Assert.NotNull(guest.Last("rpc", m => (string)m["method"] == "PhotonMoveReleasePhase"));
            Assert.Equal(new[] { "U0001", "U0002" }, DataContainer.Instance.dungeonMultiData.PlayerUIds);
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    /// <summary>The game joins a room of the raw master (whose PhotonManager arrives from the room's cache) by its number.</summary>
    private static PhotonTestClient JoinAsGuest(StandInPhotonServer photon)
    {
        PhotonTestClient master = Host(photon, "24680", "U0009", 4, "0");
        master.Send(new JsonObject { ["op"] = "inst", ["prefab"] = PhotonManagerPath, ["ids"] = new JsonArray(1001), ["pos"] = new JsonObject { ["t"] = "V3", ["v"] = new JsonArray(0, 0, 0) }, ["rot"] = new JsonObject { ["t"] = "Q", ["v"] = new JsonArray(0, 0, 0, 1) }, ["group"] = 0 });
        Photon.Connect();
        Assert.True(Until(() => Photon.InsideLobby && Photon.GetRoomList() != null && Photon.GetRoomList().Length == 1));
        Assert.True(Photon.JoinRoomByNumber("24680"));
        Assert.True(Until(() => Photon.InRoom && Photon.photonManager != null));
        return master;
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
            RegisterPlayerLabel();
            GameObject accept = EngineHost.CreateUIObject("MultiQuestAccept", GameObject.FindWithTag("PanelRoot").transform);
            GameObject startButton = EngineHost.CreateUIObject("QuestStartButton", accept.transform);
            startButton.AddComponent<Button>();
            startButton.AddComponent<QuestStart>();
            EngineHost.CreateUIObject("PlayerListVertical", accept.transform);
            MultiQuestAccept screen = accept.AddComponent<MultiQuestAccept>();
            GameObject cancel = EngineHost.CreateUIObject("Cancel");
            cancel.AddComponent<TransitionButton>();
            cancel.AddComponent<ReplaceTransitionPath>();
            EngineHost.CreateUIObject("TextImage", cancel.transform).AddComponent<Image>();
            EngineHost.SetField(screen, "roomIdText", UI<Text>("RoomId"));
            EngineHost.SetField(screen, "cancelButton", cancel);
            EngineHost.SetField(screen, "dechSelectButton", EngineHost.CreateUIObject("DeckSelect"));
            EngineHost.RunFrames(2);
            Assert.False(Photon.IsMasterClient);

            master.Send(new JsonObject { ["op"] = "rpc", ["view"] = 1001, ["method"] = "PhotonDissolutionRoom", ["target"] = "Others", ["args"] = new JsonArray() });
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MasterAwayPopup>() != null));
            Assert.True(Until(() => !Photon.InRoom && master.Last("leave") != null));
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
            master.Dispose();

            Assert.True(Until(() => PhotonNetwork.isMasterClient));
            Assert.False(Photon.IsMasterAlive());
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
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Boot(photon))
        {
            game.SetAnswer("multi/member/quests/result", "{\"rank_up\":0,\"before_user_exp\":0,\"before_next_rank_exp\":0,\"before_current_rank_exp\":0,"
                + "\"friend_requestable_users\":[{\"uid\":\"U0009\",\"user_name\":\"Host\",\"rank\":\"8\",\"is_friend\":\"" + isFriend + "\",\"friend_requestable\":\"" + requestable + "\","
                + "\"user_character_id\":\"5\",\"character_type\":\"1\",\"job_name\":\"J\",\"job_image\":\"Job/j1\",\"image2\":\"Chara/c1\",\"potential_level_id\":\"1\",\"level\":\"20\"}]}");
            DataContainer data = DataContainer.Instance;
            data.questData.questType = eQuestType.multi;
            data.dungeonMultiData.IsMaster = false;
            bool done = false;
            ServerConnectionManager.Instance.GetComponent<ServerRequest>().PostMultiResultData("Q1", "1", "0", "U0009", false, "0", "0", "0", "0", () => done = true, error => { });
            Assert.True(game.RunUntil(() => done));
            Assert.False(data.questData.isHost);
            data.resultData.isSendRequestButton = new[] { true, false, false };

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
            // The header panel the skip button unblocks.
            Header header = GameObject.FindWithTag("Header").AddComponent<Header>();
            EngineHost.SetField(header, "HeaderButtonBlocker", EngineHost.CreateUIObject("HeaderBlocker"));
            MultiFriendRequestSkip skip = popupObject.AddComponent<MultiFriendRequestSkip>();
            TransitionButton back = UI<TransitionButton>("Skip");
            EngineHost.SetField(skip, "transitionButton", back);
            EngineHost.RunFrames(2);

            Assert.Equal(new[] { true, false, false }, items.Select(i => i.activeSelf));
            Assert.Equal("Host", names[0].text);
            Assert.Equal(button, buttons[0].activeSelf);

            skip.OnClickSkipButton();
            Assert.Equal("SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest", back.PathList.Last());
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }
}
