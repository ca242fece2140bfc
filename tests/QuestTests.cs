using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The quest area's jobs: quest selection and start, bonuses, presents, achievements, help, badges, web pages, the asset download, name and transfer, maintenance.</summary>
public class QuestTests
{
    private static bool Exists(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name); }

    /// <summary>A returning player booted to Home; the boot has loaded the daily bonus and the quest progress.</summary>
    private static ServerRequest BootHome(GameHarness game)
    {
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        Assert.True(game.RunUntil(() => Exists("Home")));
        return ServerConnectionManager.Instance.GetComponent<ServerRequest>();
    }

    /// <summary>Runs one request to its end: "ok" or the error code.</summary>
    private static string Call(GameHarness game, Action<Action, Action<string>> request)
    {
        string result = null;
        request(() => result = "ok", e => result = e);
        Assert.True(game.RunUntil(() => result != null));
        return result;
    }

    private static GameObject UI(string name, Transform parent = null) { return EngineHost.CreateUIObject(name, parent); }
    private static T UI<T>(string name, Transform parent = null) where T : Component { return UI(name, parent).AddComponent<T>(); }
    private static T[] Many<T>(int n, Func<int, T> make) { return Enumerable.Range(0, n).Select(make).ToArray(); }

    // ---- quest selection ----

    [Fact]
    public void StageListShowsClearedSelectableAndLockedStagesFromTheProgress()
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            QuestData quest = DataContainer.Instance.questData;
            quest.questType = eQuestType.single;
            quest.SingleMapNum = 0; quest.SingleWorldNum = 0; quest.SingleDungeonNum = 0;

            GameObject screen = new GameObject("SelectStageWindow");
            screen.SetActive(false);
            SwitchStageButton stages = screen.AddComponent<SwitchStageButton>();
            Button[] buttons = Many(4, i => { GameObject b = UI("Stage" + i, screen.transform); b.AddComponent<Image>(); return b.AddComponent<Button>(); });
            Image[] cleared = Many(4, i => UI<Image>("Clear" + i, buttons[i].transform));
            Text[] stamina = Many(4, i => UI<Text>("Stamina" + i, screen.transform));
            Button hard = UI<Button>("Difficulty", screen.transform);
            EngineHost.SetField(stages, "stageButton", buttons);
            EngineHost.SetField(stages, "stageName", Many(4, i => UI<Text>("Name" + i, screen.transform)));
            EngineHost.SetField(stages, "itemImage", Many(4, i => UI<Image>("Item" + i, screen.transform)));
            EngineHost.SetField(stages, "staminaParam", stamina);
            EngineHost.SetField(stages, "clearLabelImage", cleared);
            EngineHost.SetField(stages, "limitIcons", Many(4, i => UI("Icons" + i, screen.transform).transform));
            EngineHost.SetField(stages, "limitFrame", Many(4, i => UI("Frame" + i, screen.transform)));
            EngineHost.SetField(stages, "worldName", UI<Text>("World", screen.transform));
            EngineHost.SetField(stages, "dungeonName", UI<Text>("Dungeon", screen.transform));
            EngineHost.SetField(stages, "background", UI<Image>("Background", screen.transform));
            EngineHost.SetField(stages, "hardBadge", UI("HardBadge", screen.transform));
            EngineHost.SetField(stages, "changeDifficultyButton", hard);
            EngineHost.SetField(stages, "limitUnderFrame", UI("LimitUnder", screen.transform));
            EngineHost.SetField(stages, "limitRemainingText", UI<Text>("Remaining", screen.transform));
            screen.SetActive(true);
            EngineHost.RunFrames(1);

            Assert.Equal(new[] { true, true, false, false }, buttons.Select(b => b.gameObject.activeSelf));
            Assert.True(cleared[0].gameObject.activeSelf);
            Assert.False(cleared[1].gameObject.activeSelf);
            Assert.Equal("stamina:5", stamina[1].text);
            Assert.False(hard.interactable);        // hard mode waits for the dungeon's clear
            Assert.Equal("Old Well", quest.selectDungeonName);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Theory]
    [InlineData(4, "SamplePanels/Main/Quest/Popup/RecoveryStaminaConfirmPopup", "OpenPopup")]
    [InlineData(5, "SamplePanels/Main/Quest/NormalQuest/Window/HelperSelect", "Transition")]
    public void StageButtonIsRefusedForWantOfStamina(int stamina, string opened, string mode)
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            DataContainer data = DataContainer.Instance;
            data.questData.questType = eQuestType.single;
            data.questData.SingleMapNum = 0; data.questData.SingleWorldNum = 0; data.questData.SingleDungeonNum = 0;
            data.questData.IsHardMode = 0;
            data.userData.Stamina = stamina;      // stage 2 costs 5

            GameObject button = UI("Stage2");
            SetStageId setStage = button.AddComponent<SetStageId>();
            TransitionButton transition = button.AddComponent<TransitionButton>();
            transition.PathList = new List<string> { "", "", "" };
            EngineHost.SetField(setStage, "stageNum", 1);
            EngineHost.SetField(setStage, "stageName", UI<Text>("Name", button.transform));
            EngineHost.RunFrames(1);

            setStage.SetStageIdRun();

            Assert.Equal(2, data.questData.stageId);
            Assert.False(data.questData.isStageCleared);
            Assert.Equal(mode, transition.TransitionMode.ToString());
            Assert.Equal(opened, mode == "OpenPopup" ? transition.Path : transition.PathList[2]);
        }
    }

    [Fact]
    public void SingleQuestStartPostsStageHelperAndDeckAndKeepsTheQuestCode()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("quests/start", "{\"quest_code\":\"QC42\",\"time\":1700000000,\"reward_item_count\":0,\"stage\":{\"id\":\"2\",\"dungeon_id\":\"1\",\"name\":\"Old Well\",\"stamina\":\"5\",\"bosses\":[]},\"users\":[]}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.PostSingleQuestStart(2, "U0009", 1, 31, ok, fail)));

            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Last();
            Assert.Equal("quests/start/U0001", post.Path);
            Assert.Equal(new[] { "2", "31", "U0009", "1" }, new[] { post.Fields["sid"], post.Fields["udid"], post.Fields["huid"], post.Fields["isf"] });
            Assert.Equal("QC42", DataContainer.Instance.questStartData.questCode);
            Assert.Equal(1700000000, DataContainer.Instance.badgeData.LastCallQuestInfoTime);
        }
    }

    // ---- maintenance ----

    [Theory]
    [InlineData("0", "0", false, "ok")]
    [InlineData("1", "0", false, "maintenance")]
    [InlineData("0", "1", false, "ok")]
    [InlineData("0", "1", true, "maintenance")]
    public void MaintenanceCheckStopsTheFlowWhileThePartAskedForIsStopped(string all, string purchase, bool purchaseCheck, string expected)
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("maintenances/get", "{\"maintenance\":{\"all_flg\":\"" + all + "\",\"purchase_flg\":\"" + purchase + "\",\"gacha_flg\":\"0\"},\"all_message\":\"down\",\"purchase_message\":\"shop down\",\"gacha_message\":\"\"}");

            Assert.Equal(expected, Call(game, (ok, fail) => request.GetMaintenanceStatus(ok, fail, purchaseCheck, false)));
            Assert.Equal("shop down", DataContainer.Instance.maintenanceData.maintenanceStatus.purchaseMessage);
        }
    }

    // ---- web pages ----

    [Fact]
    public void TermsPopupLoadsTheTermsPageFromGameManagersWebAddressAndShowsIt()
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            GameObject popup = UI("TermsWebPopup");
            popup.SetActive(false);
            WebViewController controller = popup.AddComponent<WebViewController>();
            TermsWebPopup terms = popup.AddComponent<TermsWebPopup>();
            EngineHost.SetField(terms, "webViewController", controller);
            popup.SetActive(true);

            Assert.True(game.RunUntil(() => controller.IsLoaded));

            DrataniaWebView view = popup.GetComponent<DrataniaWebView>();
            Assert.Equal(game.Server.BaseUrl + "web/" + ConstantValue.WebUrl.TermsPath, view.url);
            Assert.True(view.IsShown);
        }
    }

    // ---- name change and data transfer ----

    [Fact]
    public void NameChangeAndTransferPasswordArePostedForTheUser()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("users/rename", "{}");
            game.SetAnswer("users/password", "{}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.PostChangeUserName("Rika", ok, fail)));
            Assert.Equal("ok", Call(game, (ok, fail) => request.PostTransferPassword("pa55word", ok, fail)));

            GameServer.ReceivedPost[] posts = game.Server.ReceivedPosts.ToArray();
            Assert.Equal("Rika", posts.Single(p => p.Path == "users/rename/U0001").Fields["name"]);
            Assert.Equal("pa55word", posts.Single(p => p.Path == "users/password/U0001").Fields["password"]);
        }
    }

    // ---- presents, achievements, badges ----

    [Fact]
    public void PresentBoxListsThePresentsAndReceivingPostsTheChosenOne()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("user/presents/all", "{\"user_presents\":[{\"id\":\"11\",\"count\":\"3\",\"name\":\"Coin\",\"description\":\"\",\"image1\":\"Item/item_coin\",\"time_limit\":\"\"}]}");
            game.SetAnswer("user/presents/receive", "{\"received_presents\":[{\"name\":\"Coin\",\"count\":\"3\"}],\"over_limit_presents\":null}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.GetPresentBoxData(ok, fail)));
            UserPresents present = DataContainer.Instance.presentBoxData.userPresents.Single();
            Assert.Equal(11, present.id);
            Assert.Equal(3, present.count);

            Assert.Equal("ok", Call(game, (ok, fail) => request.PostPresentGet(present.id.ToString(), ok, fail)));
            Assert.Equal("11", game.Server.ReceivedPosts.Last().Fields["upis"]);
            Assert.Equal("Coin×3", DataContainer.Instance.presentBoxData.receivedItemString);
        }
    }

    private static Badge MakeBadge(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        go.SetActive(false);
        Badge badge = go.AddComponent<Badge>();
        EngineHost.SetField(badge, "baseImage", UI<Image>("Base", go.transform));
        EngineHost.SetField(badge, "exclamationMark", UI<Image>("Mark", go.transform));
        EngineHost.SetField(badge, "badgeText", UI<Text>("Text", go.transform));
        go.SetActive(true);
        return badge;
    }

    [Fact]
    public void HomeShowsTheBadgeCountsFromTheServer()
    {
        using (GameHarness game = new GameHarness())
        {
            GameObject home = EngineHost.CreatePrefab("Home", typeof(Home), typeof(TransitionButton), typeof(HomeBadgeController));
            HomeBadgeController controller = home.GetComponent<HomeBadgeController>();
            foreach (string badge in new[] { "present", "achievement", "friend", "gacha", "shop" })
                EngineHost.SetField(controller, badge + "Badge", MakeBadge(badge, home.transform));
            EngineHost.RegisterAsset(MainScene.GameControllerPaths[0], home);
            game.SetAnswer("user/badges/get", "{\"user_badges\":{\"new_friend_count\":0,\"new_achievement_count\":1,\"unreceived_present_count\":4,\"new_gacha_event_flag\":0,\"new_quest_flag\":1,\"new_shop_dice_flag\":0}}");

            BootHome(game);
            Assert.True(game.RunUntil(() => DataContainer.Instance.badgeData.userBadges.unreceivedPresentCount == 4));
            EngineHost.RunFrames(2);

            Transform present = UnityEngine.Object.FindObjectsOfType<Badge>().First(b => b.name == "present").transform;
            Assert.Equal("4", present.Find("Text").GetComponent<Text>().text);
            Assert.True(present.Find("Text").gameObject.activeSelf);
        }
    }

    [Theory]
    [InlineData("{\"uid\":\"U0777\",\"access_token\":\"tok\",\"time\":5}", "TransferSuccessPopup", "U0777")]
    [InlineData("{\"error_code\":\"301\"}", "TransferErrorPopup", "")]
    public void DataTransferSendsCodePasswordAndUuidAndTakesOverTheUser(string answer, string popup, string uid)
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("auth/migration", answer);
            game.Boot();
            EngineHost.RunFrames(2);

            GameObject go = UI("DataTransferPopup");
            go.SetActive(false);
            DataTransferPopup transfer = go.AddComponent<DataTransferPopup>();
            Text code = UI<Text>("Code", go.transform);
            Text shown = UI<Text>("Password", go.transform);
            Button regist = UI<Button>("Regist", go.transform);
            EngineHost.SetField(transfer, "transferCode", code);
            EngineHost.SetField(transfer, "passWord", shown);
            EngineHost.SetField(transfer, "disableImage", UI("Disable", go.transform));
            EngineHost.SetField(transfer, "registButton", regist);
            foreach (string name in new[] { "TransferErrorPopup", "TransferSuccessPopup" })
            {
                TransitionButton b = UI<TransitionButton>(name + "Button", go.transform);
                b.Path = "SamplePanels/Title/Popup/" + name;
                b.TransitionMode = TransitionMode.OpenPopup;
                EngineHost.SetField(transfer, name == "TransferErrorPopup" ? "inputErrorPopup" : "inputSuccessPopup", b);
            }
            go.SetActive(true);
            EngineHost.RunFrames(1);
            Assert.False(regist.interactable);

            code.text = "MIG123"; shown.text = "****";
            transfer.ChangePassWordText("secret");
            EngineHost.RunFrames(1);
            Assert.True(regist.interactable);
            regist.onClick.AddListener(transfer.OnClickRegistButton);
            regist.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));

            Assert.True(game.RunUntil(() => Exists(popup)));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "auth/migration");
            Assert.Equal(new[] { "MIG123", "secret", PlayerPrefs.GetString("uuid") }, new[] { post.Fields["cd"], post.Fields["ps"], post.Fields["uuid"] });
            Assert.Equal(uid, PlayerPrefs.GetString("uid"));
        }
    }

    [Fact]
    public void HelpPagesAreReadWithTheirChildren()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("helps/all", "{\"helps\":[{\"title\":\"Quests\",\"description\":\"How to play\",\"order_no\":1,\"child_helps\":null}]}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.GetHelpData(ok, fail)));

            HelpData help = DataContainer.Instance.helpListData.Helps.Single();
            Assert.Equal("Quests", help.Title);
            Assert.Equal("How to play", help.Description);
        }
    }

    [Fact]
    public void AchievementsAreListedAndAReceivedRewardIsPostedByItsUserAchievementId()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("achievements/all", "{\"time\":77,\"achievements\":[{\"id\":\"3\",\"achievement_type_id\":\"1\",\"name\":\"First clear\",\"count\":\"1\",\"reward_coin\":\"100\",\"reward_sapphire\":\"0\",\"reward_ablity_stone\":\"0\",\"reward_exp\":\"0\",\"image1\":\"\",\"once_flag\":\"1\",\"release_flag\":\"1\",\"user_achievement_id\":\"91\",\"recieved_flag\":\"0\",\"description\":\"\",\"got_count\":1}]}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.GetAchievementListData(ok, fail)));
            Achievements first = DataContainer.Instance.achievementListData.achievements.Single();
            Assert.Equal(91, first.userAchievementId);
            Assert.Equal(77, DataContainer.Instance.badgeData.LastCallAchievementListTime);

            request.PostAchievementGet(first.userAchievementId.ToString(), () => { }, e => { });
            Assert.True(game.RunUntil(() => game.Server.ReceivedPosts.Any(p => p.Path == "user/achievements/receive/U0001")));
            Assert.Equal("91", game.Server.ReceivedPosts.Last().Fields["uaid"]);
        }
    }

    // ---- asset download ----

    [Fact]
    public void AssetDownloadFetchesTheListedBundleOnceAndThenLoadsItFromTheCache()
    {
        using (GameHarness game = new GameHarness())
        {
            File.Delete(ConstantValue.Common.CacheResourceListFilePath);
            game.SetAnswer("asset/bundles/all", "{\"bundles\":[{\"id\":\"1\",\"category\":\"2\",\"bundle_name\":\"7\",\"hash\":\"0123456789abcdef0123456789abcdef\",\"memory_resident_flag\":\"0\",\"created_at\":\"\",\"updated_at\":\"\"}]}");
            Directory.CreateDirectory(Path.Combine(game.DataDir, "Android", "1.0", "Updatable", "images"));
            File.WriteAllText(Path.Combine(game.DataDir, "Android", "1.0", "Updatable", "images", "image7"), "{\"name\":\"7\",\"assets\":[\"Assets/Resources/images/7.png\"]}");
            BootHome(game);

            GameObject managerObject = new GameObject("DownloadManager");
            managerObject.tag = "DownloadManager";
            managerObject.SetActive(false);
            DownloadManager manager = managerObject.AddComponent<DownloadManager>();
            EngineHost.SetField(manager, "productAssetbundlesRootUrl", game.Server.BaseUrl);
            managerObject.SetActive(true);

            Assert.True(LoadCache(game, manager));
            bool done = false;
            manager.SetFinishedCallBack(() => done = true);
            manager.SetErrorCallBack(() => Assert.Fail("download failed"));
            manager.StartAllDownload();
            Assert.True(game.RunUntil(() => done));
            Assert.Equal(100f, manager.GetDownloadedProgress());

            Assert.False(LoadCache(game, manager));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The LoadCacheDisp screen asks for the bundle list and checks the cache; true when it goes on to the download.</summary>
    private static bool LoadCache(GameHarness game, DownloadManager manager)
    {
        GameObject screen = UI("LoadCacheDisp");
        screen.SetActive(false);
        LoadCacheDisp disp = screen.AddComponent<LoadCacheDisp>();
        GameObject fade = UI("Fade", screen.transform);
        fade.AddComponent<Image>().color = new Color(0, 0, 0, 0.99f);
        TransitionButton toDownload = UI<TransitionButton>("ToDownload", screen.transform);
        SceneFade toMain = UI<SceneFade>("ToMain", screen.transform);
        EngineHost.SetField(disp, "fadeObject", fade);
        EngineHost.SetField(disp, "toMainSceneTransition", toMain);
        EngineHost.SetField(disp, "toDownloadTransition", toDownload);
        EngineHost.SetField(disp, "failedTransition", UI<TransitionButton>("Failed", screen.transform));
        screen.SetActive(true);
        bool listed = false;
        disp.UpdatePanel(() => listed = true, () => Assert.Fail("bundle list failed"), null);
        Assert.True(game.RunUntil(() => listed));
        EngineHost.RunFrames(5);
        return manager.CheckNeedDownload();
    }
}
