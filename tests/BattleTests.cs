using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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
    [Fact]
    public void BoardIsMadeInTheOfflineRoomAndTouchedPanelsOpenUntilTheMoveToTheBoss()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            ReleaseScreen.RegisterPrefabs();
            ReleasePhaseController controller = ReleaseScreen.Screen();
            controller.gameObject.SetActive(true);

            Assert.True(game.RunUntil(() => controller.InitState == ReleasePhaseController.releasePhaseInitState.done));
            Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
            ReleasePhasePhoton board = UnityEngine.Object.FindObjectOfType<ReleasePhasePhoton>();
            Assert.Equal(49, board.panelArray.Cast<GameObject>().Count(p => p != null));
            Assert.Same(GameObject.FindWithTag("SubPanelRoot").transform, GameObject.Find("TigersEyeHorizontal").transform.parent);   // the front panel over the board

            // The timer waits for the start count; the event at the end of its clip starts it.
            CountDownTimer timer = UnityEngine.Object.FindObjectOfType<CountDownTimer>();
            float limit = timer.MasterTime;
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(limit, timer.MasterTime);
            ReleaseScreen.EndStartCount();
            EngineHost.RunSeconds(1.5f);
            Assert.InRange(timer.MasterTime, 1f, limit - 1f);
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
            Assert.Null(UnityEngine.Object.FindObjectOfType<ReleasePhaseStartCount>());
            Assert.Equal(8, DataContainer.Instance.dungeonMultiData.TigersEyeCount.Sum());
            Assert.True(DataContainer.Instance.questData.questResultParam.allTigersEysFlag);
            Assert.False(DataContainer.Instance.questData.questResultParam.perfectFlag);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    internal static void Touch(ReleasePhasePhoton board, int x, int y)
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
            BossScreen.RegisterResult();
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
            Battle.StartQuest(game, Battle.QuestStartJson.Replace("\"heal\": \"20\"", "\"heal\": \"0\""));   // heroes without healing power
            BossPhase phase = BossScreen.Build(game);
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
            Assert.Equal(1, phase.nextChara);                      // the fastest hero first
            BattleControl control = phase.GetComponent<BattleControl>();

            phase.SetForceDiceNumberDebug(new[] { 3, 1 });          // attack up and attack
            Throw(phase);
            Assert.True(game.RunUntil(() => phase.nextChara == 2 && phase.userControls, 3000));   // the next hero's turn
            Assert.Equal(460, control.GetUnitCurrentHp(Battle.Boss));
            Assert.Contains(control.GetFieldData().unitBuffs[1].buffList, b => b.buffType == BattleControl.eBuffType.AttackUp && b.buffValue == 20);

            // Hero 2 heals for 0 and attacks: its label pops up the recovery digit 0, and the battle goes on.
            AffectHpDisp popup = CharaLabel.GetCharaLabel(2).GetComponentInChildren<AffectHpDisp>(true);
            Sprite zero = ((List<Sprite>)typeof(AffectHpDisp).GetField("recoveryNumList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup))[0];
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls));
            phase.SetForceDiceNumberDebug(new[] { 2, 1 });
            Throw(phase);
            Assert.True(game.RunUntil(() => popup.GetComponentsInChildren<Image>().Select(i => i.sprite).SequenceEqual(new[] { zero }), 3000));
            Assert.True(game.RunUntil(() => control.GetUnitCurrentHp(Battle.Boss) == 420 && phase.nextChara == Battle.Boss, 3000));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void ParalysedBossLosesItsTurnAndOnlyWhatItCastCountsDown()
    {
        using (GameHarness game = new GameHarness())
        {
            // Face 5 paralyses the boss for 2 turns here; on each of its turns the boss raises its own attack (2 turns).
            Battle.StartQuest(game, Battle.QuestStartJson.Replace("\"action_type_id\": \"31\"", "\"action_type_id\": \"26\"").Replace("\"condition_rate\": \"50\"", "\"condition_rate\": \"100\"")
                .Replace("\"action_type_id\": \"25\",\n        \"battle_action_type_id\"", "\"action_type_id\": \"9\",\n        \"battle_action_type_id\""));
            BossPhase phase = BossScreen.Build(game);
            BattleControl control = phase.GetComponent<BattleControl>();
            DiceShoot shoot = phase.transform.Find("DiceShootTrigger").GetComponent<DiceShoot>();
            Action<int, int[]> turn = (hero, dice) =>
            {
                Assert.True(game.RunUntil(() => phase.nextChara == hero && phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls && shoot.IsDiceEnable, 5000));
                if (dice == null) return;
                phase.SetForceDiceNumberDebug(dice);
                Throw(phase);
            };
            Func<int, BattleControl.FieldData.UnitState.BuffsInfo> attackUp = unit => control.GetFieldData().unitBuffs[unit].buffList.SingleOrDefault(b => b.buffType == BattleControl.eBuffType.AttackUp);

            // Round one: heroes 1 and 2 attack, the boss raises its attack, hero 0 raises its attack, hero 3 attacks.
            turn(1, new[] { 1, 2 });
            turn(2, new[] { 1, 2 });
            turn(0, new[] { 3, 2 });
            Assert.Equal(2, attackUp(Battle.Boss).stayTurn);
            turn(3, new[] { 1, 2 });
            // Round two: hero 1 paralyses the boss, hero 2 attacks, the boss loses its turn; then it is hero 0's turn.
            turn(1, new[] { 5, 2 });
            turn(2, new[] { 1, 2 });
            turn(0, null);
            Assert.Contains(BattleControl.eBuffType.Paralysis, Battle.Debuffs(control, Battle.Boss));

            // The boss's turns counted its own attack up off; hero 0's has lost one turn only, at hero 0's own turn.
            Assert.Null(attackUp(Battle.Boss));
            Assert.Equal(1, attackUp(0).stayTurn);
            int bossHp = control.GetUnitCurrentHp(Battle.Boss);
            turn(0, new[] { 1, 2 });                                  // so hero 0 still hits with it: 40 + 20
            Assert.True(game.RunUntil(() => control.GetUnitCurrentHp(Battle.Boss) < bossHp, 3000));
            Assert.Equal(bossHp - 60, control.GetUnitCurrentHp(Battle.Boss));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    private static void Click(Component button) { button.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)); }

    private static T Opened<T>(GameHarness game) where T : Component
    {
        Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null && !TransitionManager.Instance.IsTransitioning));
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>The hero's turn frame (its skill button, wired as the prefab does) opens the skill popup, a slot's button the confirm popup, whose
    /// execute button uses the skill. Answers the slots the skill popup showed.</summary>
    private static string[] UseSkill(GameHarness game, int hero, string slot, BossPhase.eBossPhaseSkill skill)
    {
        CharaLabel label = CharaLabel.GetCharaLabel(hero);
        Button frame = label.transform.Find("turnFrame").GetComponent<Button>();
        frame.onClick.AddListener(label.OnClickIcon);
        Click(frame);
        SkillOugiPopup popup = Opened<SkillOugiPopup>(game);
        Button button = popup.transform.Find(slot).GetComponent<Button>();
        Assert.True(button.interactable);
        button.onClick.AddListener(() => popup.OnClickSkillOugiButton((int)skill));
        string[] shown = new[] { "Skill1", "Skill2", "Ougi" }.Where(s => popup.transform.Find(s).gameObject.activeSelf).ToArray();
        Click(button);
        SkillConfirmPopup confirm = Opened<SkillConfirmPopup>(game);   // the skill setting asks first
        Button execute = confirm.transform.Find("ExecuteButton").GetComponent<Button>();
        execute.onClick.AddListener(confirm.OnClickExecuteButton);
        Click(execute);
        return shown;
    }

    [Fact]
    public void HeroesUseASkillAndTheOugiThroughThePopupsAndTheCutIns()
    {
        using (GameHarness game = new GameHarness())
        {
            Battle.StartQuest(game);
            BossScreen.RegisterSkillPrefabs();
            BossPhase phase = BossScreen.Build(game);
            Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
            BattleControl control = phase.GetComponent<BattleControl>();

            Assert.Equal(new[] { "Skill1" }, UseSkill(game, 1, "Skill1", BossPhase.eBossPhaseSkill.Skill1));   // hero 1 has one skill

            // The cut-in plays (a touch ends it once its first 3 seconds are over), then the skill hits: attack 40 x 2.0.
            CutInControl cutIn = Opened<CutInControl>(game);
            Assert.True(game.RunUntil(() => cutIn.IsCutInPlaying));
            Assert.Equal("Rush", ((Text)typeof(CutInControl).GetField("skillNameText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(cutIn)).text);
            Button background = cutIn.transform.Find("Background").GetComponent<Button>();
            background.onClick.AddListener(background.GetComponent<CutInSkipCtrl>().TouchCutIn);
            Click(background);
            Assert.True(game.RunUntil(() => control.GetUnitCurrentHp(Battle.Boss) < 500));
            Assert.Equal(420, control.GetUnitCurrentHp(Battle.Boss));
            Assert.True(control.charaStatuses[1].skillUsed[0]);
            EngineHost.RunSeconds(1.5f);                             // the skill's sync, then its end

            // The skill leaves the hero its turn: its dice come next.
            Assert.Null(UnityEngine.Object.FindObjectOfType<CutInControl>());
            Assert.Equal(1, phase.nextChara);
            phase.SetForceDiceNumberDebug(new[] { 1, 2 });
            Throw(phase);
            Assert.True(game.RunUntil(() => phase.nextChara == 2 && phase.userControls, 3000));
            Assert.Equal(380, control.GetUnitCurrentHp(Battle.Boss));

            // Hero 2 plays its ougi (the third skill): the mastery cut-in plays out, then attack 40 x 3.0.
            Assert.Equal(new[] { "Skill1", "Skill2", "Ougi" }, UseSkill(game, 2, "Ougi", BossPhase.eBossPhaseSkill.Ougi));
            CutInControl mastery = Opened<CutInControl>(game);
            Assert.Equal("Finale", ((Text)typeof(CutInControl).GetField("masteryNameText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mastery)).text);
            Image frame = mastery.transform.Find("masteryFrameObject").GetComponent<Image>();
            Assert.True(game.RunUntil(() => frame.sprite?.name == "SecondFrame"));   // its frames turn, then the last one blinks
            Assert.True(game.RunUntil(() => mastery.transform.Find("masteryFrameBlinkAnim").GetComponent<Animation>().isPlaying));
            Assert.True(game.RunUntil(() => control.GetUnitCurrentHp(Battle.Boss) < 380));
            Assert.Equal(260, control.GetUnitCurrentHp(Battle.Boss));
            Assert.True(control.charaStatuses[2].skillUsed[2]);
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

    internal static void RegisterPopups()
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
        UnityEditor.Events.UnityEventTools.AddPersistentListener(no.gameObject.AddComponent<Button>().onClick, no.DoTransition);
        EngineHost.RegisterAsset(BossScreen.ContinuePath, popup);
        GameObject giveup = EngineHost.CreatePrefab("GiveupConfirmPopup", typeof(RectTransform), typeof(GiveupConfirmPopup));
        Battle.Wire(giveup.GetComponent<GiveupConfirmPopup>());
        foreach (string back in new[] { "notGiveupTransitionHost", "notGiveupTransitionSinglePlay" })   // "no": back to the continue choice
        {
            TransitionButton transition = giveup.transform.Find(back).GetComponent<TransitionButton>();
            transition.TransitionMode = TransitionMode.TransitionPopup;
            transition.Path = BossScreen.ContinuePath;
            transition.ClosePopup = giveup;
        }
        UnityEditor.Events.UnityEventTools.AddPersistentListener(EngineHost.CreateUIObject("NotGiveupButton", giveup.transform).AddComponent<Button>().onClick, giveup.GetComponent<GiveupConfirmPopup>().OnClickNotGiveup);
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
