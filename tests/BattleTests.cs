using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the battle tests share: a logged-in game whose quest start answer came from the server stand-in.</summary>
internal static class Battle
{
    public const int Boss = 4;   // unit index of the one boss: heroes are 0..3

    public static string QuestStartJson { get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "battle", "quest_start.json")); } }

    /// <summary>Boots a returning player and starts stage 2 through ServerRequest.PostSingleQuestStart.</summary>
    public static void StartQuest(GameHarness game, string questStart = null)
    {
        game.SetAnswer("quests/start", questStart ?? QuestStartJson);
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        Assert.True(game.RunUntil(() => DataContainer.Instance != null && !string.IsNullOrEmpty(DataContainer.Instance.userData.AccessToken)));

        bool started = false, userData = false;
        ServerRequest request = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        request.GetUserData(() => userData = true, e => Assert.Fail("user data failed " + e));   // as the home screen loads it
        Assert.True(game.RunUntil(() => userData));
        DataContainer.Instance.questData.questType = eQuestType.single;
        request.PostSingleQuestStart(2, "", 0, 1, () => started = true, e => Assert.Fail("quest start failed " + e));
        Assert.True(game.RunUntil(() => started));
    }

    /// <summary>The battle's rule holders as the boss phase prefab carries them, without its screen.</summary>
    public static BattleControl Rules()
    {
        GameObject go = new GameObject("BossPhase");
        go.SetActive(false);
        BossPhase phase = go.AddComponent<BossPhase>();
        BattleControl control = go.AddComponent<BattleControl>();
        EngineHost.SetField(control, "turnOrderControl", go.AddComponent<TurnOrderControl>());
        EngineHost.SetField(phase, "battleControl", control);
        control.InitialData(phase);
        return control;
    }

    /// <summary>One action as BossPhase/BossPhoton apply it: the buffs first, then the field data.</summary>
    public static void Act(BattleControl control, int unit, int[] dice, bool[] critical = null)
    {
        BattleControl.TurnActionData turn = control.GetTurnAffect(unit, dice, 0, critical ?? new bool[dice == null ? 0 : dice.Length]);
        control.ConvertInputToFieldDataBuff(turn.buffStatusInfo);
        control.AffectFieldData(turn);
    }

    /// <summary>What a prefab's inspector sets: every empty serialized GameObject, Text, Image, Button ... field gets a child object of its own.</summary>
    public static T Wire<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false);
                if (!serialized || f.GetValue(component) as UnityEngine.Object != null) continue;
                bool ui = f.FieldType.Namespace == "UnityEngine.UI" || f.FieldType.Namespace == "TMPro" || f.FieldType == typeof(DrataniaButton) || f.FieldType == typeof(TransitionButton);
                bool part = f.FieldType == typeof(Animation) || f.FieldType == typeof(RollCounter) || f.FieldType == typeof(AffectHpDisp) || f.FieldType == typeof(DiceInfoControl);
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(component, EngineHost.CreateUIObject(f.Name, component.transform));
                else if (ui && typeof(Component).IsAssignableFrom(f.FieldType))
                    f.SetValue(component, EngineHost.CreateUIObject(f.Name, component.transform).AddComponent(f.FieldType));
                else if (part)
                    f.SetValue(component, Wire(EngineHost.CreateUIObject(f.Name, component.transform).AddComponent(f.FieldType)));
            }
        }
        return component;
    }

    public static List<BattleControl.eBuffType> Debuffs(BattleControl control, int unit)
    {
        return control.GetFieldData().unitDebuffs[unit].buffList.Select(b => b.buffType).ToList();
    }
}

/// <summary>The battle rules the boss phase rests on: damage with buffs, poison, guard, the turn order.</summary>
public class BattleRuleTests
{
    // Dice faces (tests/data/battle/quest_start.json): 1 attack x1, 2 heal, 3 attack up x1.5 (2 turns),
    // 4 poison 10% of the target's max HP (3 turns), 5 guard the party (2 turns), 6 attack with attack up.
    // Heroes: HP 100, attack 40, defense 10; the boss: HP 500, attack 60, no defense.
    [Theory]
    [InlineData(new[] { 1 }, new int[0], false, 460)]          // attack 40
    [InlineData(new[] { 1 }, new[] { 3 }, false, 440)]         // an attack-up buff held adds 40 * 0.5
    [InlineData(new[] { 6 }, new int[0], false, 440)]          // attack up on the same face counts at once
    [InlineData(new[] { 1, 1 }, new int[0], false, 340)]       // doubles: two attacks, each times 2
    [InlineData(new[] { 1 }, new int[0], true, 452)]           // a critical hit: floor(40 * 1.2)
    public void HeroDamageCountsBuffsDoublesAndCriticals(int[] dice, int[] before, bool critical, int bossHp)
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            BattleControl control = Battle.Rules();
            foreach (int face in before) Battle.Act(control, 0, new[] { face });

            Battle.Act(control, 0, dice, dice.Select(d => critical).ToArray());

            Assert.Equal(bossHp, control.GetUnitCurrentHp(Battle.Boss));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void PoisonHurtsEachTurnUntilItsCasterHasCountedItDown()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            BattleControl control = Battle.Rules();

            Battle.Act(control, 1, new[] { 4 });                   // hero 1 poisons the boss: 10% of 500
            Assert.Equal(new[] { BattleControl.eBuffType.Poison }, Battle.Debuffs(control, Battle.Boss));
            Assert.True(control.UpdateEnemyBuffAffect(Battle.Boss, BattleControl.eBuffType.Poison));
            Assert.Equal(450, control.GetUnitCurrentHp(Battle.Boss));

            control.DecrementBuffs(0);                               // another unit's turn leaves it
            control.DecrementBuffs(1);
            control.DecrementBuffs(1);
            Assert.Single(Battle.Debuffs(control, Battle.Boss));
            control.DecrementBuffs(1);                               // the third turn of its caster ends it
            Assert.Empty(Battle.Debuffs(control, Battle.Boss));

            // A poisoned hero loses the poison at its turn; poison that reaches its HP skips the turn.
            control.ChangeCharaHP(2, -85);
            control.GetFieldData().unitDebuffs[2].buffList.Add(new BattleControl.FieldData.UnitState.BuffsInfo { buffType = BattleControl.eBuffType.Poison, buffValue = 15, stayTurn = 2, buffRootCharaIndex = Battle.Boss });
            BattleControl.TurnBuffData turn = control.GetTurnBuffData(2);
            Assert.True(turn.buffInfoList.Single().skipFlag);
        }
    }

    [Fact]
    public void GuardClearsPoisonAndKeepsTheBossPoisonOff()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            BattleControl control = Battle.Rules();
            control.ChangeCharaHP(Battle.Boss, -300);              // the boss at 40%: its poison condition applies

            UnityEngine.Random.InitState(7);
            Battle.Act(control, Battle.Boss, null);
            int poisoned = Enumerable.Range(0, 4).Single(i => Battle.Debuffs(control, i).Contains(BattleControl.eBuffType.Poison));

            Battle.Act(control, 0, new[] { 5 });                   // hero 0 guards the party
            Assert.Empty(Battle.Debuffs(control, poisoned));
            Battle.Act(control, Battle.Boss, null);
            Assert.All(Enumerable.Range(0, 4), i => Assert.Empty(Battle.Debuffs(control, i)));
        }
    }

    // Agility: heroes 30, 50, 50, 10; the boss 40.
    [Theory]
    [InlineData(false, -1, new[] { 1, 2, 4, 0, 3, 1, 2 })]       // by agility, ties to the lower id, round after round
    [InlineData(true, -1, new[] { 4, 1, 2, 0, 3, 1, 2 })]        // a first attacker leads the first round only
    [InlineData(false, 3, new[] { 1, 3, 2, 4, 0, 3, 1 })]        // hero 3's speed buff, given in turn one, counts at once
    public void TurnOrderFollowsAgilityWithBuffsAndFirstAttackers(bool bossFirst, int speedUp, int[] expected)
    {
        using (GameHarness game = new GameHarness())
        {
            string json = Battle.QuestStartJson;
            if (bossFirst) json = json.Replace("\"first_attack_flag\": \"0\"", "\"first_attack_flag\": \"1\"");
            Battle.StartQuest(game, json);
            BattleControl control = Battle.Rules();

            List<int> order = new List<int> { control.GetCurrentTurnUnitId() };
            if (speedUp >= 0)
                control.GetFieldData().unitBuffs[speedUp].buffList.Add(new BattleControl.FieldData.UnitState.BuffsInfo { buffType = BattleControl.eBuffType.AgilityUp, buffValue = 45, stayTurn = 3, buffRootCharaIndex = speedUp });
            while (order.Count < expected.Length)
            {
                control.UpdateTurnOrder();
                order.Add(control.GetCurrentTurnUnitId());
            }
            Assert.Equal(expected, order);

            control.RemoveUnit(expected[expected.Length - 1]);   // a beaten unit leaves the order at once
            Assert.DoesNotContain(expected[expected.Length - 1], Enumerable.Range(0, 6).Select(i => { control.UpdateTurnOrder(); return control.GetCurrentTurnUnitId(); }));
        }
    }
}

/// <summary>The boss phase's debug panel: each tool is a component that finds the tagged boss phase and changes its battle.</summary>
public class BattleDebugToolTests
{
    private static InputField Field(Transform parent, string text)
    {
        InputField field = EngineHost.CreateUIObject("Field", parent).AddComponent<InputField>();
        field.text = text;
        return field;
    }

    [Fact]
    public void DebugToolsChangeTheTaggedBossPhase()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            BossPhase phase = BossScreen.Build(game);
            BattleControl control = phase.GetComponent<BattleControl>();
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
            DiceRandomGenerator dice = (DiceRandomGenerator)typeof(BossPhase).GetField("diceRandomGene", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(phase);

            GameObject panel = EngineHost.CreateUIObject("DebugInputGUI");
            EngineHost.CreateUIObject("forceAlive", panel.transform).AddComponent<Toggle>();
            panel.AddComponent<DebugInputGUI>();
            DebugAddBuff addBuff = panel.AddComponent<DebugAddBuff>();
            addBuff.unitIndexInputField = Field(panel.transform, "2");
            addBuff.turnInputField = Field(panel.transform, "3");
            addBuff.ownerIndexInputField = Field(panel.transform, "2");
            addBuff.valueField = Field(panel.transform, "25");
            addBuff.buffDropDown = EngineHost.CreateUIObject("Dropdown", panel.transform).AddComponent<Dropdown>();
            addBuff.buffDropDown.captionText = EngineHost.CreateUIObject("Caption", panel.transform).AddComponent<Text>();
            DebugCLAPPercent clap = panel.AddComponent<DebugCLAPPercent>();
            clap.inputField = Field(panel.transform, "100");
            DebugForceTargetForEnemy target = panel.AddComponent<DebugForceTargetForEnemy>();
            target.inputField = Field(panel.transform, "3");
            DebugEnemyStatusChanger enemy = panel.AddComponent<DebugEnemyStatusChanger>();
            enemy.inputEnemyIndex = Field(panel.transform, "0");
            enemy.inputHP = Field(panel.transform, "800");
            enemy.inputAttack = Field(panel.transform, "99");
            enemy.inputAgility = Field(panel.transform, "");
            GameObject spin = EngineHost.CreateUIObject("Spin", panel.transform);
            Text spinText = spin.AddComponent<Text>();
            DebugSpinButtonNumber spinButton = spin.AddComponent<DebugSpinButtonNumber>();
            DebugDiceSelectCtrl diceSelect = spin.AddComponent<DebugDiceSelectCtrl>();
            diceSelect.diceNumberTextUI = Enumerable.Range(0, 7).Select(i =>
            {
                GameObject slot = EngineHost.CreateUIObject("Slot" + i, spin.transform);
                slot.AddComponent<Image>();
                Text t = EngineHost.CreateUIObject("Number", slot.transform).AddComponent<Text>();
                t.text = "0";
                return t;
            }).ToArray();
            EngineHost.RunFrames(2);

            addBuff.buffDropDown.value = 3;                         // AgilityUp
            addBuff.SetDropDownValue();
            clap.SetDebugCLAPPercent();
            target.DebugForceTargetValue();
            enemy.DebugEnemyParamValues();
            spinButton.OnClickUpButton_diceCount();
            spinButton.OnClickRightButton();
            spinButton.OnClickUpButton();
            spinButton.OnClickUpButton();
            game.RunUntil(() => control.GetFieldData().unitParams[Battle.Boss].attack == 99, 200);

            BattleControl.FieldData.UnitState.BuffsInfo buff = control.GetFieldData().unitBuffs[2].buffList.Single();
            Assert.Equal((BattleControl.eBuffType.AgilityUp, 25, 3), (buff.buffType, buff.buffValue, buff.stayTurn));
            Assert.Equal(new[] { true, true, true }, dice.generateCLAPflag(0, 3));
            Assert.Equal(3, phase.DebugTargetForEnemy);
            Assert.Equal((99, 800, 800), (control.GetFieldData().unitParams[Battle.Boss].attack, control.GetFieldData().unitParams[Battle.Boss].maxHitpoint, control.GetUnitCurrentHp(Battle.Boss)));
            Assert.Equal("2", diceSelect.diceNumberTextUI[1].text);
            Assert.Equal(new[] { 2 }, (int[])typeof(BossPhase).GetField("diceNumberAssign", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(phase));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

/// <summary>The release phase in single play: PUN's offline room, the minesweeper board, touches through EasyTouch, the move to the boss.</summary>
public class ReleasePhaseTests
{
    private const string Dungeon = "SamplePanels/Main/Quest/Window/Dungeon/";

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = EngineHost.CreateUIObject(name, parent.transform);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>The networked prefabs of the release phase, as the project's Resources folders hold them.</summary>
    internal static void RegisterPrefabs()
    {
        EngineHost.RegisterAsset(Dungeon + "PhotonManager", EngineHost.CreatePrefab("PhotonManager", typeof(PhotonView), typeof(PhotonManager)));
        GameObject panel = EngineHost.CreatePrefab("MineSweeperPanel", typeof(MineSweeperPanel));
        foreach (string field in new[] { "panelSprite", "panelReverseSprite", "numberSprite" })
            EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), field, Child(panel, field, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
        EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), "numberImages", new Sprite[9]);
        EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), "tigersEyeSprite", panel.transform.Find("numberSprite").GetComponent<SpriteRenderer>());
        foreach (string field in new[] { "tigersEyeObject", "tigersEyeEffect", "itemEffect" })
            EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), field, Child(panel, field));
        EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), "panelOpenAnim", panel.AddComponent<Animation>());
        Child(panel, "MineSweeperPanel", typeof(Animation));
        GameObject board = EngineHost.CreatePrefab("MineSweeper", typeof(PhotonView), typeof(ReleasePhasePhoton));
        EngineHost.SetField(board.GetComponent<ReleasePhasePhoton>(), "panelPrefab", panel);
        EngineHost.RegisterAsset("Prefabs/MineSweeper", board);
        GameObject timer = EngineHost.CreatePrefab("CountDownTimer", typeof(PhotonView), typeof(CountDownTimer));
        foreach (string field in new[] { "timerBGLeft", "timerBGRight", "timerImageLeft", "timerImageRight" })
            EngineHost.SetField(timer.GetComponent<CountDownTimer>(), field, Child(timer, field, typeof(Image)).GetComponent<Image>());
        EngineHost.RegisterAsset("Prefabs/ReleasePhase/CountDownTimer", timer);
        EngineHost.RegisterAsset("Prefabs/ReleasePhaseStartCount", EngineHost.CreatePrefab("ReleasePhaseStartCount", typeof(PhotonView)));
        GameObject homing = EngineHost.CreatePrefab("TigersEyeHomingEffectStarter", typeof(HomingStarter));
        GameObject effect = EngineHost.CreatePrefab("TigersEyeHomingEffect", typeof(HomingEffect));
        EngineHost.SetField(effect.GetComponent<HomingEffect>(), "mainEffect", Child(effect, "Main"));
        EngineHost.SetField(effect.GetComponent<HomingEffect>(), "hitEffect", Child(effect, "Hit"));
        EngineHost.RegisterAsset("ReleasePhase/Prefabs/TigersEyeHomingEffect", effect);
        EngineHost.RegisterAsset("ReleasePhase/Prefabs/TigersEyeHomingEffectStarter", homing);
        EngineHost.RegisterAsset(Dungeon + "ReleasePhase/ReleaseToBoss", EngineHost.CreatePrefab("ReleaseToBoss", typeof(ReleaseToBoss)));
    }

    /// <summary>The release phase screen as its prefab holds it: under the panel root, or without a parent for a prefab.</summary>
    internal static ReleasePhaseController Screen(Transform parent)
    {
        GameObject root = parent == null ? EngineHost.CreatePrefab("ReleasePhase", typeof(RectTransform)) : EngineHost.CreateUIObject("ReleasePhase", parent);
        if (parent != null) root.SetActive(false);
        root.layer = LayerMask.NameToLayer("UI");   // the transition puts a UI-layer panel under the panel root
        root.tag = "ReleasePhase";
        root.AddComponent<Animation>();
        TransitionButton toBoss = root.AddComponent<TransitionButton>();
        EngineHost.SetField(toBoss, "pathList", new List<string> { Dungeon + "BossPhase/BossPhase" });
        ReleasePhaseController controller = root.AddComponent<ReleasePhaseController>();
        GameObject icons = Child(root, "CharaIconsHorizontal");
        for (int i = 0; i < 4; i++) Child(Child(Child(icons, "CharaIcon" + i), "Mask"), "Icon", typeof(Image));
        GameObject eyes = Child(root, "TigersEyeHorizontal");
        for (int i = 0; i < 8; i++) Child(eyes, "TigersEye" + i, typeof(Image));
        GameObject gauges = Child(Child(root, "Header"), "EnemyGaugeHorizontal");
        for (int i = 0; i < 6; i++) Child(gauges, "Gauge" + i, typeof(Image));
        EngineHost.SetField(controller, "easyTouch", UnityEngine.Object.FindObjectOfType<HedgehogTeam.EasyTouch.EasyTouch>());
        EngineHost.SetField(controller, "charaIconsHorizontal", icons);
        EngineHost.SetField(controller, "flagToggle", Child(Child(root, "Footer"), "FlagToggle", typeof(Toggle)).GetComponent<Toggle>());
        Child(GameObject.FindWithTag("SubCanvas"), "RenderGuard");
        return controller;
    }

    [Fact]
    public void BoardIsMadeInTheOfflineRoomAndTouchedPanelsOpenUntilTheMoveToTheBoss()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            RegisterPrefabs();
            ReleasePhaseController controller = Screen(GameObject.FindWithTag("PanelRoot").transform);
            controller.gameObject.SetActive(true);

            Assert.True(game.RunUntil(() => controller.InitState == ReleasePhaseController.releasePhaseInitState.done));
            Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
            ReleasePhasePhoton board = UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>();
            Assert.Equal(49, board.panelArray.Cast<GameObject>().Count(p => p != null));

            controller.StartCountEnd();                             // the start count's end, as its animation calls it
            // A fixed layout: one mine in the corner, tiger's eyes along the far row.
            bool[] bombs = new bool[81];
            bombs[1 * 9 + 1] = true;
            board.SetFixedPattern(bombs, Enumerable.Range(1, 7).Select(x => 7 * 9 + x).Concat(new[] { 5 * 9 + 7 }).ToArray());
            Touch(board, 1, 1);
            Assert.Equal("Mine", PanelStateOf(board, 1, 1));
            Touch(board, 7, 1);                                     // no mine near: opens its whole area
            // The eighth tiger's eye ends the phase; the board goes and the boss phase screen is asked for.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("BossPhase"))));

            Assert.Null(UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>());
            Assert.Equal(8, DataContainer.Instance.dungeonMultiData.TigersEyeCount.Sum());
            Assert.True(DataContainer.Instance.questData.questResultParam.allTigersEysFlag);
            Assert.False(DataContainer.Instance.questData.questResultParam.perfectFlag);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private static void Touch(ReleasePhasePhoton board, int x, int y)
    {
        HedgehogTeam.EasyTouch.EasyTouch.RaiseTouchStart(new HedgehogTeam.EasyTouch.Gesture { pickedObject = board.panelArray[x, y] });
    }

    private static string PanelStateOf(ReleasePhasePhoton board, int x, int y)
    {
        return typeof(MineSweeperPanel).GetField("currentState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(board.panelArray[x, y].GetComponent<MineSweeperPanel>()).ToString();
    }
}

/// <summary>The result of a won quest: posted with the phases' trophy flags, the user data and progress fetched again, and shown with the rank-up.</summary>
public class QuestResultTests
{
    private const string ResultPath = BossScreen.ResultPath;

    [Fact]
    public void WonQuestPostsItsResultAndShowsTheRewardsAndTheRankUp()
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("quests/result", "{\"rank_up\":6,\"before_user_exp\":450,\"before_next_rank_exp\":500,\"before_current_rank_exp\":350,"
                + "\"got_rewards\":{\"reward_exp\":\"100\",\"reward_coin\":\"50\",\"reward_ability_stone\":\"1\",\"reward_item_image1\":\"Item/item_1\"},"
                + "\"cleared_quest\":{\"cleared_stage_id\":\"2\",\"user_stage_id\":\"2\"}}");
            game.SetAnswer("user/badges/get", "{\"user_badges\":{\"new_quest_flag\":1}}");
            Battle.StartQuest(game, Battle.QuestStartJson.Replace("\"hitpoint\": \"500\"", "\"hitpoint\": \"30\""));
            GameObject.FindWithTag("GameController").AddComponent<AppPauseManager>();
            GameObject header = GameObject.FindWithTag("Header");
            Battle.Wire(header.AddComponent<Header>());
            header.AddComponent<GetUserData>();
            Battle.Wire(GameObject.FindWithTag("UserParam").AddComponent<DispUserData>());
            GameObject result = EngineHost.CreatePrefab("Result", typeof(GetResultData), typeof(DispResult));
            Battle.Wire(result.GetComponent<DispResult>());
            foreach (string reward in new[] { "rewardChara", "rewardItem" })
                EngineHost.CreateUIObject("IconImage", result.transform.Find(reward)).AddComponent<Image>();
            EngineHost.RegisterAsset(ResultPath, result);
            GameObject rankUp = EngineHost.CreatePrefab("RankUpPopUp", typeof(RectTransform), typeof(DispRankUp));
            GameObject messageObject = EngineHost.CreatePrefab("showMessage", typeof(RectTransform), typeof(ShowRankUpMessage));
            messageObject.transform.SetParent(rankUp.transform, false);
            EngineHost.SetField(rankUp.GetComponent<DispRankUp>(), "showMessage", messageObject);
            Battle.Wire(rankUp.GetComponent<DispRankUp>());
            ShowRankUpMessage message = messageObject.GetComponent<ShowRankUpMessage>();
            GameObject stringPerform = EngineHost.CreatePrefab("StringPerform", typeof(RectTransform), typeof(StringPerform));
            EngineHost.RegisterAsset("Prefabs/StringPerform", stringPerform);
            EngineHost.RegisterAsset("Animations/Common/CharaWaveAnim", new AnimationClip());
            EngineHost.SetField(message, "stringPerformPrefab", stringPerform);
            EngineHost.SetField(message, "messageObject", new List<GameObject>());
            rankUp.transform.Find("closeButton").gameObject.AddComponent<Button>().interactable = false;
            EngineHost.RegisterAsset("SamplePanels/Main/Quest/Popup/RankUpPopUp", rankUp);
            DataContainer.Instance.questData.questResultParam.allTigersEysFlag = true;   // what the release phase left

            // The boss (30 HP here) falls to the first attack, all four heroes alive.
            BossPhase phase = BossScreen.Build(game);
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
            phase.SetForceDiceNumberDebug(new[] { 1, 2 });
            BossPhaseTests.Throw(phase);

            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<DispRankUp>() != null && UnityEngine.Object.FindObjectOfType<DispRankUp>().transform.Find("closeButton").GetComponent<Button>().interactable));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path.StartsWith("quests/result"));
            Assert.Equal(BossPhase.ePhaseStatus.BossPhaseWon, phase.phaseStatus);
            Assert.Equal(("QC-0001", "1", "0", "1", "0", "1"), (post.Fields["code"], post.Fields["result"], post.Fields["pf"], post.Fields["auf"], post.Fields["ouf"], post.Fields["atf"]));
            DispResult disp = UnityEngine.Object.FindObjectOfType<DispResult>();
            Assert.Equal("50", ((Text)typeof(DispResult).GetField("rewardCoinParam", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(disp)).text);
            Assert.True(disp.transform.Find("rewardItem").gameObject.activeSelf);
            Assert.False(disp.transform.Find("rewardChara").gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

/// <summary>The boss phase screen as its prefab holds it, in the single-play room the release phase left.</summary>
internal static class BossScreen
{
    public const string Dungeon = "SamplePanels/Main/Quest/Window/Dungeon/";
    public const string ResultPath = "SamplePanels/Main/Quest/Window/Result";
    public const string ContinuePath = "SamplePanels/Main/Quest/Popup/ContinueCheckPopup";
    public const string QuestTopPath = "SamplePanels/Main/Quest/Window/QuestTop";

    /// <summary>A TransitionButton of the prefab with the path its inspector gives.</summary>
    private static void Transition(Component owner, string field, TransitionMode mode, string path)
    {
        TransitionButton button = (TransitionButton)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
        button.TransitionMode = mode;
        if (mode == TransitionMode.Transition) button.PathList = new List<string> { path };
        else button.Path = path;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        return EngineHost.CreateUIObject(name, parent.transform);
    }

    internal static void RegisterPrefabs()
    {
        EngineHost.RegisterAsset(Dungeon + "PhotonManager", EngineHost.CreatePrefab("PhotonManager", typeof(PhotonView), typeof(PhotonManager)));
        EngineHost.RegisterAsset(Dungeon + "BossPhase/BossPhoton", EngineHost.CreatePrefab("BossPhoton", typeof(PhotonView), typeof(BossPhoton)));
        GameObject buffIcon = EngineHost.CreatePrefab("BuffIcon");
        Child(buffIcon, "Icon").AddComponent<Image>();
        EngineHost.RegisterAsset(Dungeon + "BossPhase/BuffIcon", buffIcon);
        GameObject chara = EngineHost.CreatePrefab("CharaLabel", typeof(RectTransform), typeof(CharaLabel));
        Battle.Wire(chara.GetComponent<CharaLabel>());
        chara.transform.Find("turnFrame").gameObject.AddComponent<Button>();
        Child(Child(chara, "CharaInfo"), "CharaImage").AddComponent<Image>().gameObject.AddComponent<ObjectShaker>();
        Child(chara.transform.Find("CharaInfo").gameObject, "CharaIcon");
        EngineHost.RegisterAsset(Dungeon + "BossPhase/CharaLabel", chara);
        GameObject enemy = EngineHost.CreatePrefab("EnemyLabel", typeof(RectTransform), typeof(EnemyLabel));
        Battle.Wire(enemy.GetComponent<EnemyLabel>());
        foreach (AffectHpDisp disp in new[] { chara, enemy }.Select(l => l.GetComponentInChildren<AffectHpDisp>(true)))
            foreach (string list in new[] { "damageNumList", "recoveryNumList" })
                EngineHost.SetField(disp, list, Enumerable.Range(0, 10).Select(i => Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero)).ToList());
        Child(enemy, "Empty");
        EngineHost.SetField(enemy.GetComponent<EnemyLabel>(), "enemyImage", enemy.transform.Find("iconButton").gameObject.AddComponent<Image>());
        EngineHost.RegisterAsset("Boss/b1", Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), Vector2.zero));
        EngineHost.RegisterAsset(Dungeon + "BossPhase/EnemyLabel", enemy);
        GameObject field = EngineHost.CreatePrefab("BattleObjectField", typeof(AutoDestroyMaterials));
        foreach (string part in new[] { "CharacterField", "DiceField", "OtherField", "EnemyField" }) Child(field, part);
        for (int i = 0; i < 4; i++) Child(field.transform.Find("CharacterField").gameObject, "Index:" + i);
        for (int i = 0; i < 4; i++) Child(field.transform.Find("DiceField").gameObject, "Dice" + i);
        GameObject dice = EngineHost.CreatePrefab("Dice", typeof(Animator));
        Child(dice, "dice_001").AddComponent<MeshRenderer>();
        Child(Child(dice, "joint1"), "joint2");
        EngineHost.RegisterAsset("Bossphase/Dice/Prefabs/Dice", dice);
        GameObject info = EngineHost.CreatePrefab("DiceInfoContent", typeof(RectTransform));
        GameObject diceBase = Child(info, "DiceBase");
        Child(diceBase, "DiceNumber").AddComponent<Image>();
        Child(diceBase, "ClapImage").AddComponent<Image>();
        Child(info, "DiceMessage").AddComponent<Text>();
        EngineHost.RegisterAsset(Dungeon + "BossPhase/DiceInfoContent", info);
        for (int i = 4; i < 4 + ConstantValue.BossPhase.EnemyMaxNum; i++) Child(field.transform.Find("EnemyField").gameObject, "Index:" + i);
        EngineHost.RegisterAsset("Prefabs/BattleObjectField", field);
        foreach (string effect in new[] { "Battle/Prefabs/hit-orange-2", "Battle/Prefabs/hit-yellow-2", "Battle/Prefabs/recoverAllEff", "Battle/Prefabs/recoverPoison",
            "Battle/Prefabs/selfDestructEffect", "Buff/Prefabs/Buff_AgilityUp", "Buff/Prefabs/Buff_AttackUp", "Buff/Prefabs/Buff_DefenseUp", "Buff/Prefabs/Buff_HPMaxUp",
            "Buff/Prefabs/Buff_Regenerate", "Buff/Prefabs/Debuff_Poison", "Buff/Prefabs/Debuff_paralysis" })
            EngineHost.RegisterAsset("Bossphase/" + effect, EngineHost.CreatePrefab(effect.Substring(effect.LastIndexOf('/') + 1), typeof(ParticleSystem)));
        EngineHost.RegisterAsset("Prefabs/StringPerform", EngineHost.CreatePrefab("StringPerform", typeof(RectTransform), typeof(StringPerform)));
        GameObject pull = EngineHost.CreatePrefab("PullLightning", typeof(PullEffectControl));
        EngineHost.SetField(pull.GetComponent<PullEffectControl>(), "target", Child(pull, "Fulcrum").transform);
        EngineHost.RegisterAsset("Bossphase/Pull/PullLightning", pull);
    }

    /// <summary>Connects single play offline as the release phase does, then builds and starts the boss phase.</summary>
    public static BossPhase Build(GameHarness game)
    {
        RegisterPrefabs();
        PhotonController photon = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        photon.SetOfflineMode(true);
        photon.SetRoomMaster(true);
        photon.Connect();
        Assert.True(game.RunUntil(() => photon.photonManager != null));
        DataContainer.Instance.dungeonMultiData.PlayerPIds = photon.GetPlayerPhotonIds();
        // What the release phase leaves: its transition object, and the quest type it started with.
        DataContainer.Instance.dungeonMultiData.ReleaseToBoss = new GameObject("ReleaseToBoss", typeof(ReleaseToBoss));
        DataContainer.Instance.questData.startQuestType = DataContainer.Instance.questData.questType;
        BossPhase phase = Screen(GameObject.FindWithTag("PanelRoot").transform);
        phase.gameObject.SetActive(true);
        return phase;
    }

    /// <summary>The boss phase screen's objects: under the panel root (inactive until started), or without a parent for a prefab.</summary>
    internal static BossPhase Screen(Transform parent)
    {
        GameObject root = parent == null ? EngineHost.CreatePrefab("BossPhase", typeof(RectTransform)) : EngineHost.CreateUIObject("BossPhase", parent);
        if (parent != null) root.SetActive(false);
        root.layer = LayerMask.NameToLayer("UI");
        root.tag = "BossPhaseBase";
        BossPhase phase = root.AddComponent<BossPhase>();
        BattleControl control = root.AddComponent<BattleControl>();
        BattleEffectControl effects = root.AddComponent<BattleEffectControl>();
        EngineHost.SetField(control, "turnOrderControl", Child(root, "TurnOrder").AddComponent<TurnOrderControl>());
        EngineHost.SetField(control, "battleEffectControl", effects);
        Child(root, "CharaHorizontal");
        Child(root, "EnemyHorizontal");
        DiceShoot shoot = Child(root, "DiceShootTrigger").AddComponent<DiceShoot>();
        EngineHost.SetField(shoot, "bossPhase", phase);
        EngineHost.SetField(shoot, "battleControl", control);
        EngineHost.SetField(shoot, "battleEffectControl", effects);
        EngineHost.SetField(shoot, "diceNumRatations", new Vector3[7]);
        EngineHost.SetField(shoot, "createDicePathList", "Bossphase/Dice/Prefabs/Dice");
        Battle.Wire(shoot);
        GameObject numbers = Child(shoot.transform.Find("rollCounter").gameObject, "Numbers");
        for (int i = 1; i <= 4; i++) Child(Child(numbers, "RollNumber" + i), "NextRollNumber" + i);
        foreach (Transform t in numbers.GetComponentsInChildren<Transform>(true)) if (t != numbers.transform) t.gameObject.AddComponent<Image>();
        BossPhaseGameOver gameOver = Child(root, "GameOver").AddComponent<BossPhaseGameOver>();
        EngineHost.SetField(gameOver, "battleEffectControl", effects);
        EngineHost.SetField(gameOver, "fireworkList", new List<GameObject> { EngineHost.CreatePrefab("Firework", typeof(ParticleSystem)) });
        EngineHost.SetField(phase, "bossPhaseGameOver", gameOver);
        Battle.Wire(phase);
        Transition(phase, "resultTransition", TransitionMode.Transition, ResultPath);
        Transition(phase, "continueTransition", TransitionMode.OpenPopup, ContinuePath);
        Transition(phase, "GiveupTransition", TransitionMode.Transition, QuestTopPath);
        return phase;
    }
}

/// <summary>The boss phase in single play: turns in agility order, the dice rolled and their actions applied, the quest won or lost.</summary>
public class BossPhaseTests
{
    /// <summary>The player pulls the dice down from the sling and lets go, as DiceShoot's drag events report it.</summary>
    internal static void Throw(BossPhase phase)
    {
        DiceShoot shoot = phase.transform.Find("DiceShootTrigger").GetComponent<DiceShoot>();
        EngineHost.SetMousePosition(new Vector3(0f, -2f, 0f));
        shoot.Drag();
        EngineHost.SetMousePosition(new Vector3(0f, -5f, 0f));
        shoot.Drag();
        shoot.EndDrag();
    }

    [Fact]
    public void HeroTurnRollsTheDiceAndAppliesTheirActions()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            BossPhase phase = BossScreen.Build(game);
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
            Assert.Equal(1, phase.nextChara);                      // the fastest hero first
            BattleControl control = phase.GetComponent<BattleControl>();

            phase.SetForceDiceNumberDebug(new[] { 3, 1 });          // attack up and attack
            Throw(phase);
            Assert.True(game.RunUntil(() => phase.nextChara == 2 && phase.userControls, 3000));   // the next hero's turn
            Assert.Equal(460, control.GetUnitCurrentHp(Battle.Boss));
            Assert.Contains(control.GetFieldData().unitBuffs[1].buffList, b => b.buffType == BattleControl.eBuffType.AttackUp && b.buffValue == 20);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>Heroes with 5 HP, and a boss that strikes first at them all.</summary>
    public static string LosingQuest { get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "battle", "quest_start_losing.json")); } }
}

/// <summary>A lost quest: continued for sapphires (PostQuestContinue), which revives the heroes, then given up, which posts a lost result.</summary>
public class QuestContinueTests
{
    private const string GiveupPath = "SamplePanels/Main/Quest/Popup/GiveupConfirmPopup";

    private static bool Exists(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name); }

    private static void RegisterPopups()
    {
        GameObject popup = EngineHost.CreatePrefab("ContinueCheckPopup", typeof(RectTransform), typeof(TransitionButton), typeof(ContinueCheckPopup));
        popup.GetComponent<TransitionButton>().TransitionMode = TransitionMode.ClosePopup;
        popup.GetComponent<TransitionButton>().ClosePopup = popup;
        Battle.Wire(popup.GetComponent<ContinueCheckPopup>());
        popup.GetComponentInChildren<Text>().text = "XX sapphires";
        GameObject yes = EngineHost.CreateUIObject("YesButton", EngineHost.CreateUIObject("Window", popup.transform).transform);
        EngineHost.CreateUIObject("GotoSappireEmptyGuide", yes.transform).AddComponent<TransitionButton>();
        EngineHost.CreateUIObject("GotoMaintenancePopup", yes.transform).AddComponent<TransitionButton>();
        TransitionButton no = EngineHost.CreateUIObject("NoButton", popup.transform).AddComponent<TransitionButton>();
        no.TransitionMode = TransitionMode.TransitionPopup;
        no.Path = GiveupPath;
        no.ClosePopup = popup;
        EngineHost.RegisterAsset(BossScreen.ContinuePath, popup);
        GameObject giveup = EngineHost.CreatePrefab("GiveupConfirmPopup", typeof(RectTransform), typeof(GiveupConfirmPopup));
        Battle.Wire(giveup.GetComponent<GiveupConfirmPopup>());
        EngineHost.RegisterAsset(GiveupPath, giveup);
    }

    [Fact]
    public void LostQuestIsContinuedWithSapphiresAndThenGivenUp()
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("quests/continue", "{}");
            game.SetAnswer("quests/result", "{\"rank_up\":0}");
            Battle.StartQuest(game, BossPhaseTests.LosingQuest);
            RegisterPopups();
            BossPhase phase = BossScreen.Build(game);
            BattleControl control = phase.GetComponent<BattleControl>();
            // The boss strikes first at all the heroes: the quest is lost and the continue popup opens.
            Assert.True(game.RunUntil(() => Exists("ContinueCheckPopup") && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal(BossPhase.ePhaseStatus.BossPhaseLost, phase.phaseStatus);

            UnityEngine.Object.FindObjectOfType<ContinueCheckPopup>().OnClickContinue();
            Assert.True(game.RunUntil(() => phase.phaseStatus == BossPhase.ePhaseStatus.None && !Exists("ContinueCheckPopup")));
            Assert.Equal(27, DataContainer.Instance.userData.Sapphire);
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(5, control.GetUnitCurrentHp(i)));

            // The heroes act, the boss beats them again; this time the player gives up.
            while (game.RunUntil(() => Exists("ContinueCheckPopup") || phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls) && !Exists("ContinueCheckPopup"))
            {
                phase.SetForceDiceNumberDebug(new[] { 1, 2 });
                BossPhaseTests.Throw(phase);
                EngineHost.RunFrames(2);
            }
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));
            UnityEngine.Object.FindObjectOfType<ContinueCheckPopup>().transform.Find("NoButton").GetComponent<TransitionButton>().DoTransition();
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<GiveupConfirmPopup>() != null && !TransitionManager.Instance.IsTransitioning));
            UnityEngine.Object.FindObjectOfType<GiveupConfirmPopup>().OnClickGiveUp();
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("QuestTop"))));

            GameServer.ReceivedPost result = game.Server.ReceivedPosts.Single(p => p.Path.StartsWith("quests/result"));
            Assert.Equal(("QC-0001", "0"), (result.Fields["code"], result.Fields["result"]));
            Assert.Single(game.Server.ReceivedPosts, p => p.Path.StartsWith("quests/continue") && p.Fields["qc"] == "QC-0001");
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
