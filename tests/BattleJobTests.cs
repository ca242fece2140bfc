/*
 * Drives whole battle screens through GameHarness, EngineHost and the shared screen builders, then
 * checks the results on screen and in the battle data. Each test starts a quest from test JSON,
 * sometimes edited with Replace, and registers any prefabs the screen loads by path before that
 * screen is built. It runs frames with RunUntil until a condition holds, and every test ends by
 * asserting that EngineHost recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the player does in a battle besides throwing: the dice info, the release phase's flags and its time-up, not giving up; and what doubles show.</summary>
public class BattleJobTests
{
    /// <summary>
    /// Reads the Text component on the named child of owner; it throws if the child or the
    /// component is absent.
    /// </summary>
    private static string Text(Component owner, string child) { return owner.transform.Find(child).GetComponent<Text>().text; }

    [Fact]
    public void DiceInfoButtonShowsTheDiceOfTheHeroWhoseTurnItIs()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            // The popup prefab closes itself: its TransitionButton is set to ClosePopup with the
            // popup as its own target, and the close button below calls DoTransition.
            GameObject popup = EngineHost.CreatePrefab("DiceInfoPopup", typeof(RectTransform), typeof(TransitionButton), typeof(DiceInfoPopup));
            popup.GetComponent<TransitionButton>().TransitionMode = TransitionMode.ClosePopup;
            popup.GetComponent<TransitionButton>().ClosePopup = popup;
            Battle.Wire(popup.GetComponent<DiceInfoPopup>());
            UnityEditor.Events.UnityEventTools.AddPersistentListener(EngineHost.CreateUIObject("CloseButton", popup.transform).AddComponent<Button>().onClick, popup.GetComponent<TransitionButton>().DoTransition);
            // Registered under the path BossScreen uses, so the boss phase can load this prefab
            // when the dice info button is clicked.
            EngineHost.RegisterAsset(BossScreen.DiceInfoPopupPath, popup);
            BossPhase phase = BossScreen.Build(game);
            // Waits until the boss phase is in Update and accepting input, with a limit of 1500,
            // before anything is clicked.
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));

            CharaScreens.Click(phase.transform.Find("diceIntoPouup").gameObject);
            // Both conditions are needed, because the popup exists before its opening transition
            // ends.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DiceInfoPopup>() != null && !TransitionManager.Instance.IsTransitioning));
            DiceInfoPopup info = Object.FindObjectOfType<DiceInfoPopup>();
            Assert.Equal(("Test dice", "", ""), (Text(info, "NameInfo"), Text(info, "LevelInfo"), Text(info, "Lv_Caption")));   // dice id 1 has no level
            // The six face texts, in face order, as the test quest's dice data gives them.
            Assert.Equal(new[] { "a1", "a3", "a9", "a25", "a31", "a1\n\ra9" },
                new[] { "One", "Two", "Three", "Four", "Five", "Six" }.Select(n => Text(info, "DiceInfo_" + n)));

            // Closed, the throw shows what each rolled face does.
            CharaScreens.Click(info.transform.Find("CloseButton").gameObject);
            // The popup must be gone before the throw, or the throw would start during a
            // transition.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DiceInfoPopup>() == null && !TransitionManager.Instance.IsTransitioning));
            // Forces the dice to show faces 6 and 2, so the messages checked below are known.
            phase.SetForceDiceNumberDebug(new[] { 6, 2 });
            BossPhaseTests.Throw(phase);
            Assert.True(game.RunUntil(() => phase.GetComponentsInChildren<Transform>().Any(t => t.name == "DiceMessage")));
            // The throw shows one message per die: face 6 gives "a1 \r\na9 ", the same parts as
            // the popup's "a1\n\ra9" but joined differently, and face 2 gives "a3 ".
            Assert.Equal(new[] { "a1 \r\na9 ", "a3 " }, phase.GetComponentsInChildren<Text>().Where(t => t.name == "DiceMessage").Select(t => t.text));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The release phase opened, its board made and the start count's clip over (its end event fired).</summary>
    private static ReleasePhasePhoton StartRelease(GameHarness game, string questStart)
    {
        // A null questStart falls back to the quest start that Battle.StartQuest uses when given
        // none.
        Battle.StartQuest(game, questStart);
        ReleaseScreen.RegisterPrefabs();
        ReleasePhaseController controller = ReleaseScreen.Screen();
        controller.gameObject.SetActive(true);
        // The board is only built once the controller's init state reaches done.
        Assert.True(game.RunUntil(() => controller.InitState == ReleasePhaseController.releasePhaseInitState.done));
        // Ends the start count, so the timer starts running from here.
        ReleaseScreen.EndStartCount();
        return Object.FindObjectOfType<ReleasePhasePhoton>();
    }

    [Fact]
    public void FlagModeFlagsTouchedPanelsAndAFlaggedPanelStaysShut()
    {
        using (GameHarness game = new GameHarness())
        {
            ReleasePhasePhoton board = StartRelease(game, null);
            // A flattened 9 by 9 layout with a single mine at panel (1, 1).
            bool[] bombs = new bool[81];
            bombs[1 * 9 + 1] = true;
            // Eight tiger's eyes: seven at 7*9+1 to 7*9+7, plus one at 5*9+7.
            board.SetFixedPattern(bombs, Enumerable.Range(1, 7).Select(x => 7 * 9 + x).Concat(new[] { 5 * 9 + 7 }).ToArray());
            Toggle flagToggle = GameObject.Find("FlagToggle").GetComponent<Toggle>();
            // The name of the sprite on panel (1, 1)'s reverse side, or null when no sprite is
            // set.
            System.Func<string> face = () => board.panelArray[1, 1].transform.Find("panelReverseSprite").GetComponent<SpriteRenderer>().sprite?.name;
            // The first child of Gauge0 must stay inactive while the mine panel is only flagged
            // and unflagged.
            GameObject lamp = GameObject.Find("Gauge0").transform.GetChild(0).gameObject;

            flagToggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));                          // flag mode: the mine is flagged, not set off
            ReleasePhaseTests.Touch(board, 1, 1);
            Assert.True(game.RunUntil(() => face() == "flagSprite"));
            flagToggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));                          // open mode: the flagged panel stays shut
            ReleasePhaseTests.Touch(board, 1, 1);
            // A fixed number of frames, because nothing is expected to change here.
            EngineHost.RunFrames(5);
            Assert.Equal("flagSprite", face());
            Assert.False(lamp.activeSelf);
            flagToggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));                          // flag mode again: the flag comes off
            ReleasePhaseTests.Touch(board, 1, 1);
            Assert.True(game.RunUntil(() => face() == "closeSprite"));
            Assert.False(lamp.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TimeRunningOutEndsTheReleasePhaseAndMovesToTheBoss()
    {
        using (GameHarness game = new GameHarness())
        {
            // Cuts the time limit from 60 to 3 seconds, so the phase ends quickly.
            StartRelease(game, Battle.QuestStartJson.Replace("\"time_limit\": \"60\"", "\"time_limit\": \"3\""));
            EngineHost.RunSeconds(2.5f);
            // At 2.5 of the 3 seconds, the boss phase has not been asked for yet.
            Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("BossPhase"));

            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("BossPhase"))));   // the 3 seconds are up
            Assert.Null(Object.FindObjectOfType<ReleasePhasePhoton>());
            // Time ran out before all eight tiger's eyes were found, so the flag stays false.
            Assert.False(DataContainer.Instance.questData.questResultParam.allTigersEysFlag);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void PlayerWhoDoesNotGiveUpGetsTheContinueChoiceBack()
    {
        using (GameHarness game = new GameHarness())
        {
            // LosingQuest has the boss strike first and beat the heroes, which opens the continue
            // choice without a throw.
            Battle.StartQuest(game, BossPhaseTests.LosingQuest);
            QuestContinueTests.RegisterPopups();
            BossPhase phase = BossScreen.Build(game);
            Assert.True(game.RunUntil(() => CharaScreens.Exists("ContinueCheckPopup") && !TransitionManager.Instance.IsTransitioning));

            CharaScreens.Click(Object.FindObjectOfType<ContinueCheckPopup>().transform.Find("NoButton").gameObject);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<GiveupConfirmPopup>() != null && !TransitionManager.Instance.IsTransitioning));
            CharaScreens.Click(Object.FindObjectOfType<GiveupConfirmPopup>().transform.Find("NotGiveupButton").gameObject);
            // Choosing not to give up closes the confirm popup and reopens ContinueCheckPopup.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<GiveupConfirmPopup>() == null && CharaScreens.Exists("ContinueCheckPopup") && !TransitionManager.Instance.IsTransitioning));

            // Runs one more second to show that nothing ends the battle after the choice.
            EngineHost.RunSeconds(1f);
            Assert.True(phase != null && phase.gameObject.activeInHierarchy);
            Assert.NotEqual(BossPhase.BossPhaseMainState.done, phase.mainState);
            // No result was posted, so the quest was neither given up nor ended.
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("quests/result"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void DoublesShowTheDrataniaLogoAndMissDoublesShowItRedAndCostTheHeroATenthOfItsHp()
    {
        using (GameHarness game = new GameHarness())
        {
            // Replacing action type 3 with 5 makes face 2 miss.
            Battle.StartQuest(game, Battle.QuestStartJson.Replace("\"action_type_id\": \"3\"", "\"action_type_id\": \"5\""));   // face 2 misses
            // The pooled logo: its three letter images, and the shaker it hits the panel with.
            GameObject logo = EngineHost.CreatePrefab("drataniaLogoEffectBase", typeof(RectTransform), typeof(ObjectShaker), typeof(LogoDRATANIAEffectControl));
            // The logo control's private childLogo array receives three child images, named Logo0
            // to Logo2.
            EngineHost.SetField(logo.GetComponent<LogoDRATANIAEffectControl>(), "childLogo", Enumerable.Range(0, 3).Select(i => EngineHost.CreateUIObject("Logo" + i, logo.transform).AddComponent<Image>().gameObject).ToArray());
            EngineHost.RegisterAsset("Bossphase/DrataniaEffect/Prefabs/drataniaLogoEffectBase", logo);
            BossPhase phase = BossScreen.Build(game);
            BattleControl control = phase.GetComponent<BattleControl>();
            // The pooled logo instance sits inactive under SubCanvas, so it is found with
            // includeInactive set to true.
            Transform shown = GameObject.FindWithTag("SubCanvas").GetComponentInChildren<LogoDRATANIAEffectControl>(true).transform;
            // The colour of the middle letter image tells a hit from a miss.
            System.Func<Color> middle = () => shown.GetChild(1).GetComponent<Image>().color;
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));

            phase.SetForceDiceNumberDebug(new[] { 2, 2 });           // hero 1 rolls two misses
            BossPhaseTests.Throw(phase);
            Assert.True(game.RunUntil(() => shown.gameObject.activeSelf && middle().a > 0f));
            // Pure red (1, 0, 0) for a double miss.
            Assert.Equal((1f, 0f, 0f), (middle().r, middle().g, middle().b));
            Assert.True(game.RunUntil(() => !shown.gameObject.activeSelf && phase.nextChara == 2 && phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 3000));
            // Hero 1 loses a tenth of its 100 HP: 100 - 10 = 90.
            Assert.Equal(90, control.GetUnitCurrentHp(1));

            phase.SetForceDiceNumberDebug(new[] { 1, 1 });           // hero 2 rolls two attacks
            BossPhaseTests.Throw(phase);
            Assert.True(game.RunUntil(() => shown.gameObject.activeSelf && middle().a > 0f));
            // White (1, 1, 1) for a double hit.
            Assert.Equal((1f, 1f, 1f), (middle().r, middle().g, middle().b));
            Assert.True(game.RunUntil(() => !shown.gameObject.activeSelf && control.GetUnitCurrentHp(Battle.Boss) < 500, 3000));
            // Two attacks of 40, each doubled, do 160 damage: 500 - 160 = 340.
            Assert.Equal(340, control.GetUnitCurrentHp(Battle.Boss));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
