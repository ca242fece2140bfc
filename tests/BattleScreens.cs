/*
 * Builds the game state and the screens the battle tests run against. Battle logs a player in and
 * starts a quest with the answers registered on the harness, then offers helpers that apply one
 * action to a rules object, fill a component's empty serialized fields with child objects, and
 * read a unit's debuffs. BossScreen and ReleaseScreen register each prefab under the Resources
 * path the game loads it from, then assemble a phase screen under the tagged panel root, with
 * private fields set by reflection. StartQuest must run first so DataContainer holds the quest
 * data, and the prefabs must be registered before a screen is activated. Screens are built
 * inactive, so every field is set before their Awake runs.
 */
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
    /// <summary>
    /// The boss's index in GetUnitCurrentHp and in the unitBuffs and unitDebuffs lists; it matches
    /// the enemy slots in RegisterPrefabs, which are numbered from 4.
    /// </summary>
    public const int Boss = 4;   // unit index of the one boss: heroes are 0..3

    /// <summary>
    /// The file is read again on each access, so a caller can Replace fields in the returned string
    /// without changing what any other test gets.
    /// </summary>
    public static string QuestStartJson { get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "battle", "quest_start.json")); } }

    /// <summary>Boots a returning player and starts stage 2 through ServerRequest.PostSingleQuestStart.</summary>
    public static void StartQuest(GameHarness game, string questStart = null)
    {
        // Registered before Boot so the quest start request made below receives it; a null
        // questStart falls back to the file's contents.
        game.SetAnswer("quests/start", questStart ?? QuestStartJson);
        // Written before Boot so the booted game finds a saved uid, with Tutorial at -1.
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        // Later steps use DataContainer.Instance directly, so login must have produced both the
        // container and an access token before going on.
        Assert.True(game.RunUntil(() => DataContainer.Instance != null && !string.IsNullOrEmpty(DataContainer.Instance.userData.AccessToken)));

        // The callbacks set these flags; RunUntil returns whether its condition came true, and the
        // Assert fails the test if it did not.
        bool started = false, userData = false;
        ServerRequest request = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        request.GetUserData(() => userData = true, e => Assert.Fail("user data failed " + e));   // as the home screen loads it
        Assert.True(game.RunUntil(() => userData));
        // Screen later copies this value into startQuestType, so the boss phase sees a single-play
        // quest.
        DataContainer.Instance.questData.questType = eQuestType.single;
        // The answer registered under quests/start above is what this request receives.
        request.PostSingleQuestStart(2, "", 0, 1, () => started = true, e => Assert.Fail("quest start failed " + e));
        Assert.True(game.RunUntil(() => started));
    }

    /// <summary>The battle's rule holders as the boss phase prefab carries them, without its screen.</summary>
    public static BattleControl Rules()
    {
        // Left inactive and never activated, so BossPhase and BattleControl run no Awake or Start;
        // only the rule methods the tests call run.
        GameObject go = new GameObject("BossPhase");
        go.SetActive(false);
        BossPhase phase = go.AddComponent<BossPhase>();
        BattleControl control = go.AddComponent<BattleControl>();
        // SetField writes a private field by name, as the prefab's inspector would; the turn order
        // component sits on the same object here.
        EngineHost.SetField(control, "turnOrderControl", go.AddComponent<TurnOrderControl>());
        EngineHost.SetField(phase, "battleControl", control);
        // Called by hand because the object never becomes active; the tests call Rules only after
        // StartQuest.
        control.InitialData(phase);
        return control;
    }

    /// <summary>One action as BossPhase/BossPhoton apply it: the buffs first, then the field data.</summary>
    public static void Act(BattleControl control, int unit, int[] dice, bool[] critical = null)
    {
        // Critical defaults to all false, one entry per die, and to an empty array when dice is
        // null, as the tests pass it for the boss.
        BattleControl.TurnActionData turn = control.GetTurnAffect(unit, dice, 0, critical ?? new bool[dice == null ? 0 : dice.Length]);
        // The turn's buffs enter the field data before the damage is applied, so face 6's attack
        // up already counts: 40 x 1.5 = 60, and 500 - 60 leaves the boss at 440.
        control.ConvertInputToFieldDataBuff(turn.buffStatusInfo);
        control.AffectFieldData(turn);
    }

    /// <summary>What a prefab's inspector sets: every empty serialized GameObject, Text, Image, Button ... field gets a child object of its own.</summary>
    public static T Wire<T>(T component) where T : Component
    {
        // DeclaredOnly returns only the fields each level declares, so the loop walks every class
        // from the concrete type up to MonoBehaviour to reach private fields of base classes too.
        for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // The same rule Unity serializes by: public or marked SerializeField, and not
                // marked NonSerialized.
                bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false);
                // Assigned fields are kept, so anything set beforehand with SetField survives. The
                // cast makes the comparison use Unity's null check, and values that are not Unity
                // objects, such as lists, come out null and then match none of the branches.
                if (!serialized || f.GetValue(component) as UnityEngine.Object != null) continue;
                // UI covers any type in the UnityEngine.UI or TMPro namespaces, plus the project's
                // two button types.
                bool ui = f.FieldType.Namespace == "UnityEngine.UI" || f.FieldType.Namespace == "TMPro" || f.FieldType == typeof(DrataniaButton) || f.FieldType == typeof(TransitionButton);
                // These part types carry serialized fields of their own, so their new component is
                // wired recursively below.
                bool part = f.FieldType == typeof(Animation) || f.FieldType == typeof(RollCounter) || f.FieldType == typeof(AffectHpDisp) || f.FieldType == typeof(DiceInfoControl);
                // Each child is named after its field, which is why later code can Find children
                // such as "turnFrame", "rollCounter" or "nextButton".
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

    /// <summary>
    /// Buff types in list order, as a new list, so later changes to the unit's buffs do not alter
    /// it.
    /// </summary>
    public static List<BattleControl.eBuffType> Debuffs(BattleControl control, int unit)
    {
        return control.GetFieldData().unitDebuffs[unit].buffList.Select(b => b.buffType).ToList();
    }
}

/// <summary>The boss phase screen as its prefab holds it, in the single-play room the release phase left.</summary>
internal static class BossScreen
{
    /// <summary>
    /// Ends in a slash so the paths below can append names to it.
    /// </summary>
    public const string Dungeon = "SamplePanels/Main/Quest/Window/Dungeon/";
    public const string ResultPath = "SamplePanels/Main/Quest/Window/Result";
    public const string ContinuePath = "SamplePanels/Main/Quest/Popup/ContinueCheckPopup";
    public const string QuestTopPath = "SamplePanels/Main/Quest/Window/QuestTop";
    public const string DiceInfoPopupPath = Dungeon + "BossPhase/DiceInfoPopup";
    public const string FriendRequestPath = Dungeon + "FriendRequest";
    public const string FriendConfirmPath = Dungeon + "FriendConfirm";

    /// <summary>A TransitionButton of the prefab with the path its inspector gives.</summary>
    private static void Transition(Component owner, string field, TransitionMode mode, params string[] paths)
    {
        // Reads a non-public instance field by name; it relies on Battle.Wire having already
        // created the TransitionButton there.
        TransitionButton button = (TransitionButton)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
        button.TransitionMode = mode;
        // Transition mode opens every listed path together (the header panel with the result
        // screen); the popup modes use the first path only.
        if (mode == TransitionMode.Transition) button.PathList = new List<string>(paths);
        else button.Path = paths[0];
    }

    private static GameObject Child(GameObject parent, string name)
    {
        return EngineHost.CreateUIObject(name, parent.transform);
    }

    public static void RegisterPrefabs()
    {
        // ReleaseScreen registers a PhotonManager under this same path.
        EngineHost.RegisterAsset(Dungeon + "PhotonManager", EngineHost.CreatePrefab("PhotonManager", typeof(PhotonView), typeof(PhotonManager)));
        EngineHost.RegisterAsset(Dungeon + "BossPhase/BossPhoton", EngineHost.CreatePrefab("BossPhoton", typeof(PhotonView), typeof(BossPhoton)));
        GameObject buffIcon = EngineHost.CreatePrefab("BuffIcon");
        Child(buffIcon, "Icon").AddComponent<Image>();
        EngineHost.RegisterAsset(Dungeon + "BossPhase/BuffIcon", buffIcon);
        GameObject chara = EngineHost.CreatePrefab("CharaLabel", typeof(RectTransform), typeof(CharaLabel));
        // Wire creates the turnFrame, CharaInfo and transitionButton children that the next lines
        // look up.
        Battle.Wire(chara.GetComponent<CharaLabel>());
        chara.transform.Find("turnFrame").gameObject.AddComponent<Button>();
        Child(Child(chara, "CharaInfo"), "CharaImage").AddComponent<Image>().gameObject.AddComponent<ObjectShaker>();
        Child(chara.transform.Find("CharaInfo").gameObject, "CharaIcon");
        // The TransitionButton exists because Wire filled this field through its UI branch.
        TransitionButton skill = chara.transform.Find("transitionButton").GetComponent<TransitionButton>();   // the skill popup it opens
        skill.TransitionMode = TransitionMode.OpenPopup;
        skill.Path = SkillPopupPath;
        EngineHost.RegisterAsset(Dungeon + "BossPhase/CharaLabel", chara);
        GameObject enemy = EngineHost.CreatePrefab("EnemyLabel", typeof(RectTransform), typeof(EnemyLabel));
        Battle.Wire(enemy.GetComponent<EnemyLabel>());
        // Each label's hit-point display gets ten digit sprites per list, indexed by digit; a test
        // reads recoveryNumList[0] as the zero. The true argument also finds the display while it
        // is inactive.
        foreach (AffectHpDisp disp in new[] { chara, enemy }.Select(l => l.GetComponentInChildren<AffectHpDisp>(true)))
            foreach (string list in new[] { "damageNumList", "recoveryNumList" })
                EngineHost.SetField(disp, list, Enumerable.Range(0, 10).Select(i => Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero)).ToList());
        Child(enemy, "Empty");
        // The iconButton child was made by Wire; its new Image becomes the enemy's image.
        EngineHost.SetField(enemy.GetComponent<EnemyLabel>(), "enemyImage", enemy.transform.Find("iconButton").gameObject.AddComponent<Image>());
        EngineHost.RegisterAsset("Boss/b1", Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), Vector2.zero));
        EngineHost.RegisterAsset(Dungeon + "BossPhase/EnemyLabel", enemy);
        // The battle field has four areas; the loops below add four character slots named Index:0
        // to Index:3 and four dice slots named Dice0 to Dice3.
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
        // Enemy slots continue the numbering from 4 up to 4 + EnemyMaxNum - 1, so a unit index
        // maps straight to a slot name: the boss is Index:4.
        for (int i = 4; i < 4 + ConstantValue.BossPhase.EnemyMaxNum; i++) Child(field.transform.Find("EnemyField").gameObject, "Index:" + i);
        EngineHost.RegisterAsset("Prefabs/BattleObjectField", field);
        // Each effect is registered under "Bossphase/" plus its path and named after the last
        // segment: "Battle/Prefabs/hit-orange-2" becomes a prefab called hit-orange-2.
        foreach (string effect in new[] { "Battle/Prefabs/hit-orange-2", "Battle/Prefabs/hit-yellow-2", "Battle/Prefabs/recoverAllEff", "Battle/Prefabs/recoverPoison",
            "Battle/Prefabs/selfDestructEffect", "Buff/Prefabs/Buff_AgilityUp", "Buff/Prefabs/Buff_AttackUp", "Buff/Prefabs/Buff_DefenseUp", "Buff/Prefabs/Buff_HPMaxUp",
            "Buff/Prefabs/Buff_Regenerate", "Buff/Prefabs/Debuff_Poison", "Buff/Prefabs/Debuff_paralysis" })
            EngineHost.RegisterAsset("Bossphase/" + effect, EngineHost.CreatePrefab(effect.Substring(effect.LastIndexOf('/') + 1), typeof(ParticleSystem)));
        EngineHost.RegisterAsset("Prefabs/StringPerform", EngineHost.CreatePrefab("StringPerform", typeof(RectTransform), typeof(StringPerform)));
        GameObject pull = EngineHost.CreatePrefab("PullLightning", typeof(PullEffectControl));
        // The pull effect's target is a Fulcrum child of its own prefab.
        EngineHost.SetField(pull.GetComponent<PullEffectControl>(), "target", Child(pull, "Fulcrum").transform);
        EngineHost.RegisterAsset("Bossphase/Pull/PullLightning", pull);
    }

    /// <summary>
    /// A const, so its use in RegisterPrefabs above compiles regardless of where it is declared.
    /// </summary>
    public const string SkillPopupPath = Dungeon + "BossPhase/SkillOugiPopup";
    public const string SkillConfirmPath = Dungeon + "BossPhase/CharaSkillConfirmPopup";

    /// <summary>The skill popup with its confirm popup, and the cut-in the skill plays (with RegisterPrefabs).</summary>
    public static void RegisterSkillPrefabs()
    {
        // The popup carries a TransitionButton in ClosePopup mode aimed at itself, so it can close
        // itself.
        GameObject popup = EngineHost.CreatePrefab("SkillOugiPopup", typeof(RectTransform), typeof(TransitionButton), typeof(SkillOugiPopup));
        popup.GetComponent<TransitionButton>().TransitionMode = TransitionMode.ClosePopup;
        popup.GetComponent<TransitionButton>().ClosePopup = popup;
        TransitionButton confirm = Child(popup, "TransitionConfirm").AddComponent<TransitionButton>();
        confirm.TransitionMode = TransitionMode.OpenPopup;
        confirm.Path = SkillConfirmPath;
        // The three arrays below follow this order index by index, so index 2 is the ougi,
        // matching skillUsed[2] in the tests.
        string[] slots = { "Skill1", "Skill2", "Ougi" };
        EngineHost.SetField(popup.GetComponent<SkillOugiPopup>(), "SkillOugiObj", slots.Select(s => Child(popup, s)).ToArray());
        EngineHost.SetField(popup.GetComponent<SkillOugiPopup>(), "SkillOugiButton", slots.Select(s => popup.transform.Find(s).gameObject.AddComponent<Button>()).ToArray());
        EngineHost.SetField(popup.GetComponent<SkillOugiPopup>(), "SkillOugiText", slots.Select(s => Child(popup.transform.Find(s).gameObject, "Text").AddComponent<Text>()).ToArray());
        EngineHost.RegisterAsset(SkillPopupPath, popup);
        GameObject confirmPopup = EngineHost.CreatePrefab("CharaSkillConfirmPopup", typeof(RectTransform), typeof(TransitionButton), typeof(SkillConfirmPopup));
        confirmPopup.GetComponent<TransitionButton>().TransitionMode = TransitionMode.ClosePopup;
        confirmPopup.GetComponent<TransitionButton>().ClosePopup = confirmPopup;
        Battle.Wire(confirmPopup.GetComponent<SkillConfirmPopup>());
        Child(confirmPopup, "ExecuteButton").AddComponent<Button>();
        EngineHost.RegisterAsset(SkillConfirmPath, confirmPopup);
        GameObject cutIn = EngineHost.CreatePrefab("CutInDisp", typeof(RectTransform), typeof(CutInControl));
        CutInControl control = cutIn.GetComponent<CutInControl>();
        GameObject background = Child(cutIn, "Background");   // the skill cut-in's background, touched to skip it
        background.AddComponent<CutInSkipCtrl>();
        background.AddComponent<Button>();
        // Set before Wire(control) on the next lines, so Wire keeps this background instead of
        // making a fresh child.
        EngineHost.SetField(control, "backgroundObject", background);
        EngineHost.SetField(control, "masteryCutinText", Battle.Wire(Child(cutIn, "MasteryCutinText").AddComponent<MasteryCutinText>()));
        Battle.Wire(control);
        // The second frame is named so a test can see the frame image change.
        Sprite[] frames = { Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero), Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero) };
        frames[1].name = "SecondFrame";
        foreach (string kind in new[] { "", "mastery" })
        {
            // Maps a base field name to its field for this kind: unchanged for the plain cut-in,
            // prefixed and capitalized for mastery, so "frameObject" becomes "masteryFrameObject".
            // The values read are the GameObjects Wire created.
            Func<string, GameObject> part = name => (GameObject)typeof(CutInControl).GetField(kind == "" ? name : kind + char.ToUpper(name[0]) + name.Substring(1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
            GameObject images = Child(part("backgroundObject"), "Images");
            foreach (string image in new[] { "bgImage1", "bgImage2" }) Child(images, image).AddComponent<Image>();
            foreach (string animated in new[] { "backgroundObject", "characterObject" }) part(animated).AddComponent<Animation>();
            foreach (string imaged in new[] { "frameObject", "maskObject" }) part(imaged).AddComponent<Image>();
            Child(part("characterObject"), "CharaImage").AddComponent<Image>();
            // For the plain kind the fields are "frameImages" and "maskImages", for mastery
            // "masteryFrameImages" and "masteryMaskImages"; both get the same two frames.
            foreach (string list in new[] { "FrameImages", "MaskImages" }) EngineHost.SetField(control, kind == "" ? char.ToLower(list[0]) + list.Substring(1) : kind + list, frames);
            EngineHost.SetField(control, kind == "" ? "frameTime" : "masteryFrameTime", 0.1f);
        }
        // The masteryCutInObject child was created by Wire(control).
        cutIn.transform.Find("masteryCutInObject").gameObject.AddComponent<Animation>();
        EngineHost.RegisterAsset("BossPhase/CutIn/MateryCutInEffect", EngineHost.CreatePrefab("MateryCutInEffect", typeof(ParticleSystem)));
        EngineHost.RegisterAsset(Dungeon + "BossPhase/CutInDisp", cutIn);
    }

    /// <summary>The result screen (GetResultData, DispResult, SwitchFriendRequest on its TransitionButton) and the header panel opened with it, which its chain updates.</summary>
    public static void RegisterResult()
    {
        // Registered first because the result transition opens HeaderPanel.Path together with the
        // result screen.
        HeaderPanel.Register();
        GameObject result = EngineHost.CreatePrefab("Result", typeof(GetResultData), typeof(DispResult), typeof(TransitionButton), typeof(SwitchFriendRequest));
        // Wire creates the rewardChara, rewardItem and nextButton children used below.
        DispResult disp = Battle.Wire(result.GetComponent<DispResult>());
        foreach (string reward in new[] { "rewardChara", "rewardItem" })
            EngineHost.CreateUIObject("IconImage", result.transform.Find(reward)).AddComponent<Image>();
        // The next button's inspector entry, and the friend screens of a single quest it leads to.
        UnityEditor.Events.UnityEventTools.AddPersistentListener(result.transform.Find("nextButton").GetComponent<Button>().onClick, disp.OnClosing);
        // Each list opens the header panel together with the friend screen.
        result.GetComponent<SwitchFriendRequest>().friendRequestPath = new List<string> { HeaderPanel.Path, FriendRequestPath };
        result.GetComponent<SwitchFriendRequest>().friendConfirmPath = new List<string> { HeaderPanel.Path, FriendConfirmPath };
        EngineHost.RegisterAsset(ResultPath, result);
    }

    /// <summary>Connects single play offline as the release phase does, then builds and starts the boss phase.</summary>
    public static BossPhase Build(GameHarness game)
    {
        // Registered here, so callers only add RegisterSkillPrefabs or RegisterResult themselves.
        RegisterPrefabs();
        PhotonController photon = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        // Offline mode and the master role are set before Connect.
        photon.SetOfflineMode(true);
        photon.SetRoomMaster(true);
        photon.Connect();
        // Waits until the controller holds its PhotonManager.
        Assert.True(game.RunUntil(() => photon.photonManager != null));
        // The player ids are copied only once the connection has been made.
        DataContainer.Instance.dungeonMultiData.PlayerPIds = photon.GetPlayerPhotonIds();
        return Screen();
    }

    /// <summary>The boss phase screen started in the room the release phase left (RegisterPrefabs first).</summary>
    public static BossPhase Screen()
    {
        // What the release phase leaves: its transition object, and the quest type it started with.
        DataContainer.Instance.dungeonMultiData.ReleaseToBoss = new GameObject("ReleaseToBoss", typeof(ReleaseToBoss));
        // Copies the single quest type StartQuest set.
        DataContainer.Instance.questData.startQuestType = DataContainer.Instance.questData.questType;
        // The screen is built inactive, then activated only after all its wiring.
        BossPhase phase = Screen(GameObject.FindWithTag("PanelRoot").transform);
        phase.gameObject.SetActive(true);
        return phase;
    }

    /// <summary>The boss phase screen as its prefab holds it: under a parent (inactive), or without one as a prefab.</summary>
    public static BossPhase Screen(Transform parent)
    {
        // Without a parent the screen is built as a prefab; with one, as a child of it.
        GameObject root = parent == null ? EngineHost.CreatePrefab("BossPhase", typeof(RectTransform)) : EngineHost.CreateUIObject("BossPhase", parent);
        if (parent != null) root.SetActive(false);
        root.layer = LayerMask.NameToLayer("UI");   // the transition puts a UI-layer panel under the panel root
        // The debug tools find the boss phase by this tag.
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
        // Seven entries, each Vector3.zero.
        EngineHost.SetField(shoot, "diceNumRatations", new Vector3[7]);
        EngineHost.SetField(shoot, "limitSecond", 20f);   // a multiplayer turn's time to throw
        EngineHost.SetField(shoot, "createDicePathList", "Bossphase/Dice/Prefabs/Dice");
        // Runs after the explicit SetFields, so those stay and only the remaining fields get
        // children; rollCounter is a RollCounter, wired recursively.
        Battle.Wire(shoot);
        // RollNumber1 to RollNumber4 each hold a NextRollNumber child; every transform under
        // Numbers except Numbers itself then gets an Image, eight in all.
        GameObject numbers = Child(shoot.transform.Find("rollCounter").gameObject, "Numbers");
        for (int i = 1; i <= 4; i++) Child(Child(numbers, "RollNumber" + i), "NextRollNumber" + i);
        foreach (Transform t in numbers.GetComponentsInChildren<Transform>(true)) if (t != numbers.transform) t.gameObject.AddComponent<Image>();
        BossPhaseGameOver gameOver = Child(root, "GameOver").AddComponent<BossPhaseGameOver>();
        EngineHost.SetField(gameOver, "battleEffectControl", effects);
        EngineHost.SetField(gameOver, "fireworkList", new List<GameObject> { EngineHost.CreatePrefab("Firework", typeof(ParticleSystem)) });
        // Set before Wire(phase) so the game-over component is kept.
        EngineHost.SetField(phase, "bossPhaseGameOver", gameOver);
        Battle.Wire(phase);
        // These read fields that Wire(phase) has just created, so they must come after it.
        Transition(phase, "resultTransition", TransitionMode.Transition, HeaderPanel.Path, ResultPath);
        Transition(phase, "continueTransition", TransitionMode.OpenPopup, ContinuePath);
        Transition(phase, "GiveupTransition", TransitionMode.Transition, QuestTopPath);
        Transition(phase, "diceIntoPouup", TransitionMode.OpenPopup, DiceInfoPopupPath);
        // Wire made diceIntoPouup a child of that name; the button calls OnClickDiceInfo(true).
        phase.transform.Find("diceIntoPouup").gameObject.AddComponent<Button>().onClick.AddListener(() => phase.OnClickDiceInfo(true));   // the dice info button
        return phase;
    }
}

/// <summary>The release phase screen and its networked prefabs, as the project's Resources folders hold them.</summary>
internal static class ReleaseScreen
{
    /// <summary>
    /// The same prefix as BossScreen.Dungeon.
    /// </summary>
    private const string Dungeon = "SamplePanels/Main/Quest/Window/Dungeon/";

    /// <summary>
    /// A UI child with the given components added in order.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = EngineHost.CreateUIObject(name, parent.transform);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>The networked prefabs of the release phase, as the project's Resources folders hold them.</summary>
    public static void RegisterPrefabs()
    {
        EngineHost.RegisterAsset(Dungeon + "PhotonManager", EngineHost.CreatePrefab("PhotonManager", typeof(PhotonView), typeof(PhotonManager)));
        GameObject panel = EngineHost.CreatePrefab("MineSweeperPanel", typeof(MineSweeperPanel));
        foreach (string field in new[] { "panelSprite", "panelReverseSprite", "numberSprite" })
            EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), field, Child(panel, field, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
        // Nine entries, each null.
        EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), "numberImages", new Sprite[9]);
        foreach (string field in new[] { "flagSprite", "mineSprite", "closeSprite" })   // the panel's faces, named for the tests
        {
            Sprite face = Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero);
            face.name = field;
            EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), field, face);
        }
        // Points at the same SpriteRenderer as numberSprite.
        EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), "tigersEyeSprite", panel.transform.Find("numberSprite").GetComponent<SpriteRenderer>());
        foreach (string field in new[] { "tigersEyeObject", "tigersEyeEffect", "itemEffect" })
            EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), field, Child(panel, field));
        // The panel root's own Animation; the next line adds a child also called MineSweeperPanel
        // with an Animation of its own.
        EngineHost.SetField(panel.GetComponent<MineSweeperPanel>(), "panelOpenAnim", panel.AddComponent<Animation>());
        Child(panel, "MineSweeperPanel", typeof(Animation));
        GameObject board = EngineHost.CreatePrefab("MineSweeper", typeof(PhotonView), typeof(ReleasePhasePhoton));
        // The board builds its panels from this prefab; the release test counts 49 of them.
        EngineHost.SetField(board.GetComponent<ReleasePhasePhoton>(), "panelPrefab", panel);
        EngineHost.RegisterAsset("Prefabs/MineSweeper", board);
        GameObject timer = EngineHost.CreatePrefab("CountDownTimer", typeof(PhotonView), typeof(CountDownTimer));
        foreach (string field in new[] { "timerBGLeft", "timerBGRight", "timerImageLeft", "timerImageRight" })
            EngineHost.SetField(timer.GetComponent<CountDownTimer>(), field, Child(timer, field, typeof(Image)).GetComponent<Image>());
        EngineHost.RegisterAsset("Prefabs/ReleasePhase/CountDownTimer", timer);
        EngineHost.RegisterAsset("Prefabs/ReleasePhaseStartCount", EngineHost.CreatePrefab("ReleasePhaseStartCount", typeof(PhotonView), typeof(ReleasePhaseStartCount)));
        GameObject homing = EngineHost.CreatePrefab("TigersEyeHomingEffectStarter", typeof(HomingStarter));
        GameObject effect = EngineHost.CreatePrefab("TigersEyeHomingEffect", typeof(HomingEffect));
        EngineHost.SetField(effect.GetComponent<HomingEffect>(), "mainEffect", Child(effect, "Main"));
        EngineHost.SetField(effect.GetComponent<HomingEffect>(), "hitEffect", Child(effect, "Hit"));
        EngineHost.RegisterAsset("ReleasePhase/Prefabs/TigersEyeHomingEffect", effect);
        EngineHost.RegisterAsset("ReleasePhase/Prefabs/TigersEyeHomingEffectStarter", homing);
        EngineHost.RegisterAsset(Dungeon + "ReleasePhase/ReleaseToBoss", EngineHost.CreatePrefab("ReleaseToBoss", typeof(ReleaseToBoss)));
    }

    /// <summary>The event at the end of the start count's clip.</summary>
    public static void EndStartCount()
    {
        // FindObjectOfType returns null when no start count exists, so this throws unless the
        // start count has been created.
        UnityEngine.Object.FindObjectOfType<ReleasePhaseStartCount>().CountEndEvent();
    }

    /// <summary>The release phase screen as its prefab holds it, under the panel root (inactive).</summary>
    public static ReleasePhaseController Screen()
    {
        // Builds under the object tagged PanelRoot.
        return Screen(GameObject.FindWithTag("PanelRoot").transform);
    }

    /// <summary>The release phase screen under a parent (inactive), or without one as a prefab.</summary>
    public static ReleasePhaseController Screen(Transform parent)
    {
        GameObject root = parent == null ? EngineHost.CreatePrefab("ReleasePhase", typeof(RectTransform)) : EngineHost.CreateUIObject("ReleasePhase", parent);
        if (parent != null) root.SetActive(false);
        root.layer = LayerMask.NameToLayer("UI");   // the transition puts a UI-layer panel under the panel root
        root.tag = "ReleasePhase";
        root.AddComponent<Animation>();
        TransitionButton toBoss = root.AddComponent<TransitionButton>();
        // The root's transition to the boss phase screen; the release test waits for an object
        // whose name starts with BossPhase.
        EngineHost.SetField(toBoss, "pathList", new List<string> { Dungeon + "BossPhase/BossPhase" });
        ReleasePhaseController controller = root.AddComponent<ReleasePhaseController>();
        GameObject icons = Child(root, "CharaIconsHorizontal");
        // Four icons, each CharaIcon i / Mask / Icon with an Image.
        for (int i = 0; i < 4; i++) Child(Child(Child(icons, "CharaIcon" + i), "Mask"), "Icon", typeof(Image));
        GameObject eyes = Child(root, "TigersEyeHorizontal");
        // Eight tiger's eye slots; the release test expects a count of 8.
        for (int i = 0; i < 8; i++) Child(eyes, "TigersEye" + i, typeof(Image));
        GameObject gauges = Child(Child(root, "Header"), "EnemyGaugeHorizontal");
        // Six enemy gauges under Header.
        for (int i = 0; i < 6; i++) Child(gauges, "Gauge" + i, typeof(Image));
        // Takes the EasyTouch already in the scene; FindObjectOfType gives null if there is none.
        EngineHost.SetField(controller, "easyTouch", UnityEngine.Object.FindObjectOfType<HedgehogTeam.EasyTouch.EasyTouch>());
        EngineHost.SetField(controller, "charaIconsHorizontal", icons);
        EngineHost.SetField(controller, "flagToggle", Child(Child(root, "Footer"), "FlagToggle", typeof(Toggle)).GetComponent<Toggle>());
        // The toggle's changes reach OnClickToggleFlagMode through this listener, found by the
        // Footer/FlagToggle path.
        controller.transform.Find("Footer/FlagToggle").GetComponent<Toggle>().onValueChanged.AddListener(controller.OnClickToggleFlagMode);
        // The RenderGuard child goes under the object tagged SubCanvas, not under the release
        // phase root.
        Child(GameObject.FindWithTag("SubCanvas"), "RenderGuard");
        return controller;
    }
}
