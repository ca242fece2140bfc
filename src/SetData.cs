/*
 * Copies parsed server responses (string-keyed dictionaries that nest further dictionaries and
 * object lists) into the data objects of the shared DataContainer. There is one public handler per
 * response, and each takes the dictionary plus a Succeeded and a Failed callback. Values are read
 * through DictToParam helpers, arrays are sized from the incoming list counts, and private helpers
 * walk nested lists such as bosses, dice faces and skills. Quest-start handlers fill
 * questStartData first and then derive DungeonMultiData stage, character and enemy records from
 * it. The quest-progress handler fills the map tree in a coroutine over many frames before calling
 * Succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no response data of its own, only cached references, so everything it parses lives on in
/// the DataContainer after this component is gone. It derives from MonoBehaviour so that Start can
/// cache components and SetQuestProgress can run its coroutine. Its three private constants drive
/// the clear chain in SetClearResult: a cleared stage id divisible by clearStageNum leads on to
/// dungeon ids, a dungeon id divisible by clearDungeonNum leads on to world ids, and a world id
/// equal to clearWorldNum leads on to map ids.
/// </summary>
public class SetData : MonoBehaviour
{
    // ステージ（初期値）
    private const int clearStageNum = 4;

    // ダンジョン（初期値）
    private const int clearDungeonNum = 6;

    // ワールド（初期値）
    private const int clearWorldNum = 6;

    /// <summary>
    /// Cached in Start from DataContainer.Instance. Most handlers dereference it at their first
    /// line of work. A response delivered before Start has run therefore throws a
    /// NullReferenceException instead of calling either callback.
    /// </summary>
    private DataContainer dataContainer;

    // ソート処理
    private CharaListSorter charaListSorter;
    /// <summary>
    /// The sorter fields are filled from components on the container's GameObject. Each list
    /// handler first calls its list's own FirstSort and then the matching sorter's DoSort with the
    /// sort type saved in windowUpdateData. The user's chosen ordering is therefore applied after
    /// the default one, and the callback runs only once both are done.
    /// </summary>
    private FriendListSorter friendListSorter;
    /// <summary>
    /// Used only by SetHelperData, after helperData.FirstSort, with
    /// windowUpdateData.HelperSortType.
    /// </summary>
    private HelperListSorter helperListSorter;
    /// <summary>
    /// Used only by SetDiceList, after diceListData.FirstSort, with windowUpdateData.DiceSortType.
    /// </summary>
    private DiceListSorter diceListSorter;

    /// <summary>
    /// Runs once, before the first frame update of this component. It takes the container singleton
    /// and the four sorter components from the container's GameObject. GetComponent returns null
    /// when a sorter is absent. The list handler that uses that sorter then throws at its DoSort
    /// call, after its data has already been replaced.
    /// </summary>
    private void Start()
    {
        dataContainer = DataContainer.Instance;
        charaListSorter = dataContainer.GetComponent<CharaListSorter>();
        friendListSorter = dataContainer.GetComponent<FriendListSorter>();
        helperListSorter = dataContainer.GetComponent<HelperListSorter>();
        diceListSorter = dataContainer.GetComponent<DiceListSorter>();
    }

    /// <summary>
    /// アクセストークン更新情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetUpdateAccessToken(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Overwrites only the access token in userData, reading the access_token entry. Failed is
        // never invoked here, so the token is stored and Succeeded runs whatever value DictToParam
        // returns for that entry.
        Debug.Log("SetData::SetUserData()");
        UserData userData = dataContainer.userData;
        userData.AccessToken = DictToParam.StringToString(dict, "access_token");
        Succeeded();
    }

    /// <summary>
    /// メンテナンス状態情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetMaintenanceStatus(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Refreshes the shared maintenance status and then picks one callback. It calls Failed
        // with the reason string maintenance when the whole service is stopped, or when the part
        // the caller flagged beforehand is stopped. Otherwise it calls Succeeded.
        Debug.Log("SetData::SetMaintenanceStatus()");

        // maintenanceData is the container's long-lived object. The isPurchase and isGacha flags
        // that the caller set before this request are read from it by the check below.
        MaintenanceData maintenanceData = dataContainer.maintenanceData;

        // A missing or null "maintenance" entry only logs a warning and leaves the previous
        // maintenance status in place.
        if (dict.ContainsKey("maintenance") == true)
        {
            if (dict["maintenance"] != null)
            {
                // The as cast yields null when maintenance holds something other than a
                // dictionary. In that case the DictToParam reads below receive null.
                Dictionary<string, object> maintenanceDict = dict["maintenance"] as Dictionary<string, object>;
                // The three flags are ints read from the nested maintenance object. The check
                // below treats 0 as running and any other number as stopped.
                maintenanceData.maintenanceStatus.allFlg = DictToParam.StringToInt(maintenanceDict, "all_flg");
                maintenanceData.maintenanceStatus.purchaseFlg = DictToParam.StringToInt(maintenanceDict, "purchase_flg");
                maintenanceData.maintenanceStatus.gachaFlg = DictToParam.StringToInt(maintenanceDict, "gacha_flg");
                maintenanceData.maintenanceStatus.allMessage = DictToParam.StringToString(dict, "all_message");
                maintenanceData.maintenanceStatus.gachaMessage = DictToParam.StringToString(dict, "gacha_message");
                maintenanceData.maintenanceStatus.purchaseMessage = DictToParam.StringToString(dict, "purchase_message");
            }
            else
            {
                Debug.LogWarning("SetData::SetMaintenanceStatus() maintenance is Null");
            }
        }
        else
        {
            Debug.LogWarning("SetData::SetMaintenanceStatus() maintenance is None");
        }

        // Callers set isPurchase / isGacha and wait for Failed("maintenance") while the part they use is stopped.
        MaintenanceStatus status = maintenanceData.maintenanceStatus;
        // Worked cases. With allFlg 1 the call fails whatever the caller flagged. With allFlg 0,
        // purchaseFlg 1 and isPurchase false it passes. With allFlg 0, gachaFlg 2 and isGacha true
        // it fails, because any non-zero flag counts, not only 1.
        if (0 != status.allFlg || (maintenanceData.isPurchase && 0 != status.purchaseFlg) || (maintenanceData.isGacha && 0 != status.gachaFlg))
        {
            // The return keeps Succeeded from also running, so each call reports exactly one
            // outcome. No other handler in this class calls Failed.
            Failed("maintenance");
            return;
        }

        Succeeded();
    }

    /// <summary>
    /// プレイヤー情報処理
    /// </summary>
    /// <param name="setUserDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetUserData(Dictionary<string, object> setUserDataDict, Action Succeeded, Action<string> Failed)
    {
        // Copies the player profile from the nested user object into userData. The user entry is
        // read with the dictionary indexer, so a response without it throws KeyNotFoundException
        // before any field is written. Each counter, such as coin, sapphire, stamina or exp,
        // replaces the previous value rather than adding to it.
        Debug.Log("SetData::SetUserData()");

        UserData userData = dataContainer.userData;
        // The as cast gives null when user holds something that is not a dictionary, and the
        // DictToParam calls below then receive null.
        Dictionary<string, object> userDataDict = setUserDataDict["user"] as Dictionary<string, object>;
        userData.UserName = DictToParam.StringToString(userDataDict, "name");
        // The server's rank is stored as Level. SetResultData later copies Level into beforeRank,
        // so the value held here becomes the pre-quest rank of the next result.
        userData.Level = DictToParam.StringToInt(userDataDict, "rank");
        userData.Coin = DictToParam.StringToInt(userDataDict, "coin");
        userData.Sapphire = DictToParam.StringToInt(userDataDict, "sapphire");
        userData.AbilityStone = DictToParam.StringToInt(userDataDict, "ability_stone");
        // Stamina, its maximum and the two reset timers are stored as plain ints; no time
        // conversion happens here, unlike the map and event deadlines elsewhere in this class.
        userData.Stamina = DictToParam.StringToInt(userDataDict, "stamina");
        userData.MaxStamina = DictToParam.StringToInt(userDataDict, "max_stamina");
        userData.UntilResetStamina = DictToParam.StringToInt(userDataDict, "until_reset_stamina");
        userData.ResetStaminaTime = DictToParam.StringToInt(userDataDict, "reset_stamina_time");
        userData.Exp = DictToParam.StringToInt(userDataDict, "exp");
        userData.CurrentRankExp = DictToParam.StringToInt(userDataDict, "current_rank_exp");
        userData.NextRankExp = DictToParam.StringToInt(userDataDict, "next_rank_exp");
        userData.UntilNextRankExp = DictToParam.StringToInt(userDataDict, "until_next_rank_exp");
        // The capacity limits for decks, characters, friends and items arrive with the profile and
        // are replaced on every profile refresh.
        userData.MaxDeck = DictToParam.StringToInt(userDataDict, "max_deck");
        userData.MaxCharacter = DictToParam.StringToInt(userDataDict, "max_character");
        userData.MaxFriend = DictToParam.StringToInt(userDataDict, "max_friend");
        userData.MaxItem = DictToParam.StringToInt(userDataDict, "max_item");
        userData.Status = DictToParam.StringToInt(userDataDict, "status");
        userData.FriendCode = DictToParam.StringToInt(userDataDict, "friend_code");
        userData.UserCharacterCount = DictToParam.StringToInt(userDataDict, "user_character_count");
        // migration_code is kept as a string and is left out of the log line that follows.
        userData.MigrationCode = DictToParam.StringToString(userDataDict, "migration_code");
        Debug.Log("SetData::SetUserData() userData[userName:" + userData.UserName + ", level:" + userData.Level + ", coin:" + 
            userData.Coin + ", sapphire:" + userData.Sapphire + ", abilityStone:" + userData.AbilityStone + ", stamina:" + userData.Stamina + 
            ", maxStamina:" + userData.MaxStamina + ", untilResetStamina:" + userData.UntilResetStamina +
            ", resetStaminaTime:" + userData.ResetStaminaTime + ", exp:" + userData.Exp + ", CurrentRankExp:" + userData.CurrentRankExp + ", nextRankExp:" + userData.NextRankExp + 
            ", nextExp:" + userData.UntilNextRankExp + ", maxDeck:" + userData.MaxDeck + ", maxCharacter:" + userData.MaxCharacter + 
            ", maxFriend:" + userData.MaxFriend + ", status:" + userData.Status + ", friend_code:" + userData.FriendCode +
            ", user_character_count:" + userData.UserCharacterCount + "]");

        Succeeded();
    }

    /// <summary>
    /// ユーザー名情報処理
    /// </summary>
    /// <param name="setUserNameDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetUserName(Dictionary<string, object> setUserNameDict, Action Succeeded, Action<string> Failed)
    {
        // Stores the account identity returned by registration. uid and access_token are read with
        // direct casts. A missing key throws KeyNotFoundException and a value that is not a string
        // throws InvalidCastException, in both cases before Succeeded.
        Debug.Log("SetData::SetUserName()");

        UserData userData = dataContainer.userData;

        // PlayerPrefs keeps the uid on the device across launches, while userData holds it only
        // for this session, so both are written. The PlayerPrefs write comes first, so a failing
        // access_token cast afterwards still leaves the uid saved in both places.
        PlayerPrefs.SetString("uid", (string)setUserNameDict["uid"]);
        userData.Uid = (string)setUserNameDict["uid"];
        userData.AccessToken = (string)setUserNameDict["access_token"];

        Succeeded();
    }

    /// <summary>
    /// ユーザー名変更情報処理
    /// </summary>
    /// <param name="setChangeUserNameDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetChangeUserName(Dictionary<string, object> setChangeUserNameDict, Action Succeeded, Action<string> Failed)
    {
        // Reads nothing from the response and reports success at once.
        Debug.Log("SetData::SetChangeUserName()");

        Succeeded();
    }

    /// <summary>
    /// シングルクエスト情報処理
    /// </summary>
    /// <param name="singleQuestStartDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetSingleQuestStart(Dictionary<string, object> singleQuestStartDataDict, Action Succeeded, Action<string> Failed)
    {
        // Fills questStartData for a single-player quest from the stage object and the users list.
        // It then rebuilds the dungeon's stage, character and enemy data from that. The stage,
        // bosses and users entries are read with the indexer, so their absence throws before
        // Succeeded. Fields this handler does not touch, such as createdAt, keep the values of the
        // previous quest.
        Debug.Log("SetData::SetSingleQuestStart()");

        QuestStartData questStartData = dataContainer.questStartData;

        questStartData.questCode = DictToParam.StringToString(singleQuestStartDataDict, "quest_code");
        // The as cast gives null for a stage value that is not a dictionary; all stage reads below
        // go through this one dictionary.
        Dictionary<string, object> stageDict = singleQuestStartDataDict["stage"] as Dictionary<string, object>;

        BadgeData badgeData = dataContainer.badgeData;

        // LastCallQuestInfoTime has three outcomes. An absent key leaves it unchanged, a key
        // holding null sets -1, and anything else is read as an int. The shop handler repeats this
        // pattern, while the gacha, friend and achievement handlers index time directly and so
        // require the key.
        if (singleQuestStartDataDict.ContainsKey("time"))
        {
            if (singleQuestStartDataDict["time"] != null)
            {
                badgeData.LastCallQuestInfoTime = DictToParam.IntToInt(singleQuestStartDataDict, "time");
            }
            else
            {
                badgeData.LastCallQuestInfoTime = -1;
            }
        }

        // Every stage field is overwritten here, so no stage value from a previous quest survives
        // this block.
        questStartData.id = DictToParam.StringToInt(stageDict, "id");
        questStartData.dungeonId = DictToParam.StringToInt(stageDict, "dungeon_id");
        questStartData.stageDifficultyLevelId = DictToParam.StringToInt(stageDict, "difficulty_level");
        questStartData.dungeonName = DictToParam.StringToString(stageDict, "name");
        questStartData.stamina = DictToParam.StringToInt(stageDict, "stamina");
        questStartData.rewardExp = DictToParam.StringToInt(stageDict, "reward_exp");
        questStartData.rewardAbilityStone = DictToParam.StringToInt(stageDict, "reward_ability_stone");
        questStartData.rewardCoin = DictToParam.StringToInt(stageDict, "reward_coin");
        questStartData.rewardItemIncidence = DictToParam.StringToInt(stageDict, "reward_item_incidence");
        questStartData.rewardCharacterId = DictToParam.StringToInt(stageDict, "reward_character_id");
        questStartData.rewardCharacterIncidence = DictToParam.StringToInt(stageDict, "reward_character_incidence");
        questStartData.orderNo = DictToParam.StringToInt(stageDict, "order_no");
        // time_limit, bomb_count and tigereye_count are copied on into StageDataInfo by
        // SetStageData.
        questStartData.timeLimit = DictToParam.StringToInt(stageDict, "time_limit");
        questStartData.bombCount = DictToParam.StringToInt(stageDict, "bomb_count");
        questStartData.tigereyeCount = DictToParam.StringToInt(stageDict, "tigereye_count");
        questStartData.releaseFlag = DictToParam.StringToInt(stageDict, "release_flag");
        questStartData.image1 = DictToParam.StringToString(stageDict, "image1");
        questStartData.bossImageType = DictToParam.StringToInt(stageDict, "boss_image_type");
        // reward_item_count comes from the top level of the response, not from stage. SetStageData
        // copies it into StageDataInfo.itemCount.
        questStartData.rewardItemCount = DictToParam.IntToInt(singleQuestStartDataDict, "reward_item_count");

        // bosses is required inside stage. The array is sized to the list count before
        // SetBossesData fills it, so the two always match in length.
        List<System.Object> bossList = stageDict["bosses"] as List<System.Object>;
        questStartData.bosses = new QuestStartData.Boss[bossList.Count];
        SetBossesData(bossList, questStartData.bosses);
        // users is required. Each entry becomes one MemberUser whose characters SetCharaStatus
        // later places into battle slots.
        List<System.Object> CharaList = singleQuestStartDataDict["users"] as List<System.Object>;
        questStartData.MemberUsers = new QuestStartData.MemberUser[CharaList.Count];
        SetMemberCharacterData(CharaList, questStartData.MemberUsers);

        // Resets dungeonMultiData before the builders run. SetMultiQuestStart does not make this
        // call, so a multi quest builds on whatever state dungeonMultiData already holds.
        dataContainer.dungeonMultiData.Initialize();
        // The order matters. The three builders read questStartData, so they come after all
        // parsing. SetStageData also reads the select names kept in questData, which have to be
        // set before this handler runs.
        SetStageData();
        SetCharaStatus();
        SetEnemyStatus();

        // Runs synchronously after the three builders, so by the time the caller continues,
        // StageDataInfo, CharaStatuses and EnemyStatuses all describe this quest.
        Succeeded();
    }

    /// <summary>
    /// マルチクエスト情報処理
    /// </summary>
    /// <param name="multiQuestStartDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetMultiQuestStart(Dictionary<string, object> multiQuestStartDataDict, Action Succeeded, Action<string> Failed)
    {
        // Multi-player counterpart of SetSingleQuestStart. It does the same stage, boss and member
        // parsing, additionally reads created_at and updated_at, and runs the same three builders
        // at the end. It does not reset dungeonMultiData first.
        Debug.Log("SetData::SetMultiQuestStart()");

        QuestStartData questStartData = dataContainer.questStartData;

        questStartData.questCode = DictToParam.StringToString(multiQuestStartDataDict, "quest_code");
        Dictionary<string, object> stageDict = multiQuestStartDataDict["stage"] as Dictionary<string, object>;

        BadgeData badgeData = dataContainer.badgeData;

        // Same three-way handling of time as in the single start: absent leaves the badge time
        // alone, null gives -1.
        if (multiQuestStartDataDict.ContainsKey("time"))
        {
            if (multiQuestStartDataDict["time"] != null)
            {
                badgeData.LastCallQuestInfoTime = DictToParam.IntToInt(multiQuestStartDataDict, "time");
            }
            else
            {
                badgeData.LastCallQuestInfoTime = -1;
            }
        }

        questStartData.id = DictToParam.StringToInt(stageDict, "id");
        questStartData.dungeonId = DictToParam.StringToInt(stageDict, "dungeon_id");
        questStartData.stageDifficultyLevelId = DictToParam.StringToInt(stageDict, "difficulty_level");
        questStartData.dungeonName = DictToParam.StringToString(stageDict, "name");
        questStartData.stamina = DictToParam.StringToInt(stageDict, "stamina");
        // created_at and updated_at are read only by the multi start; the single start leaves
        // these fields as they were.
        questStartData.createdAt = DictToParam.StringToString(stageDict, "created_at");
        questStartData.updatedAt = DictToParam.StringToString(stageDict, "updated_at");
        questStartData.rewardExp = DictToParam.StringToInt(stageDict, "reward_exp");
        questStartData.rewardAbilityStone = DictToParam.StringToInt(stageDict, "reward_ability_stone");
        questStartData.rewardCoin = DictToParam.StringToInt(stageDict, "reward_coin");
        questStartData.rewardItemIncidence = DictToParam.StringToInt(stageDict, "reward_item_incidence");
        questStartData.rewardCharacterId = DictToParam.StringToInt(stageDict, "reward_character_id");
        questStartData.rewardCharacterIncidence = DictToParam.StringToInt(stageDict, "reward_character_incidence");
        questStartData.orderNo = DictToParam.StringToInt(stageDict, "order_no");
        questStartData.timeLimit = DictToParam.StringToInt(stageDict, "time_limit");
        questStartData.bombCount = DictToParam.StringToInt(stageDict, "bomb_count");
        questStartData.tigereyeCount = DictToParam.StringToInt(stageDict, "tigereye_count");
        questStartData.releaseFlag = DictToParam.StringToInt(stageDict, "release_flag");
        questStartData.image1 = DictToParam.StringToString(stageDict, "image1");
        questStartData.bossImageType = DictToParam.StringToInt(stageDict, "boss_image_type");
        // As in the single start, reward_item_count is read from the top level rather than from
        // stage.
        questStartData.rewardItemCount = DictToParam.IntToInt(multiQuestStartDataDict, "reward_item_count");

        List<System.Object> bossList = stageDict["bosses"] as List<System.Object>;
        questStartData.bosses = new QuestStartData.Boss[bossList.Count];
        SetBossesData(bossList, questStartData.bosses);
        // users is required here too; its count sizes MemberUsers before SetMemberCharacterData
        // fills it.
        List<System.Object> memberList = multiQuestStartDataDict["users"] as List<System.Object>;
        questStartData.MemberUsers = new QuestStartData.MemberUser[memberList.Count];
        SetMemberCharacterData(memberList, questStartData.MemberUsers);
        // As in the single start, the builders run only after bosses and members have been stored.
        SetStageData();
        SetCharaStatus();
        SetEnemyStatus();

        Succeeded();
    }

    // --------------------------------------------------
    // チュートリアル情報
    // --------------------------------------------------

    /// <summary>
    /// チュートリアル用データ処理
    /// </summary>
    public void SetTutorialDungeonData()
    {
        // Rebuilds stage, character and enemy data from the questStartData and questData already
        // held. It parses no response and calls no callbacks. Whatever filled questStartData last,
        // tutorial or not, is what the three builders use.
        SetStageData();
        SetCharaStatus();
        SetEnemyStatus();
    }

    /// <summary>
    /// ボスデータ処理
    /// </summary>
    /// <param name="bossList"></param>
    /// <param name="bosses"></param>
    private void SetBossesData(List<System.Object> bossList, QuestStartData.Boss[] bosses)
    {
        // Fills a caller-sized boss array in place, element i from list entry i. Both callers
        // allocate exactly bossList.Count slots, so the index stays in range. The plain boss
        // fields are always overwritten, but battleConditions and weaks are assigned only when
        // their keys exist.
        Debug.Log("SetData::SetBossesData() bossList.Count:" + bossList.Count);
		for (int i = 0; i < bossList.Count; i++)
		{
            Dictionary<string, object> bossDict = bossList[i] as Dictionary<string, object>;
            bosses[i].id = DictToParam.StringToInt(bossDict, "id");
            bosses[i].bossName = DictToParam.StringToString(bossDict, "name");
            bosses[i].hitpoint = DictToParam.StringToInt(bossDict, "hitpoint");
            bosses[i].attack = DictToParam.StringToInt(bossDict, "attack");
            bosses[i].agility = DictToParam.StringToInt(bossDict, "agility");
            bosses[i].firstAttackFlag = DictToParam.StringToInt(bossDict, "first_attack_flag");
            bosses[i].image1 = DictToParam.StringToString(bossDict, "image1");
            bosses[i].image2 = DictToParam.StringToString(bossDict, "image2");
            bosses[i].orderNo = DictToParam.StringToInt(bossDict, "order_no");
            // When battle_conditions is absent the boss gets no condition array. SetEnemyStatus
            // then gives that enemy no conditions, because it checks for null before copying.
            if (bossDict.ContainsKey("battle_conditions") == true)
            {
                List<System.Object> battleConditionsList = bossDict["battle_conditions"] as List<System.Object>;
                bosses[i].battleConditions = new QuestStartData.BattleConditions[battleConditionsList.Count];
                for (int j = 0; j < battleConditionsList.Count; j++)
                {
                    Dictionary<string, object> battleConditionsDict = battleConditionsList[j] as Dictionary<string, object>;
                    bosses[i].battleConditions[j].id = DictToParam.StringToInt(battleConditionsDict, "id");
                    bosses[i].battleConditions[j].conditionType = DictToParam.StringToInt(battleConditionsDict, "condition_type");
                    bosses[i].battleConditions[j].conditionRate = DictToParam.StringToInt(battleConditionsDict, "condition_rate");
                    bosses[i].battleConditions[j].conditionValue = DictToParam.StringToInt(battleConditionsDict, "condition_value");
                    // actions is optional per condition. Without it that condition's action array
                    // stays unset.
                    if (battleConditionsDict.ContainsKey("actions") == true)
                    {
                        List<System.Object> bossActionsList = battleConditionsDict["actions"] as List<System.Object>;
                        bosses[i].battleConditions[j].actions = new QuestStartData.Actions[bossActionsList.Count];
                        for (int k = 0; k < bossActionsList.Count; k++)
                        {
                            Dictionary<string, object> bossActionsDict = bossActionsList[k] as Dictionary<string, object>;
                            bosses[i].battleConditions[j].actions[k].id = DictToParam.StringToInt(bossActionsDict, "id");
                            bosses[i].battleConditions[j].actions[k].actionId = DictToParam.StringToInt(bossActionsDict, "action_id");
                            bosses[i].battleConditions[j].actions[k].actionTypeId = DictToParam.StringToInt(bossActionsDict, "action_type_id");
                            bosses[i].battleConditions[j].actions[k].battleActionTypeId = DictToParam.StringToInt(bossActionsDict, "battle_action_type_id");
                            bosses[i].battleConditions[j].actions[k].actionPointType = DictToParam.StringToInt(bossActionsDict, "action_point_type");
                            // action_point is the only float among the boss action fields; the
                            // rest are ints.
                            bosses[i].battleConditions[j].actions[k].actionPoint = DictToParam.StringToFloat(bossActionsDict, "action_point");
                            bosses[i].battleConditions[j].actions[k].useHp = DictToParam.StringToInt(bossActionsDict, "use_hp");
                            bosses[i].battleConditions[j].actions[k].orderNo = DictToParam.StringToInt(bossActionsDict, "order_no");
                            // turn_count is stored in a field named times. SetEnemyStatus copies
                            // times into the enemy action's turnCount.
                            bosses[i].battleConditions[j].actions[k].times = DictToParam.StringToInt(bossActionsDict, "turn_count");
                        }
                    }
                }
            }
            // weaks tolerates both a missing key and a key holding null. The as cast yields null
            // for the latter, and the array is then left unset.
            if (bossDict.ContainsKey("weaks") == true)
            {
                List<System.Object> bossWeakList = bossDict["weaks"] as List<System.Object>;
                if (bossWeakList != null)
                {
                    bosses[i].weaks = new QuestStartData.Weaks[bossWeakList.Count];
                    for (int l = 0; l < bossWeakList.Count; l++)
                    {
                        Dictionary<string, object> bossWeakDict = bossWeakList[l] as Dictionary<string, object>;
                        bosses[i].weaks[l].id = DictToParam.StringToInt(bossWeakDict, "id");
                        bosses[i].weaks[l].speciesId = DictToParam.StringToInt(bossWeakDict, "species_id");
                        bosses[i].weaks[l].jobId = DictToParam.StringToInt(bossWeakDict, "job_id");
                    }
                }
            }
        }
    }

    /// <summary>
    /// キャラデータ処理
    /// </summary>
    /// <param name="CharaList"></param>
    /// <param name="memberUser"></param>
    private void SetMemberCharacterData(List<System.Object> CharaList, QuestStartData.MemberUser[] memberUser)
    {
        // Builds a fresh MemberUser per list entry. It stores each one through
        // dataContainer.questStartData.MemberUsers, which is the same array both callers pass in
        // as memberUser, so the parameter and the field hold the same result.
        Debug.Log("SetData::SetBossesData() CharaList.Count:" + CharaList.Count);
        for (int i = 0; i < CharaList.Count; i++)
		{
            Dictionary<string, object> memberCharaDict = CharaList[i] as Dictionary<string, object>;
            QuestStartData.MemberUser member;
            // A new object for every entry, so nothing carries over from the member that held this
            // slot in a previous quest.
            member = new QuestStartData.MemberUser();
            member.uid = DictToParam.StringToString(memberCharaDict, "uid");
            member.userName = DictToParam.StringToString(memberCharaDict, "user_name");
            member.rank = DictToParam.StringToInt(memberCharaDict, "rank");
            // Without user_characters, the member's character array stays unset and only a log
            // line records the gap.
            if (memberCharaDict.ContainsKey("user_characters") == true)
            {
                List<System.Object> memberList = memberCharaDict["user_characters"] as List<System.Object>;
                member.character = new QuestStartData.Character[memberList.Count];
                SetMemberChara(member.character, memberList);
            }
            else
            {
                Debug.Log("SetData::SetMemberCharacterData() memberCharaDict[user_character] is None");
            }

            // Stored by index, so entry order in users decides member order and therefore the
            // order in which SetCharaStatus hands out battle slots.
            dataContainer.questStartData.MemberUsers[i] = member;
        }
    }

    /// <summary>
    /// キャラデータ処理
    /// </summary>
    /// <param name="member"></param>
    /// <param name="memberList"></param>
    private void SetMemberChara(QuestStartData.Character[] member, List<System.Object> memberList)
    {
        // Fills the member's character array in place from memberList, one element per entry. The
        // caller sized the array to memberList.Count just before.
        for (int i = 0; i < memberList.Count; i++)
        {
            Dictionary<string, object> memberCharaDict = memberList[i] as Dictionary<string, object>;
            member[i].userCharacterId = DictToParam.StringToInt(memberCharaDict, "user_character_id");
            member[i].characterId = DictToParam.StringToInt(memberCharaDict, "character_id");
            member[i].characterName = DictToParam.StringToString(memberCharaDict, "character_name");
            member[i].level = DictToParam.StringToInt(memberCharaDict, "level");
            member[i].hitpoint = DictToParam.StringToInt(memberCharaDict, "hitpoint");
            member[i].attack = DictToParam.StringToInt(memberCharaDict, "attack");
            member[i].defense = DictToParam.StringToInt(memberCharaDict, "defense");
            member[i].heal = DictToParam.StringToInt(memberCharaDict, "heal");
            member[i].agility = DictToParam.StringToInt(memberCharaDict, "agility");
            member[i].potentialLevelId = DictToParam.StringToInt(memberCharaDict, "potential_level_id");
            member[i].speciesId = DictToParam.StringToInt(memberCharaDict, "species_id");
            member[i].userDiceId = DictToParam.StringToInt(memberCharaDict, "user_dice_id");
            member[i].jobName = DictToParam.StringToString(memberCharaDict, "job_name");
            member[i].battlePosition = DictToParam.StringToInt(memberCharaDict, "battle_position");
            member[i].image1 = DictToParam.StringToString(memberCharaDict, "image1");
            member[i].image2 = DictToParam.StringToString(memberCharaDict, "image2");
            member[i].image3 = DictToParam.StringToString(memberCharaDict, "image3");
            member[i].image4 = DictToParam.StringToString(memberCharaDict, "image4");
            member[i].image5 = DictToParam.StringToString(memberCharaDict, "image5");
            member[i].skill1SoundId = DictToParam.StringToString(memberCharaDict, "skill1_sound_id");
            member[i].skill2SoundId = DictToParam.StringToString(memberCharaDict, "skill2_sound_id");
            member[i].skill3SoundId = DictToParam.StringToString(memberCharaDict, "skill3_sound_id");
            member[i].jobImage1 = DictToParam.StringToString(memberCharaDict, "job_image1");
            // user_dice is optional. When absent, characterDice is not assigned for that
            // character.
            if (memberCharaDict.ContainsKey("user_dice") == true)
            {
                Dictionary<string, object> charaDiceDict = memberCharaDict["user_dice"] as Dictionary<string, object>;
                // SetMemberDice fills a new dice object and returns it, and the returned value is
                // what gets stored. Each character's dice therefore starts from a clean instance
                // rather than one reused from earlier.
                member[i].characterDice = SetMemberDice(new QuestStartData.CharacterDice(), charaDiceDict);
            }
            // A missing skills key produces a zero-length array rather than none. SetCharaStatus
            // can then read skills.Length and copy nothing.
            if (memberCharaDict.ContainsKey("skills") == true)
            {
                List<System.Object> memberSkillsList = memberCharaDict["skills"] as List<System.Object>;
                member[i].skills = new QuestStartData.CharacterSkills[memberSkillsList.Count];
                SetMemberSkills(member[i].skills, memberSkillsList);
            }
            else
            {
                member[i].skills = new QuestStartData.CharacterSkills[0];
                Debug.Log("SetData::SetMemberChara() memberCharaDict[skills] is None");
            }
        }
    }

    /// <summary>
    /// ダイスデータ処理
    /// </summary>
    /// <param name="charaDice"></param>
    /// <param name="charaDiceDict"></param>
    private QuestStartData.CharacterDice SetMemberDice(QuestStartData.CharacterDice charaDice, Dictionary<string, object> charaDiceDict)
    {
        // Fills the passed-in dice from a user_dice object and returns it. Each face in numbers
        // gets its action list. A face without actions gets a zero-length array, so SetCharaStatus
        // can size that face's battle actions from its Length.
        charaDice.id = DictToParam.StringToInt(charaDiceDict, "id");
        charaDice.diceId = DictToParam.StringToInt(charaDiceDict, "dice_id");
        charaDice.name = DictToParam.StringToString(charaDiceDict, "name");
        charaDice.level = DictToParam.StringToInt(charaDiceDict, "level");
        charaDice.count = DictToParam.StringToInt(charaDiceDict, "count");
        charaDice.image1 = DictToParam.StringToString(charaDiceDict, "image1");
        charaDice.image2 = DictToParam.StringToString(charaDiceDict, "image2");
        // Without numbers the dice keeps no face array.
        if (charaDiceDict.ContainsKey("numbers") == true)
        {
            List<System.Object> diceNumbersList = charaDiceDict["numbers"] as List<System.Object>;
            charaDice.numbers = new QuestStartData.Numbers[diceNumbersList.Count];
            for (int i = 0; i < diceNumbersList.Count; i++)
            {
                Dictionary<string, object> diceNumberDict = diceNumbersList[i] as Dictionary<string, object>;
                // number is the face value and dice_number_id its server id; both are read as
                // ints.
                charaDice.numbers[i].number = DictToParam.StringToInt(diceNumberDict, "number");
                charaDice.numbers[i].diceNumberId = DictToParam.StringToInt(diceNumberDict, "dice_number_id");
                if (diceNumberDict.ContainsKey("actions") == true)
                {
                    List<System.Object> diceActionsList = diceNumberDict["actions"] as List<System.Object>;
                    charaDice.numbers[i].diceActions = new QuestStartData.DiceActions[diceActionsList.Count];
                    for (int j = 0; j < diceActionsList.Count; j++)
                    {
                        Dictionary<string, object> diceActionDict = diceActionsList[j] as Dictionary<string, object>;
                        charaDice.numbers[i].diceActions[j].actionId = DictToParam.StringToInt(diceActionDict, "action_id");
                        charaDice.numbers[i].diceActions[j].actionName = DictToParam.StringToString(diceActionDict, "action_name");
                        charaDice.numbers[i].diceActions[j].actionTypeId = DictToParam.StringToInt(diceActionDict, "action_type_id");
                        // action_point is read as a float, the other action fields as ints, apart
                        // from the action name.
                        charaDice.numbers[i].diceActions[j].actionPoint = DictToParam.StringToFloat(diceActionDict, "action_point");
                        charaDice.numbers[i].diceActions[j].actionPointType = DictToParam.StringToInt(diceActionDict, "action_point_type");
                        charaDice.numbers[i].diceActions[j].useHp = DictToParam.StringToInt(diceActionDict, "use_hp");
                        charaDice.numbers[i].diceActions[j].turnCount = DictToParam.StringToInt(diceActionDict, "turn_count");
                        charaDice.numbers[i].diceActions[j].battleActionTypeId = DictToParam.StringToInt(diceActionDict, "battle_action_type_id");
                    }
                }
                else
                {
                    charaDice.numbers[i].diceActions = new QuestStartData.DiceActions[0];
                }
            }
        }

        // The same object that was passed in is returned after filling, and the caller stores that
        // return value.
        return charaDice;
    }

    /// <summary>
    /// Fills the caller-sized skill array in place. image1 is read as an int here, while most image
    /// fields in this class are strings.
    /// </summary>
    private void SetMemberSkills(QuestStartData.CharacterSkills[] skill, List<System.Object> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Dictionary<string, object> skillsDict = list[i] as Dictionary<string, object>;
            skill[i].userCharacterSkillId = DictToParam.StringToInt(skillsDict, "user_character_skill_id");
            skill[i].skillId = DictToParam.StringToInt(skillsDict, "skill_id");
            skill[i].name = DictToParam.StringToString(skillsDict, "name");
            skill[i].description = DictToParam.StringToString(skillsDict, "description");
            skill[i].secretFlag = DictToParam.StringToInt(skillsDict, "secret_flag");
            skill[i].image1 = DictToParam.StringToInt(skillsDict, "image1");
            // Missing skill_actions becomes a zero-length array. SetCharaStatus then copies it as
            // a skill with no actions.
            if (skillsDict.ContainsKey("skill_actions") == true)
            {
                List<System.Object> skillList = skillsDict["skill_actions"] as List<System.Object>;
                skill[i].skillActions = new QuestStartData.SkillActions[skillList.Count];
                SetMemberSkillActions(skill[i].skillActions, skillList);
            }
            else
            {
                skill[i].skillActions = new QuestStartData.SkillActions[0];
                Debug.Log("SetData::SetMemberSkills() skillsDict[skillActions] is None");
            }
        }
    }

    /// <summary>
    /// Copies each skill action. times is read as a float from the times key, whereas boss actions
    /// keep turn_count under their own times field. dice_number is kept here and later copied into
    /// the battle action's diceNumber.
    /// </summary>
    private void SetMemberSkillActions(QuestStartData.SkillActions[] skillActions, List<System.Object> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Dictionary<string, object> skillActionsDict = list[i] as Dictionary<string, object>;
            skillActions[i].id = DictToParam.StringToInt(skillActionsDict, "id");
            skillActions[i].actionId = DictToParam.StringToInt(skillActionsDict, "action_id");
            skillActions[i].actionTypeId = DictToParam.StringToInt(skillActionsDict, "action_type_id");
            skillActions[i].battleActionTypeId = DictToParam.StringToInt(skillActionsDict, "battle_action_type_id");
            skillActions[i].actionPointType = DictToParam.StringToInt(skillActionsDict, "action_point_type");
            skillActions[i].actionPoint = DictToParam.StringToFloat(skillActionsDict, "action_point");
            skillActions[i].actionName = DictToParam.StringToString(skillActionsDict, "action_name");
            skillActions[i].name = DictToParam.StringToString(skillActionsDict, "name");
            skillActions[i].times = DictToParam.StringToFloat(skillActionsDict, "times");
            skillActions[i].rate = DictToParam.StringToInt(skillActionsDict, "rate");
            skillActions[i].value = DictToParam.StringToInt(skillActionsDict, "value");
            skillActions[i].useHp = DictToParam.StringToInt(skillActionsDict, "use_hp");
            skillActions[i].turnCount = DictToParam.StringToInt(skillActionsDict, "turn_count");
            skillActions[i].diceNumber = DictToParam.StringToInt(skillActionsDict, "dice_number");
            // Logs times, rate and value for every action read, once per action.
            Debug.Log("SetData::SetMemberSkillActions() skillActions[i][times:" + skillActions[i].times + ", rate:" + skillActions[i].rate + ", value:" + skillActions[i].value);
        }
    }

    /// <summary>
    /// DungeonMultiDataステージ情報をセット
    /// </summary>
    private void SetStageData()
    {
        // Replaces StageDataInfo with a new object on each call, so no field from an earlier quest
        // survives. Names come from questData's select fields. Time limit, counts and images come
        // from the server data already parsed into questStartData.
        Debug.Log("SetData::SetStageData() ");

        dataContainer.dungeonMultiData.StageDataInfo = new DungeonMultiData.StageData();

        dataContainer.dungeonMultiData.StageDataInfo.worldName = dataContainer.questData.selectWorldName;
        dataContainer.dungeonMultiData.StageDataInfo.dungeonName = dataContainer.questData.selectDungeonName;
        dataContainer.dungeonMultiData.StageDataInfo.stageName = dataContainer.questData.selectStageName;
        dataContainer.dungeonMultiData.StageDataInfo.timeLimit = dataContainer.questStartData.timeLimit;
        dataContainer.dungeonMultiData.StageDataInfo.bombCount = dataContainer.questStartData.bombCount;
        // itemCount takes rewardItemCount, the top-level reward_item_count of the start response.
        dataContainer.dungeonMultiData.StageDataInfo.itemCount = dataContainer.questStartData.rewardItemCount;
		dataContainer.dungeonMultiData.StageDataInfo.tigereyeCount = dataContainer.questStartData.tigereyeCount;
        dataContainer.dungeonMultiData.StageDataInfo.stageImage = dataContainer.questStartData.image1;
        // bossImageType is copied into the field named bossPictPosisionPattern.
        dataContainer.dungeonMultiData.StageDataInfo.bossPictPosisionPattern = dataContainer.questStartData.bossImageType;
    }

    /// <summary>
    /// DungeonMultiDataキャラステータスをセット
    /// </summary>
    private void SetCharaStatus()
    {
        // Places every member character into a fixed-length array of battle slots. The slot for
        // the n-th character overall, counting across all members in order, is the n-th entry of
        // an order row from ConstantValue.Quest.playerCharaOrder. Each slot receives stats,
        // images, sounds, skills with their actions, and the dice with each face's actions.
        Debug.Log("SetData::SetCharaStatus() ");
        // The length is ConstantValue.Quest.PlayerMaxNum however many characters arrive. Slots
        // that no character maps to stay null, so readers of CharaStatuses have to expect empty
        // entries.
        dataContainer.dungeonMultiData.CharaStatuses = new DungeonMultiData.CharaStatus[ConstantValue.Quest.PlayerMaxNum];

        DungeonMultiData.CharaStatus[] charaStatuses = dataContainer.dungeonMultiData.CharaStatuses;

        // charaCnt is the running index into the chosen order row across all members. It is not
        // reset between members.
        int charaCnt = 0;

        int i;
        int j;
        int k;
        int l;

        QuestStartData data = dataContainer.questStartData;

        // The player count is the number of MemberUsers from the start response, tutorial data
        // included when SetTutorialDungeonData calls this.
        int playerNum = dataContainer.questStartData.MemberUsers.Length;

        int[] playerCharaOrder = null;
        // Only 1 to 4 players are accepted. A count of 0 or 5 leaves playerCharaOrder null, logs
        // an error and leaves every slot empty, while the calling handler still reports success.
        if (0 < playerNum && 4 >= playerNum)
        {
            Debug.Log("SetData::SetCharaStatus() dataContainer.questStartData.MemberUsers[0].character.Length" + dataContainer.questStartData.MemberUsers[0].character.Length);
            // Two players where the first brings three characters use row 0 instead of row 1.
            // Example: counts 3 and 1 give four lookups, entries 0 to 3 of row 0. Counts 1 and 1
            // use row 1 instead.
            if (playerNum == 2 && dataContainer.questStartData.MemberUsers[0].character.Length == 3)
            {
                playerCharaOrder = ConstantValue.Quest.playerCharaOrder[0];
            }
            else
            {
                // Otherwise the row index is playerNum minus one: one player uses row 0, three
                // players row 2, four players row 3.
                playerCharaOrder = ConstantValue.Quest.playerCharaOrder[playerNum - 1];
            }
        }
        else
        {
            Debug.LogError("QuestStart::SetCharaStatus() range of error playerNum:" + playerNum);
        }

        Debug.Log("SetData::SetCharaStatus() questStartData.MemberUser.Length:" + data.MemberUsers.Length);

        if (playerCharaOrder != null)
        {
            int charaNum = 0;
            int onFieldNum = 0;
            int skillNum = 0;

            for (i = 0; i < data.MemberUsers.Length; i++)
            {
                Debug.Log("SetData::SetCharaStatus() dungeonMultiData.MemberUser[i].character.Length:" + data.MemberUsers[i].character.Length + ", charaCnt:" + charaCnt + ", i:" + i);

                for (j = 0; j < data.MemberUsers[i].character.Length; j++)
                {
                    // The slot comes from the order row, not from i or j. Example: with counts 2
                    // and 2, member 1's first character reads entry 2 of the row, because charaCnt
                    // has reached 2.
                    onFieldNum = playerCharaOrder[charaCnt];
                    // A new CharaStatus per slot, so values from the previous quest's occupant are
                    // dropped.
                    charaStatuses[onFieldNum] = new DungeonMultiData.CharaStatus();
                    charaStatuses[onFieldNum].image1 = data.MemberUsers[i].character[j].image1;
                    charaStatuses[onFieldNum].image2 = data.MemberUsers[i].character[j].image2;
                    charaStatuses[onFieldNum].image3 = data.MemberUsers[i].character[j].image3;
                    charaStatuses[onFieldNum].image4 = data.MemberUsers[i].character[j].image4;
                    charaStatuses[onFieldNum].image5 = data.MemberUsers[i].character[j].image5;
                    charaStatuses[onFieldNum].skill1SoundId = data.MemberUsers[i].character[j].skill1SoundId;
                    charaStatuses[onFieldNum].skill2SoundId = data.MemberUsers[i].character[j].skill2SoundId;
                    charaStatuses[onFieldNum].skill3SoundId = data.MemberUsers[i].character[j].skill3SoundId;
                    charaStatuses[onFieldNum].hitpoint = data.MemberUsers[i].character[j].hitpoint;
                    // hitpointMAX starts equal to hitpoint, so each character enters battle at
                    // full health, with the response's hitpoint as the ceiling.
                    charaStatuses[onFieldNum].hitpointMAX = charaStatuses[onFieldNum].hitpoint;
                    charaStatuses[onFieldNum].attack = data.MemberUsers[i].character[j].attack;
                    charaStatuses[onFieldNum].defense = data.MemberUsers[i].character[j].defense;
                    charaStatuses[onFieldNum].heal = data.MemberUsers[i].character[j].heal;
                    charaStatuses[onFieldNum].agility = data.MemberUsers[i].character[j].agility;
                    charaStatuses[onFieldNum].diceId = data.MemberUsers[i].character[j].userDiceId;
                    charaStatuses[onFieldNum].species = data.MemberUsers[i].character[j].speciesId;
                    charaStatuses[onFieldNum].battlePositionId = data.MemberUsers[i].character[j].battlePosition;
                    charaStatuses[onFieldNum].name = data.MemberUsers[i].character[j].characterName;
                    charaStatuses[onFieldNum].jobImage = data.MemberUsers[i].character[j].jobImage1;
                    charaStatuses[onFieldNum].level = data.MemberUsers[i].character[j].level;
                    charaStatuses[onFieldNum].potentialLevelId = data.MemberUsers[i].character[j].potentialLevelId;
                    // The skill count is taken as is. SetMemberChara provides an array even when
                    // skills were absent, and SetTutorialCharacterData does the same for tutorial
                    // data.
                    skillNum = data.MemberUsers[i].character[j].skills.Length;
                    charaStatuses[onFieldNum].skills = new DungeonMultiData.CharaStatus.Skill[skillNum];
                    Debug.Log("SetData::SetCharaStatus() dungeonMultiData.MemberUser[i].character[j].skills.Length:" + data.MemberUsers[i].character[j].skills.Length);
                    for (k = 0; k < skillNum; k++)
                    {
                        charaStatuses[onFieldNum].skills[k] = new DungeonMultiData.CharaStatus.Skill();
                        charaStatuses[onFieldNum].skills[k].id = data.MemberUsers[i].character[j].skills[k].skillId;
                        charaStatuses[onFieldNum].skills[k].name = data.MemberUsers[i].character[j].skills[k].name;
                        charaStatuses[onFieldNum].skills[k].description = data.MemberUsers[i].character[j].skills[k].description;
                        charaStatuses[onFieldNum].skills[k].actions = new DungeonMultiData.BattleAction[data.MemberUsers[i].character[j].skills[k].skillActions.Length];
                        for (l = 0; l < charaStatuses[onFieldNum].skills[k].actions.Length; l++)
                        {
                            charaStatuses[onFieldNum].skills[k].actions[l] = new DungeonMultiData.BattleAction();
                            // Enum.ToObject converts the stored int without checking that the enum
                            // defines it. An unknown id therefore passes through as a numeric enum
                            // value instead of failing here.
                            charaStatuses[onFieldNum].skills[k].actions[l].actionTypeId = (DungeonMultiData.eBattleAction)System.Enum.ToObject(
                                typeof(DungeonMultiData.eBattleAction),
                                data.MemberUsers[i].character[j].skills[k].skillActions[l].actionTypeId);
                            charaStatuses[onFieldNum].skills[k].actions[l].actionName = data.MemberUsers[i].character[j].skills[k].skillActions[l].actionName;
                            charaStatuses[onFieldNum].skills[k].actions[l].actionPoint = data.MemberUsers[i].character[j].skills[k].skillActions[l].actionPoint;
                            charaStatuses[onFieldNum].skills[k].actions[l].actionPointType = (DungeonMultiData.ePointType)System.Enum.ToObject(
                                typeof(DungeonMultiData.ePointType),
                                data.MemberUsers[i].character[j].skills[k].skillActions[l].actionPointType);
                            charaStatuses[onFieldNum].skills[k].actions[l].useHp = data.MemberUsers[i].character[j].skills[k].skillActions[l].useHp;
                            charaStatuses[onFieldNum].skills[k].actions[l].turnCount = data.MemberUsers[i].character[j].skills[k].skillActions[l].turnCount;
                            // diceNumber is copied for skill actions only. The dice-face actions
                            // below do not set it.
                            charaStatuses[onFieldNum].skills[k].actions[l].diceNumber = data.MemberUsers[i].character[j].skills[k].skillActions[l].diceNumber;
                        }
                    }

                    // The dice record reads characterDice.name and characterDice.numbers directly.
                    // Each character therefore needs its dice parsed with faces before this runs.
                    charaStatuses[onFieldNum].diceStatus = new DungeonMultiData.CharaStatus.Dice();
                    charaStatuses[onFieldNum].diceStatus.name = data.MemberUsers[i].character[j].characterDice.name;
                    charaStatuses[onFieldNum].diceStatus.imageId1 = data.MemberUsers[i].character[j].characterDice.image1;
                    charaStatuses[onFieldNum].diceStatus.imageId2 = data.MemberUsers[i].character[j].characterDice.image2;
                    charaStatuses[onFieldNum].diceStatus.numbers = new DungeonMultiData.CharaStatus.Dice.Number[data.MemberUsers[i].character[j].characterDice.numbers.Length];
                    charaStatuses[onFieldNum].diceStatus.level = data.MemberUsers[i].character[j].characterDice.level;
                    // diceStatus.id takes the dice's diceId, not the userDiceId already copied
                    // into the slot's diceId.
                    charaStatuses[onFieldNum].diceStatus.id = data.MemberUsers[i].character[j].characterDice.diceId;
                    for (k = 0; k < charaStatuses[onFieldNum].diceStatus.numbers.Length; k++)
                    {
                        charaStatuses[onFieldNum].diceStatus.numbers[k] = new DungeonMultiData.CharaStatus.Dice.Number();
                        // Face descriptions start as string.Empty; nothing in this method fills
                        // them.
                        charaStatuses[onFieldNum].diceStatus.numbers[k].description = string.Empty;
                        charaStatuses[onFieldNum].diceStatus.numbers[k].actions = new DungeonMultiData.BattleAction[data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions.Length];
                        for (l = 0; l < charaStatuses[onFieldNum].diceStatus.numbers[k].actions.Length; l++)
                        {
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l] = new DungeonMultiData.BattleAction();
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l].actionTypeId = (DungeonMultiData.eBattleAction)System.Enum.ToObject(
                                typeof(DungeonMultiData.eBattleAction),
                                data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions[l].actionTypeId);
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l].actionName = data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions[l].actionName;
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l].actionPoint = data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions[l].actionPoint;
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l].actionPointType = (DungeonMultiData.ePointType)System.Enum.ToObject(
                                typeof(DungeonMultiData.ePointType),
                                data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions[l].actionPointType);
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l].useHp = data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions[l].useHp;
                            charaStatuses[onFieldNum].diceStatus.numbers[k].actions[l].turnCount = data.MemberUsers[i].character[j].characterDice.numbers[k].diceActions[l].turnCount;
                        }
                    }
                    // Incremented after each character, so the next character, whether of this
                    // member or the next, takes the next order entry.
                    charaCnt++;
                }
            }
        }
    }

    /// <summary>
    /// DungeonMultiDataエネミーステータスをセット
    /// </summary>
    private void SetEnemyStatus()
    {
        // Builds one EnemyStatus per parsed boss, in boss order. It copies the stats and turns
        // each battle condition and its actions into battle actions. The array is replaced on
        // every call, so a quest with fewer bosses leaves no stale enemies behind.
        Debug.Log("SetData::SetEnemyStatus() ");

        QuestStartData data = dataContainer.questStartData;

        dataContainer.dungeonMultiData.EnemyStatuses = new DungeonMultiData.EnemyStatus[data.bosses.Length];

        DungeonMultiData.EnemyStatus[] enemyStatuses = dataContainer.dungeonMultiData.EnemyStatuses;

        for (var i = 0; i < enemyStatuses.Length; i++)
        {
            enemyStatuses[i] = new DungeonMultiData.EnemyStatus();
            enemyStatuses[i].name = data.bosses[i].bossName;
            enemyStatuses[i].image1 = data.bosses[i].image1;
            enemyStatuses[i].image2 = data.bosses[i].image2;
            enemyStatuses[i].hitpoint = data.bosses[i].hitpoint;
            // hitpointMAX equals the starting hitpoint, as for player characters.
            enemyStatuses[i].hitpointMAX = enemyStatuses[i].hitpoint;
            enemyStatuses[i].attack = data.bosses[i].attack;
            enemyStatuses[i].defense = data.bosses[i].defense;
            enemyStatuses[i].heal = data.bosses[i].heal;
            enemyStatuses[i].agility = data.bosses[i].agility;
            enemyStatuses[i].weakJobId = data.bosses[i].weakJobId;
            // Only exactly 1 becomes true; 0, 2 or any other value gives false.
            enemyStatuses[i].firstAttackFlag = (data.bosses[i].firstAttackFlag == 1) ? true : false;

            // Bosses parsed without battle_conditions have a null array here, and the enemy gets
            // no conditions.
            if (data.bosses[i].battleConditions != null)
            {
                enemyStatuses[i].battleConditions = new DungeonMultiData.BattleCondition[data.bosses[i].battleConditions.Length];

                for (var j = 0; j < data.bosses[i].battleConditions.Length; j++)
                {
                    enemyStatuses[i].battleConditions[j] = new DungeonMultiData.BattleCondition();
                    enemyStatuses[i].battleConditions[j].id = data.bosses[i].battleConditions[j].id;
                    enemyStatuses[i].battleConditions[j].conditionType = data.bosses[i].battleConditions[j].conditionType;
                    enemyStatuses[i].battleConditions[j].conditionRate = data.bosses[i].battleConditions[j].conditionRate;
                    enemyStatuses[i].battleConditions[j].conditionValue = data.bosses[i].battleConditions[j].conditionValue;
                    enemyStatuses[i].battleConditions[j].battleActions = new DungeonMultiData.BattleAction[data.bosses[i].battleConditions[j].actions.Length];
                    for (var k = 0; k < data.bosses[i].battleConditions[j].actions.Length; k++)
                    {
                        enemyStatuses[i].battleConditions[j].battleActions[k] = new DungeonMultiData.BattleAction();
                        // A plain cast, like Enum.ToObject in SetCharaStatus, keeps any int even
                        // if the enum does not define it.
                        enemyStatuses[i].battleConditions[j].battleActions[k].actionTypeId = (DungeonMultiData.eBattleAction)data.bosses[i].battleConditions[j].actions[k].actionTypeId;
                        enemyStatuses[i].battleConditions[j].battleActions[k].actionPointType = (DungeonMultiData.ePointType)data.bosses[i].battleConditions[j].actions[k].actionPointType;
                        enemyStatuses[i].battleConditions[j].battleActions[k].actionPoint = data.bosses[i].battleConditions[j].actions[k].actionPoint;
                        enemyStatuses[i].battleConditions[j].battleActions[k].useHp = data.bosses[i].battleConditions[j].actions[k].useHp;
                        // turnCount comes from the boss action's times field, which SetBossesData
                        // filled from turn_count.
                        enemyStatuses[i].battleConditions[j].battleActions[k].turnCount = data.bosses[i].battleConditions[j].actions[k].times;
                    }
                }
            }
        }
    }

    /// <summary>
    /// マップリストのセットを行います
    /// </summary>
    /// <param name="maps"></param>
    /// <param name="mapList"></param>
    /// <param name="Succeeded"></param>
    /// <returns></returns>
    private IEnumerator SetMapAllData(Maps[] maps, List<System.Object> mapList, Action Succeeded)
    {
        // Fills the map tree in four breadth passes: maps, then the worlds of every map, then
        // dungeons, then stages. It yields one frame after each map, each world and each dungeon,
        // and again after each dungeon's stages. Example: one map with two worlds of three
        // dungeons each gives 1 + 1 + 2 + 6 + 6 = 16 frames. Succeeded runs only after the last
        // pass.
        Debug.Log("SetData::SetMapAllData() mapList.Count:" + mapList.Count);
        // The first yield defers all parsing to the next frame, so SetQuestProgress returns to its
        // caller before any map is filled.
        yield return null;

        // Pass 1 reads the top-level map fields only. Worlds are read in the next pass, so until
        // then maps[m].worlds is unset.
        for (var m = 0; m < mapList.Count; m++)
        {
            Dictionary<string, object> mapDict = mapList[m] as Dictionary<string, object>;
            maps[m].id = DictToParam.StringToInt(mapDict, "id");
            maps[m].name = DictToParam.StringToString(mapDict, "name");
            maps[m].image1 = DictToParam.StringToString(mapDict, "image1");
            // Cleared flags are read as strings and selectable flags go through IntToString, so
            // all four compare below as strings such as "0" and "1".
            maps[m].singleClearedFlag = DictToParam.StringToString(mapDict, "single_cleared_flag");
            maps[m].singleSelectableFlag = DictToParam.IntToString(mapDict, "single_selectable_flag");
            maps[m].multiClearedFlag = DictToParam.StringToString(mapDict, "multi_cleared_flag");
            maps[m].multiSelectableFlag = DictToParam.IntToString(mapDict, "multi_selectable_flag");
            // limited_remaining_time is a count of seconds, as the AddSeconds below shows. Zero or
            // a negative value leaves limitedRemainingDateTime untouched.
            maps[m].limitedRemainingTime = DictToParam.IntToInt(mapDict, "limited_remaining_time");

            // 残り時間が0より大きい場合、設定を行う
            if (0 < maps[m].limitedRemainingTime)
            {
                // 残り時間
                DateTime now = System.DateTime.Now;
                // Converting to UTC and back normally yields the same local wall-clock time as
                // now, so the value used below is local time.
                System.DateTime localTime = now.ToUniversalTime().ToLocalTime();

                // Whole seconds since ConstantValue.Common.UTCDate. The long cast drops the
                // fraction, so 100000.7 seconds becomes 100000.
                long unityTime = (long)localTime.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
                // Adding the remaining seconds gives the deadline as an offset from the same base
                // date.
                long totalTime = unityTime + maps[m].limitedRemainingTime;

                System.DateTime date = ConstantValue.Common.UTCDate;
                // The deadline is UTCDate plus elapsed plus remaining. Example: 100000 seconds
                // elapsed and 3600 remaining give UTCDate plus 103600 seconds, one hour from now
                // less the dropped fraction.
                maps[m].limitedRemainingDateTime = date.AddSeconds((double)totalTime);
            }

            // 表示
            if ("0" == maps[m].singleClearedFlag && "1" == maps[m].singleSelectableFlag)
            {
                // Raises the single-mode new-stage flag for a map whose single_cleared_flag is "0"
                // and single_selectable_flag is "1". The flags are compared as strings, and the
                // coroutine only ever sets them true, never false.
                dataContainer.questProgressData.isSingleNewStage = true;
            }
            if ("0" == maps[m].multiClearedFlag && "1" == maps[m].multiSelectableFlag)
            {
                // Same test for multi mode, using the multi flags.
                dataContainer.questProgressData.isMultiNewStage = true;
            }

            // One frame per map.
            yield return null;
        }

        // Pass 2: worlds. Each map's worlds list is read with the indexer, so a map without worlds
        // throws inside the coroutine, which stops it before Succeeded is called.
        for (var m = 0; m < mapList.Count; m++)
        {
            Dictionary<string, object> mapDict = mapList[m] as Dictionary<string, object>;
            List<System.Object> worldList = mapDict["worlds"] as List<System.Object>;
            maps[m].worlds = new Worlds[worldList.Count];
            for (var w = 0; w < worldList.Count; w++)
            {
                Dictionary<string, object> worldDict = worldList[w] as Dictionary<string, object>;
                maps[m].worlds[w].id = DictToParam.StringToInt(worldDict, "id");
                maps[m].worlds[w].mapId = DictToParam.StringToInt(worldDict, "map_id");
                maps[m].worlds[w].name = DictToParam.StringToString(worldDict, "name");
                maps[m].worlds[w].singleClearedFlag = DictToParam.StringToString(worldDict, "single_cleared_flag");
                maps[m].worlds[w].singleSelectableFlag = DictToParam.IntToString(worldDict, "single_selectable_flag");
                maps[m].worlds[w].multiClearedFlag = DictToParam.StringToString(worldDict, "multi_cleared_flag");
                maps[m].worlds[w].multiSelectableFlag = DictToParam.IntToString(worldDict, "multi_selectable_flag");
                // Worlds use the same remaining-time conversion and the same new-stage test as
                // maps.
                maps[m].worlds[w].limitedRemainingTime = DictToParam.IntToInt(worldDict, "limited_remaining_time");

                // 残り時間が0より大きい場合、設定を行う
                if (0 < maps[m].worlds[w].limitedRemainingTime)
                {
                    // 残り時間
                    DateTime now = System.DateTime.Now;
                    System.DateTime localTime = now.ToUniversalTime().ToLocalTime();

                    long unityTime = (long)localTime.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
                    long totalTime = unityTime + maps[m].worlds[w].limitedRemainingTime;

                    System.DateTime date = ConstantValue.Common.UTCDate;
                    maps[m].worlds[w].limitedRemainingDateTime = date.AddSeconds((double)totalTime);
                }

                // 表示
                if ("0" == maps[m].worlds[w].singleClearedFlag && "1" == maps[m].worlds[w].singleSelectableFlag)
                {
                    dataContainer.questProgressData.isSingleNewStage = true;
                }
                if ("0" == maps[m].worlds[w].multiClearedFlag && "1" == maps[m].worlds[w].multiSelectableFlag)
                {
                    dataContainer.questProgressData.isMultiNewStage = true;
                }

                // One frame per world.
                yield return null;
            }
        }

        // Pass 3: dungeons. The raw lists are walked again from mapList because the passes keep no
        // intermediate dictionaries.
        for (var m = 0; m < mapList.Count; m++)
        {
            Dictionary<string, object> mapDict = mapList[m] as Dictionary<string, object>;
            List<System.Object> worldList = mapDict["worlds"] as List<System.Object>;
            for (var w = 0; w < worldList.Count; w++)
            {
                Dictionary<string, object> worldDict = worldList[w] as Dictionary<string, object>;
                List<System.Object> dungeonList = worldDict["dungeons"] as List<System.Object>;
                maps[m].worlds[w].dungeons = new Dungeons[dungeonList.Count];
                for (var d = 0; d < dungeonList.Count; d++)
                {
                    Dictionary<string, object> dungeonDict = dungeonList[d] as Dictionary<string, object>;
                    maps[m].worlds[w].dungeons[d].id = DictToParam.StringToInt(dungeonDict, "id");
                    maps[m].worlds[w].dungeons[d].worldId = DictToParam.StringToInt(dungeonDict, "world_id");
                    maps[m].worlds[w].dungeons[d].name = DictToParam.StringToString(dungeonDict, "name");
                    maps[m].worlds[w].dungeons[d].singleClearedFlag = DictToParam.StringToString(dungeonDict, "single_cleared_flag");
                    maps[m].worlds[w].dungeons[d].singleSelectableFlag = DictToParam.IntToString(dungeonDict, "single_selectable_flag");
                    maps[m].worlds[w].dungeons[d].multiClearedFlag = DictToParam.StringToString(dungeonDict, "multi_cleared_flag");
                    maps[m].worlds[w].dungeons[d].multiSelectableFlag = DictToParam.IntToString(dungeonDict, "multi_selectable_flag");
                    // Dungeons get the same deadline conversion and new-stage test as maps and
                    // worlds.
                    maps[m].worlds[w].dungeons[d].limitedRemainingTime = DictToParam.IntToInt(dungeonDict, "limited_remaining_time");

                    // 残り時間が0より大きい場合、設定を行う
                    if (0 < maps[m].worlds[w].dungeons[d].limitedRemainingTime)
                    {
                        // 残り時間
                        DateTime now = System.DateTime.Now;
                        System.DateTime localTime = now.ToUniversalTime().ToLocalTime();

                        long unityTime = (long)localTime.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
                        long totalTime = unityTime + maps[m].worlds[w].dungeons[d].limitedRemainingTime;

                        System.DateTime date = ConstantValue.Common.UTCDate;
                        maps[m].worlds[w].dungeons[d].limitedRemainingDateTime = date.AddSeconds((double)totalTime);
                    }

                    // 表示
                    if ("0" == maps[m].worlds[w].dungeons[d].singleClearedFlag && "1" == maps[m].worlds[w].dungeons[d].singleSelectableFlag)
                    {
                        dataContainer.questProgressData.isSingleNewStage = true;
                    }
                    if ("0" == maps[m].worlds[w].dungeons[d].multiClearedFlag && "1" == maps[m].worlds[w].dungeons[d].multiSelectableFlag)
                    {
                        dataContainer.questProgressData.isMultiNewStage = true;
                    }

                    // limited_dungeon_reward is optional. Without it limitedDungeonReward keeps
                    // the default of its freshly allocated array element.
                    if (dungeonDict.ContainsKey("limited_dungeon_reward"))
                    {
                        Dictionary<string, object> limitedDungeonRewardDict = dungeonDict["limited_dungeon_reward"] as Dictionary<string, object>;
                        maps[m].worlds[w].dungeons[d].limitedDungeonReward.id = DictToParam.StringToInt(limitedDungeonRewardDict, "id");
                        maps[m].worlds[w].dungeons[d].limitedDungeonReward.startDate = DictToParam.StringToString(limitedDungeonRewardDict, "start_date");
                        maps[m].worlds[w].dungeons[d].limitedDungeonReward.endDate = DictToParam.StringToString(limitedDungeonRewardDict, "end_date");
                        maps[m].worlds[w].dungeons[d].limitedDungeonReward.name = DictToParam.StringToString(limitedDungeonRewardDict, "name");
                    }
                    // One frame per dungeon.
                    yield return null;
                }
            }
        }

        // Pass 4 reads stages and their reward lists. It yields once per dungeon, not per stage,
        // so all stages of one dungeon are filled in a single frame.
        for (var m = 0; m < mapList.Count; m++)
        {
            Dictionary<string, object> mapDict = mapList[m] as Dictionary<string, object>;
            List<System.Object> worldList = mapDict["worlds"] as List<System.Object>;
            for (var w = 0; w < worldList.Count; w++)
            {
                Dictionary<string, object> worldDict = worldList[w] as Dictionary<string, object>;
                List<System.Object> dungeonList = worldDict["dungeons"] as List<System.Object>;
                for (var d = 0; d < dungeonList.Count; d++)
                {
                    Dictionary<string, object> dungeonDict = dungeonList[d] as Dictionary<string, object>;
                    List<System.Object> stageList = dungeonDict["stages"] as List<System.Object>;
                    // Stages carry no remaining time of their own; only the new-stage test and the
                    // reward data are read for them.
                    maps[m].worlds[w].dungeons[d].stages = new Stages[stageList.Count];
                    for (var s = 0; s < stageList.Count; s++)
                    {
                        Dictionary<string, object> stageDict = stageList[s] as Dictionary<string, object>;
                        maps[m].worlds[w].dungeons[d].stages[s].id = DictToParam.StringToInt(stageDict, "id");
                        maps[m].worlds[w].dungeons[d].stages[s].dungeonId = DictToParam.StringToInt(stageDict, "dungeon_id");
                        maps[m].worlds[w].dungeons[d].stages[s].difficultyLevel = DictToParam.StringToInt(stageDict, "difficulty_level");
                        maps[m].worlds[w].dungeons[d].stages[s].stamina = DictToParam.StringToInt(stageDict, "stamina");
                        maps[m].worlds[w].dungeons[d].stages[s].image1 = DictToParam.StringToString(stageDict, "image1");
                        maps[m].worlds[w].dungeons[d].stages[s].name = DictToParam.StringToString(stageDict, "name");
                        maps[m].worlds[w].dungeons[d].stages[s].singleClearedFlag = DictToParam.StringToString(stageDict, "single_cleared_flag");
                        maps[m].worlds[w].dungeons[d].stages[s].singleSelectableFlag = DictToParam.IntToString(stageDict, "single_selectable_flag");
                        maps[m].worlds[w].dungeons[d].stages[s].multiClearedFlag = DictToParam.StringToString(stageDict, "multi_cleared_flag");
                        maps[m].worlds[w].dungeons[d].stages[s].multiSelectableFlag = DictToParam.IntToString(stageDict, "multi_selectable_flag");

                        // 期間限定情報
                        if (stageDict.ContainsKey("limited_dungeon_stage"))
                        {
                            if (stageDict["limited_dungeon_stage"] != null)
                            {
                                Dictionary<string, object> limitedDungeonStageDict = stageDict["limited_dungeon_stage"] as Dictionary<string, object>;
                                string rewardIconIds = DictToParam.StringToString(limitedDungeonStageDict, "reward_icon_ids");
                                // reward_icon_ids is a comma-separated string split into an array
                                // of strings, so "3,7" becomes {"3", "7"}. No numbers are parsed
                                // here.
                                maps[m].worlds[w].dungeons[d].stages[s].rewardIconIds = rewardIconIds.Split(',');
                            }
                            else
                            {
                                // A limited_dungeon_stage entry holding null clears rewardIconIds,
                                // the same as a missing key, so old icons never linger on a stage.
                                maps[m].worlds[w].dungeons[d].stages[s].rewardIconIds = null;
                            }
                        }
                        else
                        {
                            maps[m].worlds[w].dungeons[d].stages[s].rewardIconIds = null;
                        }


                        // 表示
                        if ("0" == maps[m].worlds[w].dungeons[d].stages[s].singleClearedFlag && "1" == maps[m].worlds[w].dungeons[d].stages[s].singleSelectableFlag)
                        {
                            // Stages raise the same new-stage flags as the levels above, under the
                            // same string test.
                            dataContainer.questProgressData.isSingleNewStage = true;
                        }
                        if ("0" == maps[m].worlds[w].dungeons[d].stages[s].multiClearedFlag && "1" == maps[m].worlds[w].dungeons[d].stages[s].multiSelectableFlag)
                        {
                            dataContainer.questProgressData.isMultiNewStage = true;
                        }

                        // シングル報酬のアイテム情報
                        if (stageDict.ContainsKey("single_reward_items") && stageDict["single_reward_items"] != null)
                        {
                            // single_reward_items is optional and may be null. In those cases
                            // singleReward keeps the default of its new element rather than
                            // becoming an empty array.
                            List<System.Object> rewardList = stageDict["single_reward_items"] as List<System.Object>;
                            maps[m].worlds[w].dungeons[d].stages[s].singleReward = new SingleReward[rewardList.Count];
                            for (var i = 0; i < rewardList.Count; i++)
                            {
                                Dictionary<string, object> rewardDict = rewardList[i] as Dictionary<string, object>;
                                maps[m].worlds[w].dungeons[d].stages[s].singleReward[i].singleRewardItemId = DictToParam.StringToInt(rewardDict, "single_reward_item_id");
                                maps[m].worlds[w].dungeons[d].stages[s].singleReward[i].image1 = DictToParam.StringToString(rewardDict, "image1");
                            }
                        }

                        // マルチ報酬のアイテム情報
                        if (stageDict.ContainsKey("multi_reward_items") && stageDict["multi_reward_items"] != null)
                        {
                            // multi_reward_items follows the same rule as the single list.
                            List<System.Object> rewardList = stageDict["multi_reward_items"] as List<System.Object>;
                            maps[m].worlds[w].dungeons[d].stages[s].multiReward = new MultiReward[rewardList.Count];
                            for (var i = 0; i < rewardList.Count; i++)
                            {
                                Dictionary<string, object> rewardDict = rewardList[i] as Dictionary<string, object>;
                                maps[m].worlds[w].dungeons[d].stages[s].multiReward[i].multiRewardItemId = DictToParam.StringToInt(rewardDict, "multi_reward_item_id");
                                maps[m].worlds[w].dungeons[d].stages[s].multiReward[i].image1 = DictToParam.StringToString(rewardDict, "image1");
                            }
                        }
                    }
                    // The yield that follows each dungeon's stages.
                    yield return null;
                }
            }
        }

        // Called once, from inside the coroutine, after all four passes. The caller of
        // SetQuestProgress has returned long before this.
        Succeeded();
    }

    /// <summary>
    /// クエスト進行情報情報処理
    /// </summary>
    /// <param name="setQuestProgressDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetQuestProgress(Dictionary<string, object> setQuestProgressDict, Action Succeeded, Action<string> Failed)
    {
        // Prepares questProgressData for a fresh map tree and starts SetMapAllData to fill it.
        // Succeeded runs from that coroutine frames later, not from this method. The maps entry is
        // required.
        Debug.Log("SetData::SetQuestProgress()");
        List<System.Object> mapList = setQuestProgressDict["maps"] as List<System.Object>;
        // The maps array is allocated now with the list's length, but its elements are filled over
        // later frames. Anything reading maps before Succeeded sees partly filled entries.
        dataContainer.questProgressData.maps = new Maps[mapList.Count];
        // Both new-stage flags start false and the coroutine only sets them true. Once it
        // finishes, each is true when at least one map, world, dungeon or stage in that mode is
        // selectable and not cleared.
        dataContainer.questProgressData.isSingleNewStage = false;
        dataContainer.questProgressData.isMultiNewStage = false;

        // エリアステージの残り時間を設定
        if (setQuestProgressDict.ContainsKey("limited_remaining_time"))
        {
            if (setQuestProgressDict["limited_remaining_time"] != null)
            {
                // The area-wide remaining seconds are turned into a deadline with the same formula
                // as the map entries.
                dataContainer.questProgressData.limitedRemainingTime = DictToParam.IntToInt(setQuestProgressDict, "limited_remaining_time");

                DateTime now = System.DateTime.Now;
                System.DateTime localTime = now.ToUniversalTime().ToLocalTime();

                long unityTime = (long)localTime.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
                long totalTime = unityTime + dataContainer.questProgressData.limitedRemainingTime;

                System.DateTime date = ConstantValue.Common.UTCDate;
                dataContainer.questProgressData.limitedRemainingDateTime = date.AddSeconds((double)totalTime);
            }
            else
            {
                // A null value is treated like a missing key: the remaining time becomes 0 and
                // limitedRemainingDateTime keeps its previous value.
                dataContainer.questProgressData.limitedRemainingTime = 0;
            }
        }
        else
        {
            dataContainer.questProgressData.limitedRemainingTime = 0;
        }

        // The coroutine runs on this MonoBehaviour. Deactivating or destroying its GameObject
        // stops it, and Succeeded is then never called.
        StartCoroutine(SetMapAllData(dataContainer.questProgressData.maps, mapList, Succeeded));
    }

    /// <summary>
    /// リザルト情報処理
    /// </summary>
    /// <param name="setResultDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetResultData(Dictionary<string, object> setResultDataDict, Action Succeeded, Action<string> Failed)
    {
        // Stores a quest result: rank and experience before the quest, event tokens and, depending
        // on quest type, rewards, cleared ids, helper info and fellow members. The four open flags
        // on questProgressData are reset first, so only SetClearResult can raise them for this
        // result.
        Debug.Log("SetData::SetResultData()");
        ResultData result = dataContainer.resultData;
        QuestProgressData questProgress = dataContainer.questProgressData;
        questProgress.isSingleDungeonOpen = false;
        questProgress.isSingleWorldOpen = false;
        questProgress.isMultiDungeonOpen = false;
        questProgress.isMultiWorldOpen = false;
        // beforeRank is read from userData.Level as it stands at this call. It is the pre-quest
        // rank only while userData has not yet been refreshed with post-quest data.
        result.beforeRank = dataContainer.userData.Level;
        // rank_up and the before values for experience are read as ints from the top level of the
        // response.
        result.rankUp = DictToParam.IntToInt(setResultDataDict, "rank_up");
        result.boforeExp = DictToParam.IntToInt(setResultDataDict, "before_user_exp");
        result.beforeNextExp = DictToParam.IntToInt(setResultDataDict, "before_next_rank_exp");
        result.beforeCurrentExp = DictToParam.IntToInt(setResultDataDict, "before_current_rank_exp");

        // Without event_token, both tokens become the string "0".
        if (setResultDataDict.ContainsKey("event_token"))
        {
            Dictionary<string, object> eventTokenDict = setResultDataDict["event_token"] as Dictionary<string, object>;
            result.rankEventToken = DictToParam.StringToString(eventTokenDict, "rank");
            result.stageEventToken = DictToParam.StringToString(eventTokenDict, "stage");
        }
        else
        {
            result.rankEventToken = "0";
            result.stageEventToken = "0";
        }

        Debug.Log("SetData::SetResultData() questType:" + dataContainer.questData.questType);
        // questType is taken from questData, not from the response, so it decides which parts of
        // the response are read; any other type only logs.
        switch (dataContainer.questData.questType)
        {
            case eQuestType.single:
                // Single quests always pass through SetClearResult, which itself returns at once
                // when the quest was not cleared.
                SetClearResult(setResultDataDict, result, questProgress);
                if (setResultDataDict.ContainsKey("helper_info") == true)
                {
                    Dictionary<string, object> friendDict = setResultDataDict["helper_info"] as Dictionary<string, object>;

                    // A helper_info entry holding null counts as no helper. uid is set to
                    // string.Empty and the other helper fields keep their old values. A missing
                    // key leaves all of them untouched.
                    if (friendDict != null)
                    {
                        result.helperInfo.uid = DictToParam.StringToString(friendDict, "uid");
                        result.helperInfo.userName = DictToParam.StringToString(friendDict, "user_name");
                        result.helperInfo.rank = DictToParam.StringToInt(friendDict, "rank");
                        result.helperInfo.isFriend = DictToParam.StringToInt(friendDict, "is_friend");
                        result.helperInfo.friendRequestable = DictToParam.StringToInt(friendDict, "friend_requestable");
                        result.helperInfo.userCharacterId = DictToParam.StringToInt(friendDict, "user_character_id");
                        result.helperInfo.jobName = DictToParam.StringToString(friendDict, "job_name");
                        result.helperInfo.jobImage = DictToParam.StringToString(friendDict, "job_image");
                        result.helperInfo.image2 = DictToParam.StringToString(friendDict, "image2");
                        result.helperInfo.potentialLevelId = DictToParam.StringToInt(friendDict, "potential_level_id");
                        result.helperInfo.level = DictToParam.StringToInt(friendDict, "level");
                        result.helperInfo.characterType = DictToParam.StringToInt(friendDict, "character_type");
                    }
                    else
                    {
                        Debug.Log("SetData::SetResultData() friend_requestable_user is None");
                        result.helperInfo.uid = string.Empty;
                    }
                }
                break;
            case eQuestType.multi:
                // In multi play the master receives the full clear data. Other members receive
                // only member rewards, and only when the quest was cleared.
                if (dataContainer.dungeonMultiData.IsMaster == true)
                {
                    SetClearResult(setResultDataDict, result, questProgress);
                }
                else
                {
                    if (dataContainer.dungeonMultiData.IsQuestCleared == true)
                    {
                        // got_member_rewards is read with the indexer, so a cleared non-master
                        // result without it throws before Succeeded. Item and character reward
                        // fields are not touched on this path.
                        Dictionary<string, object> gotMember = setResultDataDict["got_member_rewards"] as Dictionary<string, object>;
                        result.gotRewards.rewardExp = DictToParam.IntToInt(gotMember, "member_reward_exp");
                        result.gotRewards.rewardCoin = DictToParam.IntToInt(gotMember, "member_reward_coin");
                        result.gotRewards.rewardAbilityStone = DictToParam.IntToInt(gotMember, "member_reward_ability_stone");
                    }
                }
                // Master and members alike record the members offered for friend requests.
                SetResultMember(setResultDataDict, result);
                break;
            default:
                Debug.Log("SetData::SetResultData() do nothing");
                break;
        }

        Succeeded();
    }

    /// <summary>
    /// クリアリザルト情報処理
    /// </summary>
    /// <param name="setClearResultDict"></param>
    /// <param name="result"></param>
    private void SetClearResult(Dictionary<string, object> setClearResultDict, ResultData result, QuestProgressData progress)
    {
        // Writes rewards and cleared ids only when dungeonMultiData marks the quest as cleared;
        // otherwise gotRewards and cleardQuest keep their previous values. After the stage ids,
        // the checks climb to dungeon, world and map, each step gated by the one before it.
        if (dataContainer.dungeonMultiData.IsQuestCleared == false)
        {
            return;
        }
        // got_rewards and cleared_quest are both required once the quest counts as cleared.
        Dictionary<string, object> gotRewards = setClearResultDict["got_rewards"] as Dictionary<string, object>;
        result.gotRewards.rewardExp = DictToParam.StringToInt(gotRewards, "reward_exp");
        result.gotRewards.rewardCoin = DictToParam.StringToInt(gotRewards, "reward_coin");
        result.gotRewards.rewardAbilityStone = DictToParam.StringToInt(gotRewards, "reward_ability_stone");
        // Item and character reward ids and images are kept as strings, unlike the numeric exp,
        // coin and stone rewards.
        result.gotRewards.rewardItemId = DictToParam.StringToString(gotRewards, "reward_item_id");
        result.gotRewards.rewardItemImageId = DictToParam.StringToString(gotRewards, "reward_item_image1");
        result.gotRewards.rewardCharaId = DictToParam.StringToString(gotRewards, "reward_character_id");
        result.gotRewards.rewardCharaImageId = DictToParam.StringToString(gotRewards, "reward_character_image2");
        Dictionary<string, object> clearedQuest = setClearResultDict["cleared_quest"] as Dictionary<string, object>;
        result.cleardQuest.clearedStageId = DictToParam.StringToInt(clearedQuest, "cleared_stage_id");
        result.cleardQuest.userStageId = DictToParam.StringToInt(clearedQuest, "user_stage_id");
        Debug.Log("SetData::SetResultData() ClearStageId:" + result.cleardQuest.clearedStageId);
        // The test uses clearStageNum, 4. Example: cleared stage 8 gives 8 % 4 = 0, so dungeon ids
        // are read. Stage 7 gives 3, and the method ends after the stage ids. An id of 0 also
        // passes.
        if (result.cleardQuest.clearedStageId % clearStageNum == 0)
        {
            result.cleardQuest.clearedDungeonId = DictToParam.StringToInt(clearedQuest, "cleared_dungeon_id");
            result.cleardQuest.userDungeonId = DictToParam.StringToInt(clearedQuest, "user_dungeon_id");
            // The open flag is raised only when questData says the stage had not been cleared
            // before, so replaying a cleared stage raises nothing. Single and multi modes use
            // separate flags.
            if (dataContainer.questData.isStageCleared == false)
            {
                if (dataContainer.questData.questType == eQuestType.single)
                {
                    progress.isSingleDungeonOpen = true;
                }
                else
                {
                    progress.isMultiDungeonOpen = true;
                }
            }
            else
            {
                Debug.Log("SetData::SetResultData() Stage is Already Cleared");
            }
            Debug.Log("SetData::SetResultData() ClearDungeonId:" + result.cleardQuest.clearedDungeonId);
            // The test uses clearDungeonNum, 6. Example: cleared dungeon 12 gives 12 % 6 = 0, so
            // world ids are read. Dungeon 11 stops here.
            if (result.cleardQuest.clearedDungeonId % clearDungeonNum == 0)
            {
                result.cleardQuest.clearedWorldId = DictToParam.StringToInt(clearedQuest, "cleared_world_id");
                result.cleardQuest.userWorldId = DictToParam.StringToInt(clearedQuest, "user_world_id");
                // isDungeonCleared gates the world-open flag the same way isStageCleared gates the
                // dungeon-open flag.
                if (dataContainer.questData.isDungeonCleared == false)
                {
                    if (dataContainer.questData.questType == eQuestType.single)
                    {
                        progress.isSingleWorldOpen = true;
                    }
                    else
                    {
                        progress.isMultiWorldOpen = true;
                    }
                }
                else
                {
                    Debug.Log("SetData::SetResultData() Dungeon is Already Cleared");
                }
                Debug.Log("SetData::SetResultData() ClearWorldId:" + result.cleardQuest.clearedWorldId);
                // Map ids are read only after the world ids, and only when isWorldCleared is
                // false.
                if (dataContainer.questData.isWorldCleared == false)
                {
                    // Equality, not modulo, against clearWorldNum, 6: world 6 reads the map ids,
                    // world 12 does not.
                    if (result.cleardQuest.clearedWorldId == clearWorldNum)
                    {
                        result.cleardQuest.clearedMapId = DictToParam.StringToInt(clearedQuest, "cleared_map_id");
                        result.cleardQuest.userMapId = DictToParam.StringToInt(clearedQuest, "user_map_id");
                        Debug.Log("SetData::SetResultData() ClearMapId:" + result.cleardQuest.clearedMapId);
                    }
                }
                else
                {
                    Debug.Log("SetData::SetResultData() World is Already Cleared");
                }
            }
        }
    }

    /// <summary>
    /// リザルトメンバー情報処理
    /// </summary>
    /// <param name="setResultMemberDict"></param>
    /// <param name="result"></param>
    private void SetResultMember(Dictionary<string, object> setResultMemberDict, ResultData result)
    {
        // Fills membersInfo from friend_requestable_users. A missing key and a null value both
        // give a zero-length array rather than null, so readers can loop without a null test.
        Debug.Log("SetData::SetResultMember()");
        if (setResultMemberDict.ContainsKey("friend_requestable_users") == true)
        {
            if (setResultMemberDict["friend_requestable_users"] != null)
            {
                // Each entry becomes one MembersInfo element in list order, overwriting every
                // field that element has.
                List<System.Object> membersInfoList = setResultMemberDict["friend_requestable_users"] as List<System.Object>;
                result.membersInfo = new MembersInfo[membersInfoList.Count];
                for (var i = 0; i < membersInfoList.Count; i++)
                {
                    Dictionary<string, object> memberInfoDict = membersInfoList[i] as Dictionary<string, object>;
                    result.membersInfo[i].uid = DictToParam.StringToString(memberInfoDict, "uid");
                    result.membersInfo[i].userName = DictToParam.StringToString(memberInfoDict, "user_name");
                    result.membersInfo[i].rank = DictToParam.StringToInt(memberInfoDict, "rank");
                    result.membersInfo[i].isFriend = DictToParam.StringToInt(memberInfoDict, "is_friend");
                    result.membersInfo[i].friendRequestable = DictToParam.StringToInt(memberInfoDict, "friend_requestable");
                    result.membersInfo[i].userCharacterId = DictToParam.StringToInt(memberInfoDict, "user_character_id");
                    result.membersInfo[i].characterType = DictToParam.StringToInt(memberInfoDict, "character_type");
                    result.membersInfo[i].jobName = DictToParam.StringToString(memberInfoDict, "job_name");
                    result.membersInfo[i].jobImage = DictToParam.StringToString(memberInfoDict, "job_image");
                    result.membersInfo[i].image2 = DictToParam.StringToString(memberInfoDict, "image2");
                    result.membersInfo[i].potentialLevelId = DictToParam.StringToInt(memberInfoDict, "potential_level_id");
                    result.membersInfo[i].level = DictToParam.StringToInt(memberInfoDict, "level");
                }
            }
            else
            {
                dataContainer.resultData.membersInfo = new MembersInfo[0];
                Debug.Log("SetData::SetResultMember() friend_requestable_users.length is zero");
            }
        }
        else
        {
            dataContainer.resultData.membersInfo = new MembersInfo[0];
            Debug.Log("SetData::SetResultMember() friend_requestable_users is None");
        }
    }

    /// <summary>
    /// ユーザーデッキ情報処理
    /// </summary>
    /// <param name="setUserDeckDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetUserDeck(Dictionary<string, object> setUserDeckDict, Action Succeeded, Action<string> Failed)
    {
        // Replaces the deck list and, when supplied, the friend character. This public handler and
        // the private SetUserDeck share a name. The compiler picks the private overload for a
        // UserDecks array with a list, so the call below does not recurse.
        Debug.Log("SetData::SetUserDeck()");

        DeckData deck = dataContainer.deckData;

        // user_decks is required; its count sizes the deck array before the private overload fills
        // it.
        List<System.Object> deckList = setUserDeckDict["user_decks"] as List<System.Object>;
        deck.userDecks = new UserDecks[deckList.Count];
        SetUserDeck(deck.userDecks, deckList);
        // use_friend_character is read with the indexer, so the key must exist. A null value skips
        // the block, and userFriendCharacter keeps the previous friend's fields.
        if (setUserDeckDict["use_friend_character"] != null)
        {
            Dictionary<string, object> friendDict = setUserDeckDict["use_friend_character"] as Dictionary<string, object>;
            deck.userFriendCharacter.userCharacterId = DictToParam.StringToInt(friendDict, "user_character_id");
            deck.userFriendCharacter.characterId = DictToParam.StringToInt(friendDict, "character_id");
            deck.userFriendCharacter.characterName = DictToParam.StringToString(friendDict, "character_name");
            deck.userFriendCharacter.jobId = DictToParam.StringToInt(friendDict, "job_id");
            deck.userFriendCharacter.baseJobId = DictToParam.StringToInt(friendDict, "base_job_id");
            deck.userFriendCharacter.jobName = DictToParam.StringToString(friendDict, "job_name");
            deck.userFriendCharacter.jobImage = DictToParam.StringToString(friendDict, "job_image");
            deck.userFriendCharacter.level = DictToParam.StringToInt(friendDict, "level");
            deck.userFriendCharacter.character_type = DictToParam.StringToInt(friendDict, "character_type");
            deck.userFriendCharacter.hitpoint = DictToParam.StringToInt(friendDict, "hitpoint");
            deck.userFriendCharacter.attack = DictToParam.StringToInt(friendDict, "attack");
            deck.userFriendCharacter.defense = DictToParam.StringToInt(friendDict, "defense");
            deck.userFriendCharacter.heal = DictToParam.StringToInt(friendDict, "heal");
            deck.userFriendCharacter.agility = DictToParam.StringToInt(friendDict, "agility");
            deck.userFriendCharacter.potentialLevelId = DictToParam.StringToInt(friendDict, "potential_level_id");
            deck.userFriendCharacter.potentialLevel = DictToParam.StringToString(friendDict, "potential_level");
            deck.userFriendCharacter.userDiceId = DictToParam.StringToInt(friendDict, "user_dice_id");
            deck.userFriendCharacter.userDiceTypeId = DictToParam.StringToInt(friendDict, "dice_type_id");
            deck.userFriendCharacter.image1 = DictToParam.StringToString(friendDict, "image1");
            deck.userFriendCharacter.image2 = DictToParam.StringToString(friendDict, "image2");
            deck.userFriendCharacter.image3 = DictToParam.StringToString(friendDict, "image3");
            deck.userFriendCharacter.image4 = DictToParam.StringToString(friendDict, "image4");
            deck.userFriendCharacter.image5 = DictToParam.StringToString(friendDict, "image5");
            deck.userFriendCharacter.diceImage1 = DictToParam.StringToString(friendDict, "dice_image1");
            deck.userFriendCharacter.diceLevel = DictToParam.StringToInt(friendDict, "dice_level");
        }

        Succeeded();
    }

    /// <summary>
    /// Fills a caller-sized deck-character array in place. Deck parsing uses it, and so does
    /// SetCharaList for each owned character's user_deck_characters.
    /// </summary>
    private void SetUserDeckCharacters(UserDeckCharacters[] chara, List<System.Object> charaList)
    {
        Debug.Log("SetData::SetUserDeckCharacters() charaList.Count:" + charaList.Count);
        for (var i = 0; i < charaList.Count; i++)
        {
            Dictionary<string, object> deckCharaDict = charaList[i] as Dictionary<string, object>;
            chara[i].id = DictToParam.StringToInt(deckCharaDict, "id");
            chara[i].userCharacterId = DictToParam.StringToInt(deckCharaDict, "user_character_id");
            chara[i].orderNo = DictToParam.StringToInt(deckCharaDict, "order_no");
            chara[i].level = DictToParam.StringToInt(deckCharaDict, "level");
            chara[i].name = DictToParam.StringToString(deckCharaDict, "name");
            chara[i].image1 = DictToParam.StringToString(deckCharaDict, "image1");
            chara[i].image2 = DictToParam.StringToString(deckCharaDict, "image2");
            chara[i].image3 = DictToParam.StringToString(deckCharaDict, "image3");
            chara[i].image4 = DictToParam.StringToString(deckCharaDict, "image4");
            chara[i].image5 = DictToParam.StringToString(deckCharaDict, "image5");
            chara[i].userDiceId = DictToParam.StringToInt(deckCharaDict, "user_dice_id");
            chara[i].diceId = DictToParam.StringToInt(deckCharaDict, "dice_id");
            chara[i].diceLevel = DictToParam.StringToInt(deckCharaDict, "dice_level");
            chara[i].diceImage1 = DictToParam.StringToString(deckCharaDict, "dice_image1");
            chara[i].jobName = DictToParam.StringToString(deckCharaDict, "job_name");
            chara[i].jobId = DictToParam.StringToInt(deckCharaDict, "job_id");
            chara[i].jobImage = DictToParam.StringToString(deckCharaDict, "job_image");
            chara[i].baseJobId = DictToParam.StringToInt(deckCharaDict, "base_job_id");
            chara[i].potentialLevel = DictToParam.StringToString(deckCharaDict, "potential_level");
        }
    }

    /// <summary>
    /// Fills the deck array in place. Each deck's characters are parsed only when
    /// user_deck_characters is non-null. The indexer is used, so the key itself must be present.
    /// </summary>
    private void SetUserDeck(UserDecks[] deck, List<System.Object> deckList)
    {
        Debug.Log("SetData::SetUserDeck() deckList.Count:" + deckList.Count);
        for (var i = 0; i < deckList.Count; i++)
        {
            Dictionary<string, object> deckDict = deckList[i] as Dictionary<string, object>;
            deck[i].id = DictToParam.StringToInt(deckDict, "id");
            deck[i].userId = DictToParam.StringToInt(deckDict, "user_id");
            deck[i].name = DictToParam.StringToString(deckDict, "name");
            deck[i].createdAt = DictToParam.StringToString(deckDict, "created_at");
            deck[i].updatedAt = DictToParam.StringToString(deckDict, "updated_at");
            if (deckDict["user_deck_characters"] != null)
            {
                List<System.Object> deckCharaList = deckDict["user_deck_characters"] as List<System.Object>;
                deck[i].userDeckCharacters = new UserDeckCharacters[deckCharaList.Count];
                SetUserDeckCharacters(deck[i].userDeckCharacters, deckCharaList);
            }
        }
    }

    /// <summary>
    /// キャラ基礎情報情報処理
    /// </summary>
    /// <param name="setCharaInfoDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetCharaInfo(Dictionary<string, object> setCharaInfoDict, Action Succeeded, Action<string> Failed)
    {
        // Copies the base character record and, when present, its after_characters list into
        // charaInfoData. Without that key, afterCharacters keeps whatever array an earlier call
        // stored.
        Debug.Log("SetData::SetCharaInfo()");

        CharaInfoData charaInfo = dataContainer.charaInfoData;

        // キャラの基礎情報をセット
        Dictionary<string, object> charDict = setCharaInfoDict["character"] as Dictionary<string, object>;
        charaInfo.character.id = DictToParam.StringToInt(charDict, "id");
        charaInfo.character.type = DictToParam.StringToInt(charDict, "type");
        charaInfo.character.baseCharacterId = DictToParam.StringToInt(charDict, "base_character_id");
        charaInfo.character.speciesId = DictToParam.StringToInt(charDict, "species_id");
        charaInfo.character.jobId = DictToParam.StringToInt(charDict, "job_id");
        charaInfo.character.baseJobId = DictToParam.StringToInt(charDict, "base_job_id");
        charaInfo.character.name = DictToParam.StringToString(charDict, "name");
        charaInfo.character.hitpoint = DictToParam.StringToInt(charDict, "hitpoint");
        charaInfo.character.attack = DictToParam.StringToInt(charDict, "attack");
        charaInfo.character.defense = DictToParam.StringToInt(charDict, "defense");
        charaInfo.character.heal = DictToParam.StringToInt(charDict, "heal");
        charaInfo.character.agility = DictToParam.StringToInt(charDict, "agility");
        charaInfo.character.battlePosition = DictToParam.StringToInt(charDict, "battle_position");
        charaInfo.character.minAbilityLevel = DictToParam.StringToInt(charDict, "min_ability_level");
        charaInfo.character.maxAbilityLevel = DictToParam.StringToInt(charDict, "max_ability_level");
        charaInfo.character.skillId = DictToParam.StringToInt(charDict, "skill_id");
        charaInfo.character.secretSkillId = DictToParam.StringToInt(charDict, "secret_skill_id");
        charaInfo.character.giftId = DictToParam.StringToInt(charDict, "gift_id");
        charaInfo.character.diceId = DictToParam.StringToInt(charDict, "dice_id");
        charaInfo.character.image1 = DictToParam.StringToString(charDict, "image1");
        charaInfo.character.image2 = DictToParam.StringToString(charDict, "image2");
        charaInfo.character.createdAt = DictToParam.StringToString(charDict, "created_at");
        charaInfo.character.updatedAt = DictToParam.StringToString(charDict, "updated_at");

        if (charDict.ContainsKey("after_characters") == true)
        {
            List<System.Object> charaList = charDict["after_characters"] as List<System.Object>;
            charaInfo.character.afterCharacters = new AfterCharacters[charaList.Count];
            for (var i = 0; i < charaList.Count; i++)
            {
                Dictionary<string, object> afterCharaDict = charaList[i] as Dictionary<string, object>;
                charaInfo.character.afterCharacters[i].id = DictToParam.StringToInt(afterCharaDict, "id");
                charaInfo.character.afterCharacters[i].type = DictToParam.StringToInt(afterCharaDict, "type");
                charaInfo.character.afterCharacters[i].baseCharacterId = DictToParam.StringToInt(afterCharaDict, "base_character_id");
                charaInfo.character.afterCharacters[i].speciesId = DictToParam.StringToInt(afterCharaDict, "species_id");
                charaInfo.character.afterCharacters[i].jobId = DictToParam.StringToInt(afterCharaDict, "job_id");
                charaInfo.character.afterCharacters[i].baseJobId = DictToParam.StringToInt(afterCharaDict, "base_job_id");
                charaInfo.character.afterCharacters[i].name = DictToParam.StringToString(afterCharaDict, "name");
                charaInfo.character.afterCharacters[i].hitpoint = DictToParam.StringToInt(afterCharaDict, "hitpoint");
                charaInfo.character.afterCharacters[i].attack = DictToParam.StringToInt(afterCharaDict, "attack");
                charaInfo.character.afterCharacters[i].defense = DictToParam.StringToInt(afterCharaDict, "defense");
                charaInfo.character.afterCharacters[i].heal = DictToParam.StringToInt(afterCharaDict, "heal");
                charaInfo.character.afterCharacters[i].agility = DictToParam.StringToInt(afterCharaDict, "agility");
                charaInfo.character.afterCharacters[i].battlePosition = DictToParam.StringToInt(afterCharaDict, "battle_position");
                charaInfo.character.afterCharacters[i].minAbilityLevel = DictToParam.StringToInt(afterCharaDict, "min_ability_level");
                charaInfo.character.afterCharacters[i].maxAbilityLevel = DictToParam.StringToInt(afterCharaDict, "max_ability_level");
                charaInfo.character.afterCharacters[i].skillId = DictToParam.StringToInt(afterCharaDict, "skill_id");
                charaInfo.character.afterCharacters[i].secretSkillId = DictToParam.StringToInt(afterCharaDict, "secret_skill_id");
                charaInfo.character.afterCharacters[i].giftId = DictToParam.StringToInt(afterCharaDict, "gift_id");
                charaInfo.character.afterCharacters[i].diceId = DictToParam.StringToInt(afterCharaDict, "dice_id");
                charaInfo.character.afterCharacters[i].image1 = DictToParam.StringToString(afterCharaDict, "image1");
                charaInfo.character.afterCharacters[i].image2 = DictToParam.StringToString(afterCharaDict, "image2");
                charaInfo.character.afterCharacters[i].createdAt = DictToParam.StringToString(afterCharaDict, "created_at");
                charaInfo.character.afterCharacters[i].updatedAt = DictToParam.StringToString(afterCharaDict, "updated_at");
                // has_character is read only for the after-character entries, not for the base
                // record.
                charaInfo.character.afterCharacters[i].hasCharacter = DictToParam.StringToInt(afterCharaDict, "has_character");
            }
        }

        Succeeded();
    }

    /// <summary>
    /// キャラ詳細情報処理
    /// </summary>
    /// <param name="setCharaDetailDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetCharaDetail(Dictionary<string, object> setCharaDetailDict, Action Succeeded, Action<string> Failed)
    {
        // Copies one owned character's details into charaDetailData. Its skills are included when
        // the skills key exists and is non-null; otherwise userCharacterSkills keeps the previous
        // character's skills.
        Debug.Log("SetData::SetCharaDetail()");

        CharaDetailData charaDetail = dataContainer.charaDetailData;

        // 詳細の情報をセット
        Dictionary<string, object> charaDict = setCharaDetailDict["user_character"] as Dictionary<string, object>;
        charaDetail.userCharacter.id = DictToParam.StringToInt(charaDict, "id");
        charaDetail.userCharacter.characterId = DictToParam.StringToInt(charaDict, "character_id");
        charaDetail.userCharacter.characterName = DictToParam.StringToString(charaDict, "character_name");
        charaDetail.userCharacter.jobId = DictToParam.StringToInt(charaDict, "job_id");
        charaDetail.userCharacter.baseJobId = DictToParam.StringToInt(charaDict, "base_job_id");
        charaDetail.userCharacter.jobName = DictToParam.StringToString(charaDict, "job_name");
        charaDetail.userCharacter.jobImage = DictToParam.StringToString(charaDict, "job_image");
        charaDetail.userCharacter.level = DictToParam.StringToInt(charaDict, "level");
        charaDetail.userCharacter.hitpoint = DictToParam.StringToInt(charaDict, "hitpoint");
        charaDetail.userCharacter.attack = DictToParam.StringToInt(charaDict, "attack");
        charaDetail.userCharacter.defense = DictToParam.StringToInt(charaDict, "defense");
        charaDetail.userCharacter.heal = DictToParam.StringToInt(charaDict, "heal");
        charaDetail.userCharacter.agility = DictToParam.StringToInt(charaDict, "agility");
        charaDetail.userCharacter.potentialLevelId = DictToParam.StringToInt(charaDict, "potential_level_id");
        charaDetail.userCharacter.potentialLevel = DictToParam.StringToString(charaDict, "potential_level");
        charaDetail.userCharacter.userDiceId = DictToParam.StringToInt(charaDict, "user_dice_id");
        charaDetail.userCharacter.useFriendFlag = DictToParam.StringToInt(charaDict, "use_friend_flag");
        charaDetail.userCharacter.lockedFlag = DictToParam.StringToInt(charaDict, "locked_flag");
        charaDetail.userCharacter.image1 = DictToParam.StringToString(charaDict, "image1");
        charaDetail.userCharacter.image2 = DictToParam.StringToString(charaDict, "image2");
        charaDetail.userCharacter.image3 = DictToParam.StringToString(charaDict, "image3");
        charaDetail.userCharacter.image4 = DictToParam.StringToString(charaDict, "image4");
        charaDetail.userCharacter.image5 = DictToParam.StringToString(charaDict, "image5");
        charaDetail.userCharacter.description = DictToParam.StringToString(charaDict, "description");
        charaDetail.userCharacter.sound4 = DictToParam.StringToString(charaDict, "sound4");
        charaDetail.userCharacter.userDiceImage1 = DictToParam.StringToString(charaDict, "dice_image1");
        charaDetail.userCharacter.userDiceImage2 = DictToParam.StringToString(charaDict, "dice_image2");
        // character_voice is stored as characterVoiceName, as SetGachaData does for drawn
        // characters.
        charaDetail.userCharacter.characterVoiceName = DictToParam.StringToString(charaDict, "character_voice");

        if (charaDict.ContainsKey("skills") == true && charaDict["skills"] != null)
        {
            List<System.Object> skillList = charaDict["skills"] as List<System.Object>;
            charaDetail.userCharacter.userCharacterSkills = new UserCharacterSkills[skillList.Count];
            SetCharaSkillData(charaDetail.userCharacter.userCharacterSkills, skillList);
        }

        dataContainer.charaDetailData = charaDetail;

        Succeeded();
    }

    /// <summary>
    /// キャラ一覧情報処理
    /// </summary>
    /// <param name="setCharaListDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetCharaList(Dictionary<string, object> setCharaListDict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the owned-character list, each entry with its skills and deck memberships. It
        // then applies the default sort and the sort type the user chose. The character list is
        // required.
        Debug.Log("SetData::SetCharaList()");

        CharaListData charaList = dataContainer.charaListData;

        // 所持キャラクターをセット
        List<System.Object> userCharaList = setCharaListDict["user_characters"] as List<System.Object>;
        charaList.userCharacters = new UserCharacters[userCharaList.Count];
        // charaListIndex gets the same length as userCharacters. Its contents are not written in
        // this method.
        charaList.charaListIndex = new int[userCharaList.Count];
        for (var i = 0; i < userCharaList.Count; i++)
        {
            Dictionary<string, object> userCharaDict = userCharaList[i] as Dictionary<string, object>;
            charaList.userCharacters[i].id = DictToParam.StringToInt(userCharaDict, "id");
            charaList.userCharacters[i].gotAt = DictToParam.StringToString(userCharaDict, "got_at");
            charaList.userCharacters[i].characterId = DictToParam.StringToInt(userCharaDict, "character_id");
            charaList.userCharacters[i].speciesId = DictToParam.StringToInt(userCharaDict, "species_id");
            charaList.userCharacters[i].jobId = DictToParam.StringToInt(userCharaDict, "job_id");
            charaList.userCharacters[i].baseJobId = DictToParam.StringToInt(userCharaDict, "base_job_id");
            charaList.userCharacters[i].jobImage1 = DictToParam.StringToString(userCharaDict, "job_image1");
            charaList.userCharacters[i].level = DictToParam.StringToInt(userCharaDict, "level");
            charaList.userCharacters[i].hitpoint = DictToParam.StringToInt(userCharaDict, "hitpoint");
            charaList.userCharacters[i].attack = DictToParam.StringToInt(userCharaDict, "attack");
            charaList.userCharacters[i].defense = DictToParam.StringToInt(userCharaDict, "defense");
            charaList.userCharacters[i].heal = DictToParam.StringToInt(userCharaDict, "heal");
            charaList.userCharacters[i].agility = DictToParam.StringToInt(userCharaDict, "agility");
            charaList.userCharacters[i].potentialLevelId = DictToParam.StringToInt(userCharaDict, "potential_level_id");
            charaList.userCharacters[i].giftId = DictToParam.StringToInt(userCharaDict, "gift_id");
            charaList.userCharacters[i].lockedFlag = DictToParam.StringToInt(userCharaDict, "locked_flag");
            charaList.userCharacters[i].useFriendFlag = DictToParam.StringToInt(userCharaDict, "use_friend_flag");
            charaList.userCharacters[i].exchangeCoin = DictToParam.StringToInt(userCharaDict, "exchange_coin");
            charaList.userCharacters[i].image1 = DictToParam.StringToString(userCharaDict, "image1");
            charaList.userCharacters[i].image2 = DictToParam.StringToString(userCharaDict, "image2");
            charaList.userCharacters[i].image3 = DictToParam.StringToString(userCharaDict, "image3");
            charaList.userCharacters[i].image4 = DictToParam.StringToString(userCharaDict, "image4");
            charaList.userCharacters[i].image5 = DictToParam.StringToString(userCharaDict, "image5");
            charaList.userCharacters[i].characterName = DictToParam.StringToString(userCharaDict, "character_name");
            // Skills and deck memberships are optional per character. A missing or null entry
            // leaves that field of the new element unset.
            if (userCharaDict.ContainsKey("skills") == true && userCharaDict["skills"] != null)
            {
                List<System.Object> skillList = userCharaDict["skills"] as List<System.Object>;
                charaList.userCharacters[i].userCharacterSkills = new UserCharacterSkills[skillList.Count];
                SetCharaSkillData(charaList.userCharacters[i].userCharacterSkills, skillList);
            }
            if (userCharaDict.ContainsKey("user_deck_characters") == true && userCharaDict["user_deck_characters"] != null)
            {
                List<System.Object> userDeckCharaList = userCharaDict["user_deck_characters"] as List<System.Object>;
                charaList.userCharacters[i].userDeckCharacters = new UserDeckCharacters[userDeckCharaList.Count];
                SetUserDeckCharacters(charaList.userCharacters[i].userDeckCharacters, userDeckCharaList);
            }
        }
        // デフォルトのソート（レアリティ降順、レベル降順、ジョブ降順、ポテンシャル降順、入手日降順）を行う
        dataContainer.charaListData.FirstSort();

        // ソート実行
        charaListSorter.DoSort(dataContainer.windowUpdateData.CharaSortType);

        // Reached after FirstSort and charaListSorter.DoSort with windowUpdateData.CharaSortType,
        // so the list is already ordered when the caller continues.
        Succeeded();
    }

    /// <summary>
    /// Fills the caller-sized skill array with id, name, description and the two flags. Both
    /// SetCharaDetail and SetCharaList use it.
    /// </summary>
    private void SetCharaSkillData(UserCharacterSkills[] skills, List<System.Object> charaList)
    {
        Debug.Log("SetData::SetCharaSkillData()");
        for (var j = 0; j < charaList.Count; j++)
        {
            Dictionary<string, object> skillsDict = charaList[j] as Dictionary<string, object>;
            skills[j].id = DictToParam.StringToInt(skillsDict, "id");
            skills[j].name = DictToParam.StringToString(skillsDict, "name");
            skills[j].description = DictToParam.StringToString(skillsDict, "description");
            skills[j].secretFlag = DictToParam.StringToInt(skillsDict, "secret_flag");
            skills[j].learned_flag = DictToParam.StringToInt(skillsDict, "learned_flag");
        }
    }

    /// <summary>
    /// ダイス詳細情報処理
    /// </summary>
    /// <param name="setDiceDetailDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetDiceDetail(Dictionary<string, object> setDiceDetailDict, Action Succeeded, Action<string> Failed)
    {
        // Copies one owned dice's details into diceListData.diceDetail, including each face's
        // actions. A face without actions keeps no action array, whereas quest-start parsing gives
        // such faces a zero-length one.
        Debug.Log("SetData::SetDiceDetail()");

        DiceListData diceList = dataContainer.diceListData;

        // 所持ダイスの詳細情報をセット
        Dictionary<string, object> diceDict = setDiceDetailDict["user_dice"] as Dictionary<string, object>;
        diceList.diceDetail.id = DictToParam.StringToInt(diceDict, "id");
        diceList.diceDetail.diceId = DictToParam.StringToInt(diceDict, "dice_id");
        diceList.diceDetail.diceTypeId = DictToParam.StringToInt(diceDict, "dice_type_id");
        diceList.diceDetail.name = DictToParam.StringToString(diceDict, "dice_name");
        diceList.diceDetail.jobId = DictToParam.StringToInt(diceDict, "job_id");
        diceList.diceDetail.image1 = DictToParam.StringToString(diceDict, "image1");
        diceList.diceDetail.image2 = DictToParam.StringToString(diceDict, "image2");
        diceList.diceDetail.level = DictToParam.StringToInt(diceDict, "level");
        diceList.diceDetail.count = DictToParam.StringToInt(diceDict, "count");
        diceList.diceDetail.favoriteFlag = DictToParam.StringToInt(diceDict, "favorite_flag");
        // up_level_coin is read as an int for the detail record, as it is for each entry of the
        // dice list.
        diceList.diceDetail.upLevelCoin = DictToParam.StringToInt(diceDict, "up_level_coin");
        // チケットでの表示なのでセットされない
        diceList.diceDetail.selectedFlag = 0;
        // Without numbers the previous detail's faces stay in place.
        if (diceDict.ContainsKey("numbers") == true)
        {
            List<System.Object> diceNumbersList = diceDict["numbers"] as List<System.Object>;
            diceList.diceDetail.numbers = new Numbers[diceNumbersList.Count];
            for (int j = 0; j < diceNumbersList.Count; j++)
            {
                Dictionary<string, object> diceNumberDict = diceNumbersList[j] as Dictionary<string, object>;
                diceList.diceDetail.numbers[j].number = DictToParam.StringToInt(diceNumberDict, "number");
                diceList.diceDetail.numbers[j].diceNumberId = DictToParam.StringToInt(diceNumberDict, "dice_number_id");
                if (diceNumberDict.ContainsKey("actions") == true)
                {
                    List<System.Object> diceActionsList = diceNumberDict["actions"] as List<System.Object>;
                    diceList.diceDetail.numbers[j].diceActions = new DiceActions[diceActionsList.Count];
                    for (int k = 0; k < diceActionsList.Count; k++)
                    {
                        Dictionary<string, object> diceActionDict = diceActionsList[k] as Dictionary<string, object>;
                        diceList.diceDetail.numbers[j].diceActions[k].actionId = DictToParam.StringToInt(diceActionDict, "action_id");
                        diceList.diceDetail.numbers[j].diceActions[k].battleActionTypeId = DictToParam.StringToInt(diceActionDict, "battle_action_type_id");
                        diceList.diceDetail.numbers[j].diceActions[k].actionName = DictToParam.StringToString(diceActionDict, "action_name");
                        diceList.diceDetail.numbers[j].diceActions[k].actionPoint = DictToParam.StringToFloat(diceActionDict, "action_point");
                        diceList.diceDetail.numbers[j].diceActions[k].useHp = DictToParam.StringToInt(diceActionDict, "use_hp");
                        diceList.diceDetail.numbers[j].diceActions[k].turnCount = DictToParam.StringToInt(diceActionDict, "turn_count");
                    }
                }
            }
        }
        Succeeded();
    }

    /// <summary>
    /// ダイス詳細一覧情報処理
    /// </summary>
    /// <param name="setDiceListDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetDiceList(Dictionary<string, object> setDiceListDict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the owned-dice list, each dice with its faces' current actions and, when
        // supplied, next-level actions. It then applies the default and the chosen sort.
        // diceListIndex is resized together with userDices.
        Debug.Log("SetData::SetDiceList()");

        DiceListData diceList = dataContainer.diceListData;

        // 所持ダイスをセット
        List<System.Object> userDiceList = setDiceListDict["user_dices"] as List<System.Object>;
        diceList.userDices = new UserDices[userDiceList.Count];
        diceList.diceListIndex = new int[userDiceList.Count];
        for (var i = 0; i < userDiceList.Count; i++)
        {
            Dictionary<string, object> userDiceDict = userDiceList[i] as Dictionary<string, object>;
            diceList.userDices[i].id = DictToParam.StringToInt(userDiceDict, "id");
            diceList.userDices[i].diceId = DictToParam.StringToInt(userDiceDict, "dice_id");
            diceList.userDices[i].diceTypeId = DictToParam.StringToInt(userDiceDict, "dice_type_id");
            diceList.userDices[i].name = DictToParam.StringToString(userDiceDict, "name");
            diceList.userDices[i].jobId = DictToParam.StringToInt(userDiceDict, "job_id");
            diceList.userDices[i].image1 = DictToParam.StringToString(userDiceDict, "image1");
            diceList.userDices[i].image2 = DictToParam.StringToString(userDiceDict, "image2");
            diceList.userDices[i].level = DictToParam.StringToInt(userDiceDict, "level");
            diceList.userDices[i].count = DictToParam.StringToInt(userDiceDict, "count");
            diceList.userDices[i].favoriteFlag = DictToParam.StringToInt(userDiceDict, "favorite_flag");
            diceList.userDices[i].upLevelCoin = DictToParam.StringToInt(userDiceDict, "up_level_coin");
            // チケットでの表示なのでセットされない
            diceList.userDices[i].selectedFlag = 0;
            if (userDiceDict.ContainsKey("numbers") == true)
            {
                List<System.Object> diceNumbersList = userDiceDict["numbers"] as List<System.Object>;
                diceList.userDices[i].numbers = new Numbers[diceNumbersList.Count];
                for (int j = 0; j < diceNumbersList.Count; j++)
                {
                    Dictionary<string, object> diceNumberDict = diceNumbersList[j] as Dictionary<string, object>;
                    diceList.userDices[i].numbers[j].number = DictToParam.StringToInt(diceNumberDict, "number");
                    diceList.userDices[i].numbers[j].diceNumberId = DictToParam.StringToInt(diceNumberDict, "dice_number_id");
                    if (diceNumberDict.ContainsKey("actions") == true)
                    {
                        List<System.Object> diceActionsList = diceNumberDict["actions"] as List<System.Object>;
                        diceList.userDices[i].numbers[j].diceActions = new DiceActions[diceActionsList.Count];
                        for (int k = 0; k < diceActionsList.Count; k++)
                        {
                            Dictionary<string, object> diceActionDict = diceActionsList[k] as Dictionary<string, object>;
                            diceList.userDices[i].numbers[j].diceActions[k].actionId = DictToParam.StringToInt(diceActionDict, "action_id");
                            diceList.userDices[i].numbers[j].diceActions[k].battleActionTypeId = DictToParam.StringToInt(diceActionDict, "battle_action_type_id");
                            diceList.userDices[i].numbers[j].diceActions[k].actionName = DictToParam.StringToString(diceActionDict, "action_name");
                            diceList.userDices[i].numbers[j].diceActions[k].actionPoint = DictToParam.StringToFloat(diceActionDict, "action_point");
                            diceList.userDices[i].numbers[j].diceActions[k].useHp = DictToParam.StringToInt(diceActionDict, "use_hp");
                            diceList.userDices[i].numbers[j].diceActions[k].turnCount = DictToParam.StringToInt(diceActionDict, "turn_count");
                        }
                    }

                    // next_level_actions may be absent or null. In both cases nextLevelActions
                    // stays unset for that face.
                    if (diceNumberDict.ContainsKey("next_level_actions") && diceNumberDict["next_level_actions"] != null)
                    {
                        List<System.Object> diceActionsList = diceNumberDict["next_level_actions"] as List<System.Object>;
                        diceList.userDices[i].numbers[j].nextLevelActions = new DiceActions[diceActionsList.Count];
                        for (int k = 0; k < diceActionsList.Count; k++)
                        {
                            Dictionary<string, object> diceActionDict = diceActionsList[k] as Dictionary<string, object>;
                            diceList.userDices[i].numbers[j].nextLevelActions[k].actionId = DictToParam.StringToInt(diceActionDict, "action_id");
                            diceList.userDices[i].numbers[j].nextLevelActions[k].battleActionTypeId = DictToParam.StringToInt(diceActionDict, "battle_action_type_id");
                            diceList.userDices[i].numbers[j].nextLevelActions[k].actionName = DictToParam.StringToString(diceActionDict, "action_name");
                            diceList.userDices[i].numbers[j].nextLevelActions[k].actionPoint = DictToParam.StringToFloat(diceActionDict, "action_point");
                            diceList.userDices[i].numbers[j].nextLevelActions[k].useHp = DictToParam.StringToInt(diceActionDict, "use_hp");
                            diceList.userDices[i].numbers[j].nextLevelActions[k].turnCount = DictToParam.StringToInt(diceActionDict, "turn_count");
                        }
                    }
                }
            }
        }
        // デフォルトのソート（レアリティ降順、レベル降順、ジョブ降順、ポテンシャル降順、入手日降順）を行う
        dataContainer.diceListData.FirstSort();

        // ソート実行
        diceListSorter.DoSort(dataContainer.windowUpdateData.DiceSortType);

        // Reached after diceListData.FirstSort and diceListSorter.DoSort with
        // windowUpdateData.DiceSortType.
        Succeeded();
    }

    /// <summary>
    /// アイテム一覧情報処理
    /// </summary>
    /// <param name="setItemListDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetItemList(Dictionary<string, object> setItemListDict, Action Succeeded, Action<string> Failed)
    {
        // Replaces the item list. A null user_items, or any value the as cast cannot turn into a
        // list, stores null rather than an empty array, so readers of userItems must check for
        // null. A missing key throws.
        Debug.Log("SetData::SetItemList()");

        ItemListData itemList = dataContainer.itemListData;

        List<System.Object> userItemList = setItemListDict["user_items"] as List<System.Object>;
        if (userItemList == null)
        {
            Debug.Log("SetData::SetItemList() user_items is None!");
            itemList.userItems = null;
            dataContainer.itemListData.userItems = itemList.userItems;
        }
        else
        {
            // Items are not sorted here, unlike characters, dice, helpers and friends; they stay
            // in response order.
            itemList.userItems = new UserItems[userItemList.Count];
            for (var i = 0; i < userItemList.Count; i++)
            {
                Dictionary<string, object> userItemDict = userItemList[i] as Dictionary<string, object>;
                itemList.userItems[i].id = DictToParam.StringToInt(userItemDict, "id");
                itemList.userItems[i].itemId = DictToParam.StringToInt(userItemDict, "item_id");
                itemList.userItems[i].itemTypeId = DictToParam.StringToInt(userItemDict, "item_type_id");
                itemList.userItems[i].itemEffectId = DictToParam.StringToInt(userItemDict, "item_effect_id");
                itemList.userItems[i].name = DictToParam.StringToString(userItemDict, "name");
                itemList.userItems[i].count = DictToParam.StringToInt(userItemDict, "count");
                itemList.userItems[i].gachaId = DictToParam.StringToInt(userItemDict, "gacha_id");
                itemList.userItems[i].diceId = DictToParam.StringToInt(userItemDict, "dice_id");
                itemList.userItems[i].gainCoin = DictToParam.StringToInt(userItemDict, "gain_coin");
                itemList.userItems[i].exchangeCoin = DictToParam.StringToInt(userItemDict, "exchange_coin");
                itemList.userItems[i].image1 = DictToParam.StringToString(userItemDict, "image1");
                itemList.userItems[i].description = DictToParam.StringToString(userItemDict, "description");
                itemList.userItems[i].lockedFlag = DictToParam.StringToInt(userItemDict, "locked_flag");
            }
        }
        Succeeded();
    }

    // --------------------------------------------------
    // 能力ボード
    // --------------------------------------------------
    /// <summary>
    /// 能力ボードの情報処理
    /// </summary>
    /// <param name="setAbilityboardDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetAbilityboard(Dictionary<string, object> setAbilityboardDict, Action Succeeded, Action<string> Failed)
    {
        // Copies the stone count, the character whose board is shown with its skills, and the
        // board with its abilities into abilityboardData. user_character and abilityboard are
        // required. A character without skills keeps the previous skill array.
        Debug.Log("SetData::SetAbilityboard()");

        AbilityboardData abilityboard = dataContainer.abilityboardData;

        abilityboard.abilityStone = DictToParam.StringToInt(setAbilityboardDict, "ability_stone");

        Dictionary<string, object> userCharDict = setAbilityboardDict["user_character"] as Dictionary<string, object>;
        abilityboard.abilityUserCharacter.id = DictToParam.StringToInt(userCharDict, "id");
        abilityboard.abilityUserCharacter.characterId = DictToParam.StringToInt(userCharDict, "character_id");
        abilityboard.abilityUserCharacter.characterName = DictToParam.StringToString(userCharDict, "character_name");
        abilityboard.abilityUserCharacter.jobName = DictToParam.StringToString(userCharDict, "job_name");
        abilityboard.abilityUserCharacter.jobImage1 = DictToParam.StringToString(userCharDict, "job_image");
        abilityboard.abilityUserCharacter.image1 = DictToParam.StringToString(userCharDict, "image1");
        abilityboard.abilityUserCharacter.image2 = DictToParam.StringToString(userCharDict, "image2");
        abilityboard.abilityUserCharacter.level = DictToParam.StringToInt(userCharDict, "level");
        abilityboard.abilityUserCharacter.characterType = DictToParam.StringToInt(userCharDict, "character_type");
        abilityboard.abilityUserCharacter.hitpoint = DictToParam.StringToInt(userCharDict, "hitpoint");
        abilityboard.abilityUserCharacter.attack = DictToParam.StringToInt(userCharDict, "attack");
        abilityboard.abilityUserCharacter.defense = DictToParam.StringToInt(userCharDict, "defense");
        abilityboard.abilityUserCharacter.heal = DictToParam.StringToInt(userCharDict, "heal");
        abilityboard.abilityUserCharacter.agility = DictToParam.StringToInt(userCharDict, "agility");
        abilityboard.abilityUserCharacter.potentialLevelId = DictToParam.StringToInt(userCharDict, "potential_level_id");
        abilityboard.abilityUserCharacter.potentialLevel = DictToParam.StringToString(userCharDict, "potential_level");
        abilityboard.abilityUserCharacter.userDiceId = DictToParam.StringToInt(userCharDict, "user_dice_id");
        abilityboard.abilityUserCharacter.useFriendFlag = DictToParam.StringToInt(userCharDict, "use_friend_flag");
        abilityboard.abilityUserCharacter.lockedFlag = DictToParam.StringToInt(userCharDict, "locked_flag");
        if (userCharDict.ContainsKey("skills") == true)
        {
            List<System.Object> skillList = userCharDict["skills"] as List<System.Object>;
            abilityboard.abilityUserCharacter.abilityUserCharacterSkills = new AbilityUserCharacterSkills[skillList.Count];
            for (var i = 0; i < skillList.Count; i++)
            {
                Dictionary<string, object> skillsDict = skillList[i] as Dictionary<string, object>;
                abilityboard.abilityUserCharacter.abilityUserCharacterSkills[i].id = DictToParam.StringToInt(skillsDict, "id");
                abilityboard.abilityUserCharacter.abilityUserCharacterSkills[i].skillName = DictToParam.StringToString(skillsDict, "name");
                abilityboard.abilityUserCharacter.abilityUserCharacterSkills[i].description = DictToParam.StringToString(skillsDict, "description");
                // The skill flags are read with IntToInt here, unlike SetCharaSkillData, which
                // uses StringToInt for the same keys.
                abilityboard.abilityUserCharacter.abilityUserCharacterSkills[i].secretFlag = DictToParam.IntToInt(skillsDict, "secret_flag");
                abilityboard.abilityUserCharacter.abilityUserCharacterSkills[i].learnedFlag = DictToParam.IntToInt(skillsDict, "learned_flag");
            }
        }
        Dictionary<string, object> abilityboardDict = setAbilityboardDict["abilityboard"] as Dictionary<string, object>;
        abilityboard.abilityboard.id = DictToParam.StringToInt(abilityboardDict, "id");
        abilityboard.abilityboard.userCharacterId = DictToParam.StringToInt(abilityboardDict, "user_character_id");
        abilityboard.abilityboard.abilityboardNo = DictToParam.StringToInt(abilityboardDict, "abilityboard_no");
        abilityboard.abilityboard.potentialLevelId = DictToParam.StringToInt(abilityboardDict, "potential_level_id");
        abilityboard.abilityboard.abilityLevel = DictToParam.StringToInt(abilityboardDict, "ability_level");
        // The board's learned_flag is kept as a string, and so is each ability's.
        abilityboard.abilityboard.learnedFlag = DictToParam.StringToString(abilityboardDict, "learned_flag");
        // abilities is required; its count sizes the array that SetAbilities fills.
        List<System.Object> abilityList = abilityboardDict["abilities"] as List<System.Object>;
        abilityboard.abilityboard.abilities = new Abilities[abilityList.Count];
        SetAbilities(abilityboard.abilityboard.abilities, abilityList);

        Succeeded();
    }

    /// <summary>
    /// Fills the caller-sized ability array in place, one element per entry, overwriting every
    /// field it sets.
    /// </summary>
    private void SetAbilities(Abilities[] abilities, List<System.Object> abilityDetail)
    {
        Debug.Log("SetData::SetAbilities()");
        for (var i = 0; i < abilityDetail.Count; i++)
        {
            Dictionary<string, object> abilityDict = abilityDetail[i] as Dictionary<string, object>;
            abilities[i].id = DictToParam.StringToInt(abilityDict, "id");
            abilities[i].abilityboardRound = DictToParam.StringToInt(abilityDict, "abilityboard_round");
            abilities[i].abilityTypeId = DictToParam.StringToInt(abilityDict, "ability_type_id");
            abilities[i].abilityName = DictToParam.StringToString(abilityDict, "ability_name");
            abilities[i].abilityStone = DictToParam.StringToInt(abilityDict, "ability_stone");
            abilities[i].point = DictToParam.StringToInt(abilityDict, "point");
            abilities[i].learnedFlag = DictToParam.StringToString(abilityDict, "learned_flag");
            abilities[i].skillName = DictToParam.StringToString(abilityDict, "skill_name");
            abilities[i].skillDescription = DictToParam.StringToString(abilityDict, "skill_description");
        }
    }

    /// <summary>
    /// 能力値ボードの解放処理
    /// </summary>
    /// <param name="setOpenAbilityDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetOpenAbility(Dictionary<string, object> setOpenAbilityDict, Action Succeeded, Action<string> Failed)
    {
        // Builds a new OpenAbility from the response to an ability being unlocked, then publishes
        // it. The stone count goes to userData and the object replaces abilityboard.openAbility.
        // Because the object is new, parts absent from the response keep OpenAbility's defaults
        // rather than earlier values.
        Debug.Log("SetData::SetOpenAbility()");

        OpenAbility newOpenAbility = new OpenAbility();

        // リストにするデータ
        // 現在のアビリティーストーン量
        newOpenAbility.abilityStone = DictToParam.IntToInt(setOpenAbilityDict, "ability_stone");
        // 開けた能力のラウンド
        newOpenAbility.abilityboardRound = DictToParam.IntToInt(setOpenAbilityDict, "abilityboard_round");
        // 強化された能力名
        newOpenAbility.skillName = DictToParam.StringToString(setOpenAbilityDict, "skill_name");
        // 強化された能力の詳細
        newOpenAbility.skillDescription = DictToParam.StringToString(setOpenAbilityDict, "skill_description");

        // リストにしないデータ
        // 解放後に変更したキャラクターの情報（変更がない場合はNULLに設定した）
        // key:after_user_character value:Dictionary<string, object>
        Dictionary<string, object> afterUserCharDict = null;
        // A missing after_user_character, or one that is not a dictionary, leaves
        // afterUserCharDict null, and then none of the character fields are set.
        if (setOpenAbilityDict.ContainsKey("after_user_character") == true)
        {
            afterUserCharDict = setOpenAbilityDict["after_user_character"] as Dictionary<string, object>;
        }

        // 変更したキャラクターの情報の場合、それぞれのデータを設定する
        if (afterUserCharDict != null)
        {
            // 解放する能力を持っているキャラクターのユニークID
            newOpenAbility.abilityUserCharacter.id = DictToParam.StringToInt(afterUserCharDict, "id");
            // 解放した能力を持っているキャラクターのID
            newOpenAbility.abilityUserCharacter.characterId = DictToParam.StringToInt(afterUserCharDict, "character_id");
            // 解放した能力を持っているキャラクターの名前
            newOpenAbility.abilityUserCharacter.characterName = DictToParam.StringToString(afterUserCharDict, "character_name");
            // 解放した能力を持っているキャラクターの詳細
            newOpenAbility.abilityUserCharacter.description = DictToParam.StringToString(afterUserCharDict, "description");
            // 解放した能力を持っているキャラクターのアイコン画像
            newOpenAbility.abilityUserCharacter.image1 = DictToParam.StringToString(afterUserCharDict, "image1");
            // 解放した能力を持っているキャラクターの画像
            newOpenAbility.abilityUserCharacter.image2 = DictToParam.StringToString(afterUserCharDict, "image2");
            // 解放した能力を持っているキャラクターの画像
            newOpenAbility.abilityUserCharacter.image3 = DictToParam.StringToString(afterUserCharDict, "image3");
            // 解放した能力を持っているキャラクターの画像
            newOpenAbility.abilityUserCharacter.image4 = DictToParam.StringToString(afterUserCharDict, "image4");
            // 解放した能力を持っているキャラクターの画像
            newOpenAbility.abilityUserCharacter.image5 = DictToParam.StringToString(afterUserCharDict, "image5");
            // 解放した能力を持っているキャラクターのジョブID
            newOpenAbility.abilityUserCharacter.jobId = DictToParam.StringToInt(afterUserCharDict, "job_id");
            // 解放した能力を持っているキャラクターのジョブ名
            newOpenAbility.abilityUserCharacter.jobName = DictToParam.StringToString(afterUserCharDict, "job_name");
            // 解放した能力を持っているキャラクターの基本ジョブのID
            newOpenAbility.abilityUserCharacter.baseJobId = DictToParam.StringToInt(afterUserCharDict, "base_job_id");
            // 解放した能力を持っているキャラクターのジョブの画像
            newOpenAbility.abilityUserCharacter.jobImage1 = DictToParam.StringToString(afterUserCharDict, "job_image");
            // 解放した能力を持っているキャラクターのレベル
            newOpenAbility.abilityUserCharacter.level = DictToParam.StringToInt(afterUserCharDict, "level");
            // 解放した能力を持っているキャラクターのヒットポイント値
            newOpenAbility.abilityUserCharacter.hitpoint = DictToParam.StringToInt(afterUserCharDict, "hitpoint");
            // 解放した能力を持っているキャラクターの攻撃力値
            newOpenAbility.abilityUserCharacter.attack = DictToParam.StringToInt(afterUserCharDict, "attack");
            // 解放した能力を持っているキャラクターの防御力値
            newOpenAbility.abilityUserCharacter.defense = DictToParam.StringToInt(afterUserCharDict, "defense");
            // 解放した能力を持っているキャラクターの回復力値
            newOpenAbility.abilityUserCharacter.heal = DictToParam.StringToInt(afterUserCharDict, "heal");
            // 解放した能力を持っているキャラクターの俊敏性値
            newOpenAbility.abilityUserCharacter.agility = DictToParam.StringToInt(afterUserCharDict, "agility");
            // 解放した能力を持っているキャラクターのポテンシャルレベルID
            newOpenAbility.abilityUserCharacter.potentialLevelId = DictToParam.StringToInt(afterUserCharDict, "potential_level_id");
            // 解放した能力を持っているキャラクターのダイス設定ID
            newOpenAbility.abilityUserCharacter.userDiceId = DictToParam.StringToInt(afterUserCharDict, "user_dice_id");
            // 解放した能力を持っているキャラクターのダイスの個数
            newOpenAbility.abilityUserCharacter.diceCount = DictToParam.StringToInt(afterUserCharDict, "dice_count");
            // 解放した能力を持っているキャラクターのダイスのジョブID
            newOpenAbility.abilityUserCharacter.diceTypeId = DictToParam.StringToInt(afterUserCharDict, "dice_type_id");

            // キャラクターのスキルの情報（変更がない場合はNULLに設定した）
            // key:skills value:List<System.Object>
            List<System.Object> skillList = null;
            // Skills follow the same pattern: an absent key or a value of the wrong type leaves
            // the skill array unset.
            if (afterUserCharDict.ContainsKey("skills") == true)
            {
                skillList = afterUserCharDict["skills"] as List<System.Object>;
            }

            if (skillList != null)
            {
                // 解放した能力を持っているキャラクターのスキル情報をセットする処理
                newOpenAbility.abilityUserCharacter.abilityUserCharacterSkills = new AbilityUserCharacterSkills[skillList.Count];
                for (var i = 0; i < skillList.Count; i++)
                {
                    Dictionary<string, object> skillsDict = skillList[i] as Dictionary<string, object>;
                    newOpenAbility.abilityUserCharacter.abilityUserCharacterSkills[i].id = DictToParam.StringToInt(skillsDict, "id");
                    newOpenAbility.abilityUserCharacter.abilityUserCharacterSkills[i].skillName = DictToParam.StringToString(skillsDict, "name");
                    newOpenAbility.abilityUserCharacter.abilityUserCharacterSkills[i].description = DictToParam.StringToString(skillsDict, "description");
                    newOpenAbility.abilityUserCharacter.abilityUserCharacterSkills[i].secretFlag = DictToParam.IntToInt(skillsDict, "secret_flag");
                    newOpenAbility.abilityUserCharacter.abilityUserCharacterSkills[i].learnedFlag = DictToParam.IntToInt(skillsDict, "learned_flag");
                }
            }
        }

        // 強化されたステータス情報
        // key:opened_abilities value:List<System.Object>
        List<System.Object> openAbilityList = null;
        if (setOpenAbilityDict.ContainsKey("opened_abilities") == true)
        {
            openAbilityList = setOpenAbilityDict["opened_abilities"] as List<System.Object>;
        }

        // An empty or missing opened_abilities list leaves openedAbilities unset rather than
        // zero-length.
        if (openAbilityList != null && openAbilityList.Count > 0)
        {
            newOpenAbility.openedAbilities = new OpenedAbilityData[openAbilityList.Count];
            for (var i = 0; i < openAbilityList.Count; i++)
            {
                Dictionary<string, object> openAbilityDict = openAbilityList[i] as Dictionary<string, object>;
                newOpenAbility.openedAbilities[i].abilityTypeId = DictToParam.StringToInt(openAbilityDict, "ability_type_id");
                newOpenAbility.openedAbilities[i].abilityName = DictToParam.StringToString(openAbilityDict, "ability_name");
                newOpenAbility.openedAbilities[i].upAbilityPoint = DictToParam.StringToInt(openAbilityDict, "up_ability_point");
            }
        }

        // 現在のアビリティーストーン値をセットする処理
        dataContainer.userData.AbilityStone = newOpenAbility.abilityStone;

        // アビリティボードデータに解放した情報をセットする処理
        dataContainer.abilityboardData.abilityboard.openAbility = newOpenAbility;

        // Runs after userData.AbilityStone has taken the response's stone count and the new object
        // has been stored on the board.
        Succeeded();
    }

    // --------------------------------------------------
    // ヘルパー処理
    // --------------------------------------------------
    /// <summary>
    /// ヘルパーデータ処理
    /// </summary>
    /// <param name="setHelperDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetHelperData(Dictionary<string, object> setHelperDataDict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the helper list and its index array, then applies the default sort and the
        // helper sort type. The response's defense value is stored in the field named defence.
        Debug.Log("SetData::SetHelperData()");

        HelperData helperData = dataContainer.helperData;

        // helpers is required; its count sizes both the list and helperListIndex.
        List<System.Object> helperList = setHelperDataDict["helpers"] as List<System.Object>;
        helperData.helperList = new Helper[helperList.Count];
        helperData.helperListIndex = new int[helperList.Count];
        for (var i = 0; i < helperList.Count; i++)
        {
            Dictionary<string, object> helpersDict = helperList[i] as Dictionary<string, object>;
            helperData.helperList[i].uid = DictToParam.StringToString(helpersDict, "uid");
            helperData.helperList[i].userName = DictToParam.StringToString(helpersDict, "user_name");
            helperData.helperList[i].rank = DictToParam.StringToInt(helpersDict, "rank");
            helperData.helperList[i].isFriend = DictToParam.StringToInt(helpersDict, "is_friend");
            helperData.helperList[i].friendSeq = DictToParam.StringToInt(helpersDict, "friend_seq");
            helperData.helperList[i].userCharacterId = DictToParam.StringToInt(helpersDict, "user_character_id");
            helperData.helperList[i].speciesId = DictToParam.StringToInt(helpersDict, "species_id");
            helperData.helperList[i].speciesName = DictToParam.StringToString(helpersDict, "species_name");
            helperData.helperList[i].jobId = DictToParam.StringToInt(helpersDict, "job_id");
            helperData.helperList[i].jobName = DictToParam.StringToString(helpersDict, "job_name");
            helperData.helperList[i].image2 = DictToParam.StringToString(helpersDict, "image2");
            helperData.helperList[i].potentialLevelId = DictToParam.StringToInt(helpersDict, "potential_level_id");
            helperData.helperList[i].level = DictToParam.StringToInt(helpersDict, "level");
            helperData.helperList[i].character_type = DictToParam.StringToInt(helpersDict, "character_type");
            helperData.helperList[i].hitpoint = DictToParam.StringToInt(helpersDict, "hitpoint");
            helperData.helperList[i].attack = DictToParam.StringToInt(helpersDict, "attack");
            helperData.helperList[i].defence = DictToParam.StringToInt(helpersDict, "defense");
            helperData.helperList[i].heal = DictToParam.StringToInt(helpersDict, "heal");
            helperData.helperList[i].agility = DictToParam.StringToInt(helpersDict, "agility");
            helperData.helperList[i].userDiceId = DictToParam.StringToInt(helpersDict, "user_dice_id");
            helperData.helperList[i].diceId = DictToParam.StringToInt(helpersDict, "dice_id");
            helperData.helperList[i].diceLevel = DictToParam.StringToInt(helpersDict, "dice_level");
            helperData.helperList[i].diceImage1 = DictToParam.StringToString(helpersDict, "dice_image1");
            helperData.helperList[i].diceImage2 = DictToParam.StringToString(helpersDict, "dice_image2");
            helperData.helperList[i].jobImage = DictToParam.StringToString(helpersDict, "job_image");
        }
        // デフォルトのソート（レアリティ降順、レベル降順、ジョブ降順、ポテンシャル降順、入手日降順）を行う
        dataContainer.helperData.FirstSort();

        // ソート実行
        helperListSorter.DoSort(dataContainer.windowUpdateData.HelperSortType);

        // Reached after helperData.FirstSort and helperListSorter.DoSort with
        // windowUpdateData.HelperSortType.
        Succeeded();
    }

    // --------------------------------------------------
    // ガチャ処理
    // --------------------------------------------------
    /// <summary>
    /// ガチャ情報処理
    /// </summary>
    /// <param name="setGachaInfoDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetGachaInfo(Dictionary<string, object> setGachaInfoDict, Action Succeeded, Action<string> Failed)
    {
        // Refreshes the gacha badge time and rebuilds the gacha list, each gacha with its
        // characters. time, gachas and every gacha_characters entry are read with the indexer, so
        // any of them missing throws before Succeeded.
        Debug.Log("SetData::SetGachaInfo()");

        GachaInfoData gachaInfoData = dataContainer.gachaInfoData;

        BadgeData badgeData = dataContainer.badgeData;
        // A null time sets LastCallGachaInfoTime to -1; any other value is read as an int.
        if (setGachaInfoDict["time"] == null)
        {
            Debug.Log("SetData::SetGachaInfo() time is None!");
            badgeData.LastCallGachaInfoTime = -1;
        }
        else
        {
            badgeData.LastCallGachaInfoTime = DictToParam.IntToInt(setGachaInfoDict, "time");
        }

        List<System.Object> gachaInfoList = setGachaInfoDict["gachas"] as List<System.Object>;
        gachaInfoData.gachaInfo = new GachaInfo[gachaInfoList.Count];
        for (var i = 0; i < gachaInfoList.Count; i++)
        {
            Dictionary<string, object> gachasDict = gachaInfoList[i] as Dictionary<string, object>;
            // The gacha id and both sapphire prices are kept as strings.
            gachaInfoData.gachaInfo[i].id = DictToParam.StringToString(gachasDict, "id");
            gachaInfoData.gachaInfo[i].name = DictToParam.StringToString(gachasDict, "name");
            gachaInfoData.gachaInfo[i].sapphire = DictToParam.StringToString(gachasDict, "sapphire");
            gachaInfoData.gachaInfo[i].sapphireTenTimes = DictToParam.StringToString(gachasDict, "sapphire_ten_times");
            gachaInfoData.gachaInfo[i].description = DictToParam.StringToString(gachasDict, "description");
            gachaInfoData.gachaInfo[i].image1 = DictToParam.StringToString(gachasDict, "image1");

            List<System.Object> gachaCharaList = gachasDict["gacha_characters"] as List<System.Object>;
            gachaInfoData.gachaInfo[i].gachaCharacters = new GachaCharacters[gachaCharaList.Count];
            SetGachaCharacterList(gachaInfoData.gachaInfo[i].gachaCharacters, gachaCharaList);
        }

        Succeeded();
    }

    /// <summary>
    /// ガチャキャラ情報処理
    /// </summary>
    /// <param name="gachaChara"></param>
    /// <param name="gachaCharaList"></param>
    private void SetGachaCharacterList(GachaCharacters[] gachaChara, List<System.Object> gachaCharaList)
    {
        // Fills the caller-sized character array of one gacha in place.
        Debug.Log("SetData::SetGachaCharacterList()");
        for (var j = 0; j < gachaCharaList.Count; j++)
        {
            Dictionary<string, object> gachaCharaDict = gachaCharaList[j] as Dictionary<string, object>;
            gachaChara[j].characterId = DictToParam.StringToInt(gachaCharaDict, "character_id");
            gachaChara[j].characterName = DictToParam.StringToString(gachaCharaDict, "character_name");
            gachaChara[j].speciesName = DictToParam.StringToString(gachaCharaDict, "species_name");
            gachaChara[j].jobId = DictToParam.StringToInt(gachaCharaDict, "job_id");
            gachaChara[j].jobName = DictToParam.StringToString(gachaCharaDict, "job_name");
            gachaChara[j].jobImage1 = DictToParam.StringToString(gachaCharaDict, "job_image1");
            gachaChara[j].hitpoint = DictToParam.StringToInt(gachaCharaDict, "hitpoint");
            gachaChara[j].attack = DictToParam.StringToInt(gachaCharaDict, "attack");
            gachaChara[j].defense = DictToParam.StringToInt(gachaCharaDict, "defense");
            gachaChara[j].heal = DictToParam.StringToInt(gachaCharaDict, "heal");
            gachaChara[j].agility = DictToParam.StringToInt(gachaCharaDict, "agility");
            gachaChara[j].battlePosition = DictToParam.StringToInt(gachaCharaDict, "battle_position");
            gachaChara[j].image1 = DictToParam.StringToString(gachaCharaDict, "image1");
            gachaChara[j].image2 = DictToParam.StringToString(gachaCharaDict, "image2");
        }
    }

    /// <summary>
    /// ガチャボタン押下情報処理
    /// </summary>
    /// <param name="setGachaDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetGachaData(Dictionary<string, object> setGachaDataDict, Action Succeeded, Action<string> Failed)
    {
        // Replaces gachaCharaList with the characters just drawn. is_new and is_first go through
        // BoolToBool, and the remaining fields through the string readers.
        Debug.Log("SetData::SetGachaData()");

        GachaData gachaData = dataContainer.gachaData;

        List<System.Object> gotCharacterList = setGachaDataDict["got_characters"] as List<System.Object>;
        gachaData.gachaCharaList = new GachaChara[gotCharacterList.Count];
        for (var i = 0; i < gotCharacterList.Count; i++)
        {
            Dictionary<string, object> gachaCharaDict = gotCharacterList[i] as Dictionary<string, object>;
            gachaData.gachaCharaList[i].id = DictToParam.StringToInt(gachaCharaDict, "id");
            gachaData.gachaCharaList[i].characterId = DictToParam.StringToInt(gachaCharaDict, "character_id");
            gachaData.gachaCharaList[i].characterName = DictToParam.StringToString(gachaCharaDict, "character_name");
            gachaData.gachaCharaList[i].description = DictToParam.StringToString(gachaCharaDict, "description");
            gachaData.gachaCharaList[i].image1 = DictToParam.StringToString(gachaCharaDict, "image1");
            gachaData.gachaCharaList[i].image2 = DictToParam.StringToString(gachaCharaDict, "image2");
            gachaData.gachaCharaList[i].image3 = DictToParam.StringToString(gachaCharaDict, "image3");
            gachaData.gachaCharaList[i].image4 = DictToParam.StringToString(gachaCharaDict, "image4");
            gachaData.gachaCharaList[i].image5 = DictToParam.StringToString(gachaCharaDict, "image5");
            gachaData.gachaCharaList[i].jobId = DictToParam.StringToInt(gachaCharaDict, "job_id");
            gachaData.gachaCharaList[i].jobName = DictToParam.StringToString(gachaCharaDict, "job_name");
            gachaData.gachaCharaList[i].jobImage1 = DictToParam.StringToString(gachaCharaDict, "job_image1");
            gachaData.gachaCharaList[i].hitpoint = DictToParam.StringToInt(gachaCharaDict, "hitpoint");
            gachaData.gachaCharaList[i].attack = DictToParam.StringToInt(gachaCharaDict, "attack");
            gachaData.gachaCharaList[i].defense = DictToParam.StringToInt(gachaCharaDict, "defense");
            gachaData.gachaCharaList[i].heal = DictToParam.StringToInt(gachaCharaDict, "heal");
            gachaData.gachaCharaList[i].agility = DictToParam.StringToInt(gachaCharaDict, "agility");
            gachaData.gachaCharaList[i].potentialLevelId = DictToParam.StringToInt(gachaCharaDict, "potential_level_id");
            gachaData.gachaCharaList[i].userDiceId = DictToParam.StringToInt(gachaCharaDict, "user_dice_id");
            gachaData.gachaCharaList[i].diceCount = DictToParam.StringToInt(gachaCharaDict, "dice_count");
            gachaData.gachaCharaList[i].isNew = DictToParam.BoolToBool(gachaCharaDict, "is_new");
            gachaData.gachaCharaList[i].isFirst = DictToParam.BoolToBool(gachaCharaDict, "is_first");
            gachaData.gachaCharaList[i].sound4 = DictToParam.StringToString(gachaCharaDict, "sound4");
            gachaData.gachaCharaList[i].characterVoiceName = DictToParam.StringToString(gachaCharaDict, "character_voice");
        }
        Succeeded();
    }

    /// <summary>
    /// フレンド情報処理
    /// </summary>
    /// <param name="setFriendDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetFriendData(Dictionary<string, object> setFriendDataDict, Action Succeeded, Action<string> Failed)
    {
        // Refreshes the friend badge time and the friend list. A null user_friends gives a
        // zero-length list. The default and chosen sorts run in both cases.
        Debug.Log("SetData::SetFriendData()");

        FriendData friendData = dataContainer.friendData;

        BadgeData badgeData = dataContainer.badgeData;
        // time is read with the indexer, so the key must exist. Only a null value takes the -1
        // branch.
        if (setFriendDataDict["time"] == null)
        {
            Debug.Log("SetData::SetFriendData() time is None!");
            badgeData.LastCallFriendListTime = -1;
        }
        else
        {
            badgeData.LastCallFriendListTime = DictToParam.IntToInt(setFriendDataDict, "time");
        }

        // The key must exist here too. Only a null value gives the empty list.
        if (setFriendDataDict["user_friends"] == null)
        {
            Debug.Log("SetData::SetFriendData() user_friends is None!");
            friendData.friendList = new FriendData.FriendList[0];
        }
        else
        {
            List<System.Object> userFriendList = setFriendDataDict["user_friends"] as List<System.Object>;
            friendData.friendList = new FriendData.FriendList[userFriendList.Count];
            friendData.friendListIndex = new int[userFriendList.Count];
            for (var i = 0; i < userFriendList.Count; i++)
            {
                Dictionary<string, object> userFriendDict = userFriendList[i] as Dictionary<string, object>;
                friendData.friendList[i].id = DictToParam.StringToInt(userFriendDict, "id");
                friendData.friendList[i].uid = DictToParam.StringToString(userFriendDict, "uid");
                friendData.friendList[i].name = DictToParam.StringToString(userFriendDict, "name");
                friendData.friendList[i].rank = DictToParam.StringToInt(userFriendDict, "rank");
                friendData.friendList[i].userCharacterId = DictToParam.StringToInt(userFriendDict, "user_character_id");
                friendData.friendList[i].level = DictToParam.StringToInt(userFriendDict, "level");
                friendData.friendList[i].potentialLevelId = DictToParam.StringToInt(userFriendDict, "potential_level_id");
                friendData.friendList[i].hitpoint = DictToParam.StringToInt(userFriendDict, "hitpoint");
                friendData.friendList[i].attack = DictToParam.StringToInt(userFriendDict, "attack");
                friendData.friendList[i].defense = DictToParam.StringToInt(userFriendDict, "defense");
                friendData.friendList[i].heal = DictToParam.StringToInt(userFriendDict, "heal");
                friendData.friendList[i].agility = DictToParam.StringToInt(userFriendDict, "agility");
                friendData.friendList[i].speciesId = DictToParam.StringToInt(userFriendDict, "species_id");
                friendData.friendList[i].jobId = DictToParam.StringToInt(userFriendDict, "job_id");
                friendData.friendList[i].friendSeq = DictToParam.StringToInt(userFriendDict, "friend_seq");
                friendData.friendList[i].image2 = DictToParam.StringToString(userFriendDict, "image2");
                friendData.friendList[i].jobName = DictToParam.StringToString(userFriendDict, "job_name");
                friendData.friendList[i].jobImage = DictToParam.StringToString(userFriendDict, "job_image");
                friendData.friendList[i].lockedFlag = DictToParam.StringToInt(userFriendDict, "locked_flag");
                friendData.friendList[i].characterType = DictToParam.StringToInt(userFriendDict, "character_type");
            }
        }

        // デフォルトのソート（レアリティ降順、レベル降順、ジョブ降順、ポテンシャル降順、入手日降順）を行う
        dataContainer.friendData.FirstSort();

        // ソート実行
        friendListSorter.DoSort(dataContainer.windowUpdateData.FriendSortType);

        // Reached after friendData.FirstSort and friendListSorter.DoSort with
        // windowUpdateData.FriendSortType.
        Succeeded();
    }

    /// <summary>
    /// フレンド承認待ち情報処理
    /// </summary>
    /// <param name="setFriendApprovalDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetFriendApprovalPendingData(Dictionary<string, object> setFriendApprovalDict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the list of friend requests awaiting approval. The entries are not sorted.
        Debug.Log("SetData::SetFriendApprovalPendingData()");

        // Fetches the first DataContainer component on the container's own GameObject rather than
        // using the cached field.
        FriendData friendData = dataContainer.GetComponent<DataContainer>().friendData;

        if (setFriendApprovalDict["user_friend_requests"] == null)
        {
            Debug.Log("SetData::SetFriendApprovalPendingData() user_friend_requests is None!");
            // A null list stores null, not an empty array as SetFriendData does.
            friendData.friendApprovalPendingList = null;
        }
        else
        {
            List<System.Object> userFriendAPList = setFriendApprovalDict["user_friend_requests"] as List<System.Object>;
            friendData.friendApprovalPendingList = new FriendData.FriendApprovalPendingList[userFriendAPList.Count];
            for (var i = 0; i < userFriendAPList.Count; i++)
            {
                Dictionary<string, object> userFriendAPDict = userFriendAPList[i] as Dictionary<string, object>;
                friendData.friendApprovalPendingList[i].id = DictToParam.StringToInt(userFriendAPDict, "id");
                friendData.friendApprovalPendingList[i].uid = DictToParam.StringToString(userFriendAPDict, "uid");
                friendData.friendApprovalPendingList[i].name = DictToParam.StringToString(userFriendAPDict, "name");
                friendData.friendApprovalPendingList[i].rank = DictToParam.StringToInt(userFriendAPDict, "rank");
                friendData.friendApprovalPendingList[i].userCharacterId = DictToParam.StringToInt(userFriendAPDict, "user_character_id");
                friendData.friendApprovalPendingList[i].level = DictToParam.StringToInt(userFriendAPDict, "level");
                friendData.friendApprovalPendingList[i].potentialLevelId = DictToParam.StringToInt(userFriendAPDict, "potential_level_id");
                friendData.friendApprovalPendingList[i].image2 = DictToParam.StringToString(userFriendAPDict, "image2");
                friendData.friendApprovalPendingList[i].jobName = DictToParam.StringToString(userFriendAPDict, "job_name");
                friendData.friendApprovalPendingList[i].jobImage = DictToParam.StringToString(userFriendAPDict, "job_image");
                friendData.friendApprovalPendingList[i].characterType = DictToParam.StringToInt(userFriendAPDict, "character_type");
                friendData.friendApprovalPendingList[i].requestedAt = DictToParam.StringToString(userFriendAPDict, "requested_at");
            }
        }
        

        Succeeded();
    }

    /// <summary>
    /// フレンド申請情報処理
    /// </summary>
    /// <param name="setSendFriendRequestDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetSendFriendRequest(Dictionary<string, object> setSendFriendRequestDict, Action Succeeded, Action<string> Failed)
    {
        // Confirms that a friend request was sent; nothing is stored.
        Debug.Log("SetData::SetSendFriendRequest()");
        Succeeded();
    }

    /// <summary>
    /// フレンド申請許可情報処理
    /// </summary>
    /// <param name="setSendFriendAcceptDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetSendFriendAccept(Dictionary<string, object> setSendFriendAcceptDict, Action Succeeded, Action<string> Failed)
    {
        // Confirms an acceptance; nothing is stored.
        Debug.Log("SetData::SetSendFriendAccept()");
        Succeeded();
    }

    /// <summary>
    /// フレンド登録情報処理
    /// </summary>
    /// <param name="setSendRegistFriendDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetSendRegistFriend(Dictionary<string, object> setSendRegistFriendDict, Action Succeeded, Action<string> Failed)
    {
        // Confirms a registration; nothing is stored.
        Debug.Log("SetData::SetSendRegistFriend()");
        Succeeded();
    }

    /// <summary>
    /// フレンド検索情報処理
    /// </summary>
    /// <param name="setSearchFriendDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetSearchFriend(Dictionary<string, object> setSearchFriendDict, Action Succeeded, Action<string> Failed)
    {
        // Replaces searchedFriend with a new record for the user the search found, so no field of
        // an earlier search survives. searched_user is required.
        Debug.Log("SetData::SetSearchFriend()");

        dataContainer.friendData.searchedFriend = new FriendData.SearchedFriend();

        Dictionary<string, object> setSearchedUserDict = setSearchFriendDict["searched_user"] as Dictionary<string, object>;
        dataContainer.friendData.searchedFriend.uid = DictToParam.StringToString(setSearchedUserDict, "uid");
        dataContainer.friendData.searchedFriend.name = DictToParam.StringToString(setSearchedUserDict, "name");
        dataContainer.friendData.searchedFriend.rank = DictToParam.StringToInt(setSearchedUserDict, "rank");
        dataContainer.friendData.searchedFriend.level = DictToParam.StringToInt(setSearchedUserDict, "level");
        // potential_level_id is kept as a string in the potential field, while other handlers read
        // the same key as an int.
        dataContainer.friendData.searchedFriend.potential = DictToParam.StringToString(setSearchedUserDict, "potential_level_id");
        dataContainer.friendData.searchedFriend.charaType = DictToParam.StringToInt(setSearchedUserDict, "character_type");
        dataContainer.friendData.searchedFriend.image2 = DictToParam.StringToString(setSearchedUserDict, "image2");
        dataContainer.friendData.searchedFriend.friendCode = DictToParam.StringToInt(setSearchedUserDict, "friend_code");
        // until_requestable_hour is read with IntToInt, the other numbers with StringToInt.
        dataContainer.friendData.searchedFriend.untilRequestableHour = DictToParam.IntToInt(setSearchedUserDict, "until_requestable_hour");
        dataContainer.friendData.searchedFriend.jobImage = DictToParam.StringToString(setSearchedUserDict, "job_image");

        Succeeded();
    }

    // --------------------------------------------------
    // ユーザー関係
    // --------------------------------------------------

    /// <summary>
    /// ユーザーデッキ入替情報処理
    /// </summary>
    /// <param name="setDeckOrganizeDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetDeckOrganize(Dictionary<string, object> setDeckOrganizeDict, Action Succeeded, Action<string> Failed)
    {
        // Confirms the deck change without reading the response.
        Debug.Log("SetData::SetDeckOrganize()");
        Succeeded();
    }

    /// <summary>
    /// 使用ダイス変更情報処理
    /// </summary>
    /// <param name="setChangeDiceDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetChangeDice(Dictionary<string, object> setChangeDiceDict, Action Succeeded, Action<string> Failed)
    {
        // Confirms the dice change without reading the response.
        Debug.Log("SetData::SetChangeDice()");
        Succeeded();
    }

    /// <summary>
    /// ダイスの強化情報処理
    /// </summary>
    /// <param name="setStrengtheningDiceDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetStrengtheningDice(Dictionary<string, object> setStrengtheningDiceDict, Action Succeeded, Action<string> Failed)
    {
        // Confirms the dice upgrade without reading the response.
        Debug.Log("SetData::SetStrengtheningDice()");
        Succeeded();
    }

    /// <summary>
    /// お気に入りダイス変更情報処理
    /// </summary>
    /// <param name="setChangeDiceDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetFavoriteDice(Dictionary<string, object> setChangeDiceDict, Action Succeeded, Action<string> Failed)
    {
        // Logs the same text as SetChangeDice, reads nothing, and reports success.
        Debug.Log("SetData::SetChangeDice()");

        Succeeded();
    }

    // --------------------------------------------------
    // アイテム使用
    // --------------------------------------------------
    /// <summary>
    /// アイテム使用情報処理
    /// </summary>
    /// <param name="setUseItemDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetUseItem(Dictionary<string, object> setUseItemDict, Action Succeeded, Action<string> Failed)
    {
        // Records coin and potential level before and after an item is used, plus the affected
        // user dice id, all as ints in itemListData.
        Debug.Log("SetData::SetUseItem");
        ItemListData itemList = dataContainer.itemListData;

        itemList.beforeCoin = DictToParam.IntToInt(setUseItemDict, "before_coin");
        itemList.afterCoin = DictToParam.IntToInt(setUseItemDict, "after_coin");
        itemList.beforePotentialLevel = DictToParam.IntToInt(setUseItemDict, "before_pl_level");
        itemList.afterPotentialLevel = DictToParam.IntToInt(setUseItemDict, "after_pl_level");
        itemList.userDiceId = DictToParam.IntToInt(setUseItemDict, "user_dice_id");

        Succeeded();
    }

    // --------------------------------------------------
    // スタミナ回復処理
    // --------------------------------------------------
    /// <summary>
    /// スタミナ回復情報処理
    /// </summary>
    /// <param name="setChangeDiceDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetRecovStamina(Dictionary<string, object> setChangeDiceDict, Action Succeeded, Action<string> Failed)
    {
        // Stores stamina before and after a recovery in userData. The Stamina field itself is not
        // changed here.
        Debug.Log("SetData::SetRecovStamina()");

        UserData userData = dataContainer.userData;

        userData.AfterStamina = DictToParam.IntToInt(setChangeDiceDict, "after_stamina");
        userData.BeforeStamina = DictToParam.IntToInt(setChangeDiceDict, "before_stamina");
        Succeeded();
    }

    // --------------------------------------------------
    // ショップ取得系
    // --------------------------------------------------

    /// <summary>
    /// ショップ一覧情報処理
    /// </summary>
    /// <param name="setSellingItemDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetSellingItemsData(Dictionary<string, object> setSellingItemDict, Action Succeeded, Action<string> Failed)
    {
        // Refreshes the shop: badge time, age setting, monthly_purchase and up to five product
        // lists. Each list is replaced only when its key is present and non-null; otherwise the
        // previous array stays. A shop response without dices therefore keeps the earlier dice
        // list.
        Debug.Log("SetData::SetSellingItemsData()");

        ShopData shopData = dataContainer.shopData;

        BadgeData badgeData = dataContainer.badgeData;
        // Unlike the gacha and friend handlers, a missing time key is allowed here and leaves
        // LastCallShopListTime unchanged.
        if (setSellingItemDict.ContainsKey("time"))
        {
            if (setSellingItemDict["time"] == null)
            {
                Debug.Log("SetData::SetSellingItemsData() time is None!");
                badgeData.LastCallShopListTime = -1;
            }
            else
            {
                badgeData.LastCallShopListTime = DictToParam.IntToInt(setSellingItemDict, "time");
            }
        }

        // 年齢制限
        shopData.setAgeData(DictToParam.IntToInt(setSellingItemDict, "age_type"));
        // Runs after age_type has been handed to setAgeData. monthly_purchase is read as an int
        // and later replaced by SetBuySapphire.
        shopData.monthlyPurchase = DictToParam.IntToInt(setSellingItemDict, "monthly_purchase");

        if (setSellingItemDict.ContainsKey("coins") && setSellingItemDict["coins"] != null)
        {
            List<System.Object> coinDataList = setSellingItemDict["coins"] as List<System.Object>;
            shopData.coinData = new CoinData[coinDataList.Count];
            for (var i = 0; i < coinDataList.Count; i++)
            {
                Dictionary<string, object> coinDataDict = coinDataList[i] as Dictionary<string, object>;
                shopData.coinData[i].id = DictToParam.StringToInt(coinDataDict, "id");
                shopData.coinData[i].name = DictToParam.StringToString(coinDataDict, "name");
                shopData.coinData[i].coin = DictToParam.StringToInt(coinDataDict, "coin");
                shopData.coinData[i].sapphire = DictToParam.StringToInt(coinDataDict, "sapphire");
                shopData.coinData[i].image1 = DictToParam.StringToString(coinDataDict, "image1");
                shopData.coinData[i].releaseFlag = DictToParam.StringToInt(coinDataDict, "release_flag");
                shopData.coinData[i].createdAt = DictToParam.StringToString(coinDataDict, "created_at");
                shopData.coinData[i].updatedAt = DictToParam.StringToString(coinDataDict, "updated_at");
                // Each product's event_token is stored as adjustCode, here for coins and below for
                // sapphires, dice and extensions.
                shopData.coinData[i].adjustCode = DictToParam.StringToString(coinDataDict, "event_token");
            }
        }

        if (setSellingItemDict.ContainsKey("sapphires") && setSellingItemDict["sapphires"] != null)
        {
            List<System.Object> sapphireDataList = setSellingItemDict["sapphires"] as List<System.Object>;
            shopData.sapphireData = new SapphireData[sapphireDataList.Count];
            for (var i = 0; i < sapphireDataList.Count; i++)
            {
                Dictionary<string, object> sapphireDataDict = sapphireDataList[i] as Dictionary<string, object>;
                shopData.sapphireData[i].id = DictToParam.StringToInt(sapphireDataDict, "id");
                shopData.sapphireData[i].platformType = DictToParam.StringToInt(sapphireDataDict, "platform_type");
                shopData.sapphireData[i].productId = DictToParam.StringToString(sapphireDataDict, "product_id");
                shopData.sapphireData[i].name = DictToParam.StringToString(sapphireDataDict, "name");
                shopData.sapphireData[i].sapphire = DictToParam.StringToInt(sapphireDataDict, "sapphire");
                shopData.sapphireData[i].price = DictToParam.StringToInt(sapphireDataDict, "price");
                shopData.sapphireData[i].image1 = DictToParam.StringToString(sapphireDataDict, "image1");
                shopData.sapphireData[i].releaseFlag = DictToParam.StringToInt(sapphireDataDict, "release_flag");
                shopData.sapphireData[i].createdAt = DictToParam.StringToString(sapphireDataDict, "created_at");
                shopData.sapphireData[i].updatedAt = DictToParam.StringToString(sapphireDataDict, "updated_at");
                shopData.sapphireData[i].adjustCode = DictToParam.StringToString(sapphireDataDict, "event_token");
            }
        }

        if (setSellingItemDict.ContainsKey("dices") && setSellingItemDict["dices"] != null)
        {
            List<System.Object> diceDataList = setSellingItemDict["dices"] as List<System.Object>;
            shopData.diceData = new DiceData[diceDataList.Count];
            for (var i = 0; i < diceDataList.Count; i++)
            {
                Dictionary<string, object> diceDataDict = diceDataList[i] as Dictionary<string, object>;
                shopData.diceData[i].id = DictToParam.StringToInt(diceDataDict, "id");
                shopData.diceData[i].diceTypeId = DictToParam.StringToInt(diceDataDict, "dice_type_id");
                shopData.diceData[i].name = DictToParam.StringToString(diceDataDict, "name");
                shopData.diceData[i].coin = DictToParam.StringToInt(diceDataDict, "coin");
                shopData.diceData[i].level = DictToParam.StringToInt(diceDataDict, "level");
                shopData.diceData[i].exchangeCoin = DictToParam.StringToInt(diceDataDict, "exchange_coin");
                shopData.diceData[i].image1 = DictToParam.StringToString(diceDataDict, "image1");
                shopData.diceData[i].image2 = DictToParam.StringToString(diceDataDict, "image2");
                shopData.diceData[i].maxPurchasableCount = DictToParam.StringToInt(diceDataDict, "max_purchasable_count");
                shopData.diceData[i].adjustCode = DictToParam.StringToString(diceDataDict, "event_token");

                // number_actions is optional. Each entry may carry an action_name list of objects,
                // whose name strings are collected, so [{name: "A"}, {name: "B"}] becomes {"A",
                // "B"}.
                if (diceDataDict.ContainsKey("number_actions"))
                {
                    List<System.Object> diceNumberActionList = diceDataDict["number_actions"] as List<System.Object>;
                    shopData.diceData[i].numberActions = new DiceNumberActions[diceNumberActionList.Count];
                    for (var j = 0; j < diceNumberActionList.Count; j++)
                    {
                        Dictionary<string, object> numberActionsDict = diceNumberActionList[j] as Dictionary<string, object>;
                        if (numberActionsDict.ContainsKey("action_name"))
                        {
                            List<System.Object> actionNameList = numberActionsDict["action_name"] as List<System.Object>;
                            shopData.diceData[i].numberActions[j].actionNames = new string[actionNameList.Count];
                            for (var k = 0; k < actionNameList.Count; k++)
                            {
                                Dictionary<string, object> actionNameDict = actionNameList[k] as Dictionary<string, object>;
                                shopData.diceData[i].numberActions[j].actionNames[k] = DictToParam.StringToString(actionNameDict, "name");
                            }
                        }
                    }
                }
            }
        }

        if (setSellingItemDict.ContainsKey("dice_levels") && setSellingItemDict["dice_levels"] != null)
        {
            List<System.Object> diceLevelsList = setSellingItemDict["dice_levels"] as List<System.Object>;
            shopData.diceLevels = new DiceLevels[diceLevelsList.Count];
            for (var i = 0; i < diceLevelsList.Count; i++)
            {
                Dictionary<string, object> levelDict = diceLevelsList[i] as Dictionary<string, object>;
                // Each dice level entry pairs a level with a coin value, both ints.
                shopData.diceLevels[i].level = DictToParam.StringToInt(levelDict, "level");
                shopData.diceLevels[i].coin = DictToParam.StringToInt(levelDict, "coin");
            }
        }

        if (setSellingItemDict.ContainsKey("extensions") && setSellingItemDict["extensions"] != null)
        {
            List<System.Object> extensionDataList = setSellingItemDict["extensions"] as List<System.Object>;
            shopData.extensionData = new ExtensionData[extensionDataList.Count];
            for (var i = 0; i < extensionDataList.Count; i++)
            {
                Dictionary<string, object> extensionDataDict = extensionDataList[i] as Dictionary<string, object>;
                shopData.extensionData[i].id = DictToParam.StringToInt(extensionDataDict, "id");
                shopData.extensionData[i].extendType = DictToParam.StringToInt(extensionDataDict, "extend_type");
                shopData.extensionData[i].name = DictToParam.StringToString(extensionDataDict, "name");
                shopData.extensionData[i].extendNumber = DictToParam.StringToInt(extensionDataDict, "extend_number");
                shopData.extensionData[i].sapphire = DictToParam.StringToInt(extensionDataDict, "sapphire");
                shopData.extensionData[i].releaseFlag = DictToParam.StringToInt(extensionDataDict, "release_flag");
                shopData.extensionData[i].createdAt = DictToParam.StringToString(extensionDataDict, "created_at");
                shopData.extensionData[i].updatedAt = DictToParam.StringToString(extensionDataDict, "updated_at");
                shopData.extensionData[i].image1 = DictToParam.StringToString(extensionDataDict, "image1");
                // purchasable_flg is the only extension field read with IntToInt.
                shopData.extensionData[i].purchasable_flg = DictToParam.IntToInt(extensionDataDict, "purchasable_flg");
                shopData.extensionData[i].adjustCode = DictToParam.StringToString(extensionDataDict, "event_token");
            }
        }

        Succeeded();
    }

    /// <summary>
    /// サファイア購入情報処理
    /// </summary>
    /// <param name="setBuySapphireDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetBuySapphire(Dictionary<string, object> setBuySapphireDict, Action Succeeded, Action<string> Failed)
    {
        // Records the sapphires and product id of a completed purchase. It also stores the new
        // monthly_purchase value, replacing the one the shop list stored.
        Debug.Log("SetData::SetBuySapphire");

        ShopData shopData = dataContainer.shopData;

        shopData.boughtSapphireNum = DictToParam.IntToInt(setBuySapphireDict, "sapphire");
        shopData.boughtProductId = DictToParam.StringToString(setBuySapphireDict, "product_id");
        shopData.monthlyPurchase = DictToParam.IntToInt(setBuySapphireDict, "monthly_purchase");

        Succeeded();
    }

    /// <summary>
    /// コイン購入情報処理
    /// </summary>
    /// <param name="setPurchaseCoinDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetPurchaseCoin(Dictionary<string, object> setPurchaseCoinDict, Action Succeeded, Action<string> Failed)
    {
        // Stores the coin value returned after the purchase in purchaseCoinAfter.
        Debug.Log("SetData::SetPurchaseCoin()");

        ShopData shopData = dataContainer.shopData;

        shopData.purchaseCoinAfter = DictToParam.IntToInt(setPurchaseCoinDict, "coin");

        Succeeded();
    }


    /// <summary>
    /// ダイス購入情報処理
    /// </summary>
    /// <param name="setBuyDiceDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetBuyDice(Dictionary<string, object> setBuyDiceDict, Action Succeeded, Action<string> Failed)
    {
        // Stores the bought user dice id together with the coin, count_level and
        // max_purchasable_count values returned for that dice.
        Debug.Log("SetData::SetBuyDice");

        ShopData shopData = dataContainer.shopData;

        shopData.boughtDiceId = DictToParam.IntToInt(setBuyDiceDict, "user_dice_id");
        shopData.newestDiceCoin = DictToParam.IntToInt(setBuyDiceDict, "coin");
        shopData.newestDiceLevel = DictToParam.IntToInt(setBuyDiceDict, "count_level");
        shopData.newestDiceMaxPurchasableCount = DictToParam.IntToInt(setBuyDiceDict, "max_purchasable_count");

        Succeeded();
    }

    /// <summary>
    /// アイテム購入情報処理
    /// </summary>
    /// <param name="setBuyItemDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetBuyItem(Dictionary<string, object> setBuyItemDict, Action Succeeded, Action<string> Failed)
    {
        // Stores only the bought user item id.
        Debug.Log("SetData::SetBuyItem");

        ShopData shopData = dataContainer.shopData;

        shopData.boughtItemId = DictToParam.IntToInt(setBuyItemDict, "user_item_id");

        Succeeded();
    }

    /// <summary>
    /// キャラ・やどり木枠購入情報処理
    /// </summary>
    /// <param name="setExtensionsDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetExtensions(Dictionary<string, object> setExtensionsDict, Action Succeeded, Action<string> Failed)
    {
        // Stores the slot limit before and after an extension purchase. before_max goes through
        // StringToInt and after_max through IntToInt.
        Debug.Log("SetData::SetExtensions()");

        ShopData shopData = dataContainer.shopData;

        shopData.beforeMax = DictToParam.StringToInt(setExtensionsDict, "before_max");
        shopData.afterMax = DictToParam.IntToInt(setExtensionsDict, "after_max");

        Succeeded();
    }

    /// <summary>
    /// キャラクター売却情報処理
    /// </summary>
    /// <param name="SetCharaSoldCoinDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetCharaSoldCoin(Dictionary<string, object> SetCharaSoldCoinDict, Action Succeeded, Action<string> Failed)
    {
        // Stores coins before and after selling characters in charaListData. userData.Coin is not
        // touched here.
        Debug.Log("SetData::SetCharaSoldCoin()");
        CharaListData charaListData = dataContainer.charaListData;
        charaListData.beforeCoin = DictToParam.IntToInt(SetCharaSoldCoinDict, "before_coin");
        charaListData.afterCoin = DictToParam.IntToInt(SetCharaSoldCoinDict, "after_coin");
        Succeeded();
    }

    /// <summary>
    /// アイテム売却情報処理
    /// </summary>
    /// <param name="SetItemSoldCoinDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetItemSoldCoin(Dictionary<string, object> SetItemSoldCoinDict, Action Succeeded, Action<string> Failed)
    {
        // Item-sale counterpart of SetCharaSoldCoin, writing to itemListData. Its log line uses
        // the character handler's name.
        Debug.Log("SetData::SetCharaSoldCoin()");
        ItemListData itemListData = dataContainer.itemListData;
        itemListData.beforeCoin = DictToParam.IntToInt(SetItemSoldCoinDict, "before_coin");
        itemListData.afterCoin = DictToParam.IntToInt(SetItemSoldCoinDict, "after_coin");
        Succeeded();
    }

    /// <summary>
    /// デイリーボーナス情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetDailyBonusData(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Stores the daily bonus state: whether today's bonus was acquired, its item image, the
        // bonus history, and each special daily bonus with its max day, today's reward and
        // history. Each block below runs only when its key is present.
        Debug.Log("SetData::SetLoginBonusData()");

        DailyBonusData dailyBonusData = dataContainer.dailyBonusData;
        SpecialDailyBonusData specialDailyBonusData = dataContainer.specialDailyBonusData;

        // daily_bonus_acquired_flag is read with no presence check.
        dailyBonusData.dailyBonusAcquiredFlag = DictToParam.BoolToBool(dict, "daily_bonus_acquired_flag");

        if (dict.ContainsKey("acquired_daily_bonus"))
        {
            // acquired_daily_bonus has to be a dictionary when present. Its image1 goes to the
            // field named dailBbonusItemImage1.
            Dictionary<string, object> daiyBonusDict = dict["acquired_daily_bonus"] as Dictionary<string, object>;
            dailyBonusData.dailBbonusItemImage1 = DictToParam.StringToString(daiyBonusDict, "image1");
        }

        if (dict.ContainsKey("daily_bonuses_histories"))
        {
            List<System.Object> daiyBonusHistoryList = dict["daily_bonuses_histories"] as List<System.Object>;
            if (daiyBonusHistoryList != null)
            {
                // History entries are new objects, each holding only the image path. A null
                // history list leaves the previous array in place.
                dailyBonusData.historyItem = new HistoryItem[daiyBonusHistoryList.Count];
                for (var i = 0; i < daiyBonusHistoryList.Count; i++)
                {
                    dailyBonusData.historyItem[i] = new HistoryItem();
                    Dictionary<string, object> histories = daiyBonusHistoryList[i] as Dictionary<string, object>;
                    dailyBonusData.historyItem[i].ImgPath = DictToParam.StringToString(histories, "image1");
                }
            }
        }

        if (dict.ContainsKey("special_daily_bonuses"))
        {
            List<System.Object> specialDailyBonusList = dict["special_daily_bonuses"] as List<System.Object>;
            if (specialDailyBonusList != null)
            {
                int specialDailyBonusListCount = specialDailyBonusList.Count;
                specialDailyBonusData.dailyList = new SpecialDailyList[specialDailyBonusListCount];
                for (var i = 0; i < specialDailyBonusListCount; i++)
                {
                    specialDailyBonusData.dailyList[i] = new SpecialDailyList();
                    Dictionary<string, object> dataDict = specialDailyBonusList[i] as Dictionary<string, object>;
                    // Each special entry needs a special_daily_bonus object for max_day and a
                    // today_got object for today's image and day. Both are read with the indexer.
                    Dictionary<string, object> specialDailyBonusDict = dataDict["special_daily_bonus"] as Dictionary<string, object>;
                    specialDailyBonusData.dailyList[i].maxDay = DictToParam.IntToInt(specialDailyBonusDict, "max_day");
                    specialDailyBonusData.dailyList[i].image1 = DictToParam.StringToString(dataDict, "image1");
                    specialDailyBonusData.dailyList[i].image2 = DictToParam.StringToString(dataDict, "image2");

                    Dictionary<string, object> specialDailyBonusDailyGotDict = dataDict["today_got"] as Dictionary<string, object>;
                    // image1 and day of today_got go through IntToString, so the day ends up as a
                    // string.
                    specialDailyBonusData.dailyList[i].dailBbonusItemImage1 = DictToParam.IntToString(specialDailyBonusDailyGotDict, "image1");
                    specialDailyBonusData.dailyList[i].nowDay = DictToParam.IntToString(specialDailyBonusDailyGotDict, "day");

                    // histories is read with the indexer, but a null list is allowed and leaves
                    // that entry's history unset.
                    List<System.Object> specialDailyBonusHistoryList = dataDict["histories"] as List<System.Object>;
                    if (specialDailyBonusHistoryList != null)
                    {
                        specialDailyBonusData.dailyList[i].history = new SpecialHistoryItem[specialDailyBonusHistoryList.Count];
                        for (var j = 0; j < specialDailyBonusHistoryList.Count; j++)
                        {
                            specialDailyBonusData.dailyList[i].history[j] = new SpecialHistoryItem();
                            Dictionary<string, object> historiesDict = specialDailyBonusHistoryList[j] as Dictionary<string, object>;
                            specialDailyBonusData.dailyList[i].history[j].ImgPath = DictToParam.IntToString(historiesDict, "image1");
                            specialDailyBonusData.dailyList[i].history[j].nowDay = DictToParam.IntToString(historiesDict, "day");
                        }
                    }
                }
            }
        }

        Succeeded();
    }

    /// <summary>
    /// ミッション状態取得情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetMateStatus(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Copies the user_mate object into mateStatusData. user_mate is required and every listed
        // field is overwritten.
        Debug.Log("SetData::SetMateStatus()");

        Dictionary<string, object> mateStatusDict = dict["user_mate"] as Dictionary<string, object>;

        dataContainer.mateStatusData.Id = DictToParam.StringToInt(mateStatusDict, "id");
        dataContainer.mateStatusData.MateId = DictToParam.StringToInt(mateStatusDict, "mate_id");
        dataContainer.mateStatusData.ActionedFlag = DictToParam.StringToInt(mateStatusDict, "actioned_flag");
        dataContainer.mateStatusData.MateActionId = DictToParam.StringToInt(mateStatusDict, "mate_action_id");
        dataContainer.mateStatusData.ActionedAt = DictToParam.StringToString(mateStatusDict, "actioned_at");
        dataContainer.mateStatusData.ActionEnd = DictToParam.StringToString(mateStatusDict, "action_end");
        dataContainer.mateStatusData.Stamina = DictToParam.StringToInt(mateStatusDict, "stamina");
        dataContainer.mateStatusData.Intellect = DictToParam.StringToInt(mateStatusDict, "intellect");
        dataContainer.mateStatusData.ExploreLevel = DictToParam.StringToInt(mateStatusDict, "explore_level");

        Succeeded();
    }

    /// <summary>
    /// ミッション結果取得情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetMateActionResult(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("SetData::SetMateActionResult()");

        // result is cast directly, so a missing key throws KeyNotFoundException and a value that
        // is not a string throws InvalidCastException, before Succeeded.
        dataContainer.mateStatusData.MateActionResult = (string)dict["result"];
        Succeeded();
    }

    /// <summary>
    /// プレゼントボックス情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetPresentBoxData(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the present list. A null or missing user_presents stores null, not an empty
        // array. Each present's image comes from image1, and timeLimit stays a string.
        Debug.Log("SetData::SetPresentBoxData()");

        PresentBoxData presentBoxData = dataContainer.presentBoxData;

        if (dict.ContainsKey("user_presents") == true)
        {
            if (dict["user_presents"] != null)
            {
                List<System.Object> userPresentsList = dict["user_presents"] as List<System.Object>;
                presentBoxData.userPresents = new UserPresents[userPresentsList.Count];
                for (var i = 0; i < userPresentsList.Count; i++)
                {
                    Dictionary<string, object> userPresents = userPresentsList[i] as Dictionary<string, object>;
                    presentBoxData.userPresents[i].id = DictToParam.StringToInt(userPresents, "id");
                    presentBoxData.userPresents[i].count = DictToParam.StringToInt(userPresents, "count");
                    presentBoxData.userPresents[i].description = DictToParam.StringToString(userPresents, "description");
                    presentBoxData.userPresents[i].name = DictToParam.StringToString(userPresents, "name");
                    presentBoxData.userPresents[i].image = DictToParam.StringToString(userPresents, "image1");
                    presentBoxData.userPresents[i].timeLimit = DictToParam.StringToString(userPresents, "time_limit");
                }
            }
            else
            {
                Debug.Log("SetData::SetPresentBoxData() Present is zero");
                presentBoxData.userPresents = null;
                dataContainer.presentBoxData.userPresents = presentBoxData.userPresents;
            }
        }
        else
        {
            Debug.Log("SetData::SetPresentBoxData() user_presents is None");
            presentBoxData.userPresents = null;
            dataContainer.presentBoxData.userPresents = presentBoxData.userPresents;
        }
        Succeeded();
    }

    /// <summary>
    /// プレゼント受取情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetPresentGetResult(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Builds two display strings, one for received presents and one for presents over the
        // limit, each made of lines of the form name×count. Both are reset to empty first, so a
        // response without entries leaves them empty.
        Debug.Log("SetData::SetPresentGetResult()");

        PresentBoxData presentBoxData = dataContainer.presentBoxData;
        presentBoxData.receivedItemString = string.Empty;
        presentBoxData.limitItemString = string.Empty;

        // received_presents and over_limit_presents are read with the indexer, so both keys must
        // exist even when their value is null.
        if (dict["received_presents"] != null)
        {
            List<System.Object> receivedList = dict["received_presents"] as List<System.Object>;
            for (var i = 0; i < receivedList.Count; i++)
            {
                // The newline goes before every entry except the first, so there is no trailing
                // newline. Entries A with count 3 and B with count 1 give A×3, a newline, then
                // B×1.
                if (i > 0)
                {
                    presentBoxData.receivedItemString += "\n";
                }
                Dictionary<string, object> receivedPresent = receivedList[i] as Dictionary<string, object>;
                // count is read as an int and printed with ToString, so a count of 10 appears as
                // ×10.
                string name = DictToParam.StringToString(receivedPresent, "name") + "×" + DictToParam.StringToInt(receivedPresent, "count").ToString();
                presentBoxData.receivedItemString += name;
            }
        }

        // Presents over the limit are joined with the same rule.
        if (dict["over_limit_presents"] != null)
        {
            List<System.Object> overList = dict["over_limit_presents"] as List<System.Object>;
            for (var i = 0; i < overList.Count; i++)
            {
                if (i > 0)
                {
                    presentBoxData.limitItemString += "\n";
                }
                Dictionary<string, object> overLimitPresent = overList[i] as Dictionary<string, object>;
                string name = DictToParam.StringToString(overLimitPresent, "name") + "×" + DictToParam.StringToInt(overLimitPresent, "count").ToString();
                presentBoxData.limitItemString += name;
            }
        }

        Succeeded();
    }

    /// <summary>
    /// 実績情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetAchievementList(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Refreshes the achievement badge time and rebuilds the achievement list with its index
        // array, then applies the default order. A null or missing achievements entry stores null
        // and skips the sort.
        Debug.Log("SetData::SetAchievementList()");

        AchievementListData achievementListData = dataContainer.achievementListData;

        BadgeData badgeData = dataContainer.badgeData;
        // time is read with the indexer, so it must be present. Null sets -1.
        if (dict["time"] == null)
        {
            Debug.Log("SetData::SetAchievementList() time is None!");
            badgeData.LastCallAchievementListTime = -1;
        }
        else
        {
            badgeData.LastCallAchievementListTime = DictToParam.IntToInt(dict, "time");
        }

        if (dict.ContainsKey("achievements"))
        {
            if (dict["achievements"] != null)
            {
                List<System.Object> achievementList = dict["achievements"] as List<System.Object>;
                // achievementsIndex is allocated with the same length as achievements, before the
                // list is filled.
                achievementListData.achievementsIndex = new int[achievementList.Count];
                achievementListData.achievements = new Achievements[achievementList.Count];
                for (var i = 0; i < achievementList.Count; i++)
                {
                    Dictionary<string, object> achievement = achievementList[i] as Dictionary<string, object>;
                    achievementListData.achievements[i].id = DictToParam.StringToInt(achievement, "id");
                    achievementListData.achievements[i].achievementTypeId = DictToParam.StringToInt(achievement, "achievement_type_id");
                    achievementListData.achievements[i].name = DictToParam.StringToString(achievement, "name");
                    achievementListData.achievements[i].count = DictToParam.StringToInt(achievement, "count");
                    achievementListData.achievements[i].rewardCoin = DictToParam.StringToInt(achievement, "reward_coin");
                    achievementListData.achievements[i].rewardSapphire = DictToParam.StringToInt(achievement, "reward_sapphire");
                    achievementListData.achievements[i].rewardAbilityStone = DictToParam.StringToInt(achievement, "reward_ablity_stone");
                    achievementListData.achievements[i].rewardExp = DictToParam.StringToInt(achievement, "reward_exp");
                    achievementListData.achievements[i].image1 = DictToParam.StringToString(achievement, "image1");
                    achievementListData.achievements[i].onceFlag = DictToParam.StringToInt(achievement, "once_flag");
                    achievementListData.achievements[i].releaseFlag = DictToParam.StringToInt(achievement, "release_flag");
                    achievementListData.achievements[i].userAchievementId = DictToParam.StringToInt(achievement, "user_achievement_id");
                    achievementListData.achievements[i].recievedFlag = DictToParam.StringToInt(achievement, "recieved_flag");
                    achievementListData.achievements[i].description = DictToParam.StringToString(achievement, "description");
                    // got_count is stored as nowCount and read with IntToInt, unlike the other
                    // numbers in the entry.
                    achievementListData.achievements[i].nowCount = DictToParam.IntToInt(achievement, "got_count");
                }
                // デフォルトのソート（受取可能順、ID順）を行う
                dataContainer.achievementListData.FirstSort();
            }
            else
            {
                // On this path FirstSort does not run and achievements becomes null.
                Debug.Log("SetData::SetAchievementList() Achievement is zero");
                achievementListData.achievements = null;
                dataContainer.achievementListData.achievements = achievementListData.achievements;
            }
        }
        else
        {
            Debug.Log("SetData::SetAchievementList() achievements is None");
            achievementListData.achievements = null;
            dataContainer.achievementListData.achievements = achievementListData.achievements;
        }
        Succeeded();
    }

    /// <summary>
    /// 実績取得情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetAchievementGet(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Confirms an achievement claim; nothing is stored.
        Debug.Log("SetData::SetAchievementGet()");
        Succeeded();
    }

    // --------------------------------------------------
    // チュートリアル関係
    // --------------------------------------------------

    /// <summary>
    /// チュートリアルクエスト開始情報処理
    /// </summary>
    /// <param name="tutorialQuestDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetTutorialQuestData(Dictionary<string, object> tutorialQuestDataDict, Action Succeeded, Action<string> Failed)
    {
        // Fills tutorialQuestStartData from the stage object and a characters list whose entries
        // go to fixed slots by character id. The boss, user and helper arrays are allocated with
        // fixed lengths of 1, 3 and 1, so slots that no entry reaches keep default values.
        Debug.Log("SetData::SetTutorialQuestData()");
        TutorialQuestStartData tutorialQuestData = dataContainer.tutorialQuestStartData;
        Dictionary<string, object> stageDict = tutorialQuestDataDict["stage"] as Dictionary<string, object>;

        tutorialQuestData.id = DictToParam.StringToInt(stageDict, "id");
        tutorialQuestData.rewardExp = DictToParam.StringToInt(stageDict, "reward_exp");
        tutorialQuestData.rewardAbilityStone = DictToParam.StringToInt(stageDict, "reward_ability_stone");
        tutorialQuestData.rewardCoin = DictToParam.StringToInt(stageDict, "reward_coin");
        tutorialQuestData.timeLimit = DictToParam.StringToInt(stageDict, "time_limit");
        tutorialQuestData.bombCount = DictToParam.StringToInt(stageDict, "bomb_count");
        tutorialQuestData.tigereyeCount = DictToParam.StringToInt(stageDict, "tigereye_count");
        tutorialQuestData.releaseFlag = DictToParam.StringToInt(stageDict, "release_flag");
        tutorialQuestData.image1 = DictToParam.StringToString(stageDict, "image1");
        tutorialQuestData.dungeonName = DictToParam.StringToString(stageDict, "dungeon_name");
        tutorialQuestData.stageName = DictToParam.StringToString(stageDict, "stage_name");
        tutorialQuestData.bossImageType = DictToParam.StringToInt(stageDict, "boss_image_type");

        List<System.Object> bossList = stageDict["bosses"] as List<System.Object>;
        tutorialQuestData.bosses = new TutorialQuestStartData.Boss[1];
        SetTutorialBossesData(bossList, tutorialQuestData.bosses);
        List<System.Object> CharaList = tutorialQuestDataDict["characters"] as List<System.Object>;
        tutorialQuestData.tutorialUserCharacters = new TutorialQuestStartData.TutorialCharacters[3];
        tutorialQuestData.tutorialHelperCharacters = new TutorialQuestStartData.TutorialCharacters[1];
        for (var i = 0; i < CharaList.Count; i++)
        {
            Dictionary<string, object> memberDict = CharaList[i] as Dictionary<string, object>;
            // Routing by character_id: 18, 30 and 72 go to user slots 0, 1 and 2, and 36 goes to
            // the helper slot. Any other id is skipped, and a repeated id overwrites its slot.
            switch (DictToParam.StringToInt(memberDict, "character_id"))
            {
                case 18:
                    {
                        // Passed by ref, so the helper writes straight into the array slot.
                        SetTutorialCharacterData(memberDict, ref tutorialQuestData.tutorialUserCharacters[0]);
                        break;
                    }
                case 30:
                    {
                        SetTutorialCharacterData(memberDict, ref tutorialQuestData.tutorialUserCharacters[1]);
                        break;
                    }
                case 72:
                    {
                        SetTutorialCharacterData(memberDict, ref tutorialQuestData.tutorialUserCharacters[2]);
                        break;
                    }
                case 36:
                    {
                        SetTutorialCharacterData(memberDict, ref tutorialQuestData.tutorialHelperCharacters[0]);
                        break;
                    }
            }
        }
        Succeeded();
    }

    /// <summary>
    /// ボス情報処理
    /// </summary>
    /// <param name="bossDict"></param>
    /// <param name="bosses"></param>
    private void SetTutorialBossesData(List<System.Object> bossDict, TutorialQuestStartData.Boss[] bosses)
    {
        // Fills tutorial bosses in place in the same way as SetBossesData, but does not read
        // turn_count for the actions.
        Debug.Log("SetData::SetTutorialBossesData()");
        for (int i = 0; i < bossDict.Count; i++)
        {
            Dictionary<string, object> BossDict = bossDict[i] as Dictionary<string, object>;
            bosses[i].id = DictToParam.StringToInt(BossDict, "id");
            bosses[i].bossName = DictToParam.StringToString(BossDict, "name");
            bosses[i].hitpoint = DictToParam.StringToInt(BossDict, "hitpoint");
            bosses[i].attack = DictToParam.StringToInt(BossDict, "attack");
            bosses[i].agility = DictToParam.StringToInt(BossDict, "agility");
            bosses[i].firstAttackFlag = DictToParam.StringToInt(BossDict, "first_attack_flag");
            bosses[i].image1 = DictToParam.StringToString(BossDict, "image1");
            bosses[i].image2 = DictToParam.StringToString(BossDict, "image2");
            bosses[i].orderNo = DictToParam.StringToInt(BossDict, "order_no");
            if (BossDict.ContainsKey("battle_conditions") == true)
            {
                List<System.Object> battleConditionsList = BossDict["battle_conditions"] as List<System.Object>;
                bosses[i].battleConditions = new TutorialQuestStartData.BattleConditions[battleConditionsList.Count];
                for (int j = 0; j < battleConditionsList.Count; j++)
                {
                    Dictionary<string, object> battleConditionsDict = battleConditionsList[j] as Dictionary<string, object>;
                    bosses[i].battleConditions[j].id = DictToParam.StringToInt(battleConditionsDict, "id");
                    bosses[i].battleConditions[j].conditionType = DictToParam.StringToInt(battleConditionsDict, "condition_type");
                    bosses[i].battleConditions[j].conditionRate = DictToParam.StringToInt(battleConditionsDict, "condition_rate");
                    bosses[i].battleConditions[j].conditionValue = DictToParam.StringToInt(battleConditionsDict, "condition_value");
                    if (battleConditionsDict.ContainsKey("actions") == true)
                    {
                        List<System.Object> bossActionsList = battleConditionsDict["actions"] as List<System.Object>;
                        bosses[i].battleConditions[j].actions = new TutorialQuestStartData.Actions[bossActionsList.Count];
                        for (int k = 0; k < bossActionsList.Count; k++)
                        {
                            Dictionary<string, object> bossActionsDict = bossActionsList[k] as Dictionary<string, object>;
                            bosses[i].battleConditions[j].actions[k].id = DictToParam.StringToInt(bossActionsDict, "id");
                            bosses[i].battleConditions[j].actions[k].actionId = DictToParam.StringToInt(bossActionsDict, "action_id");
                            bosses[i].battleConditions[j].actions[k].actionTypeId = DictToParam.StringToInt(bossActionsDict, "action_type_id");
                            bosses[i].battleConditions[j].actions[k].battleActionTypeId = DictToParam.StringToInt(bossActionsDict, "battle_action_type_id");
                            bosses[i].battleConditions[j].actions[k].actionPointType = DictToParam.StringToInt(bossActionsDict, "action_point_type");
                            bosses[i].battleConditions[j].actions[k].actionPoint = DictToParam.StringToFloat(bossActionsDict, "action_point");
                            bosses[i].battleConditions[j].actions[k].useHp = DictToParam.StringToInt(bossActionsDict, "use_hp");
                            bosses[i].battleConditions[j].actions[k].orderNo = DictToParam.StringToInt(bossActionsDict, "order_no");
                        }
                    }
                }
            }
            if (BossDict.ContainsKey("weaks") == true)
            {
                List<System.Object> bossWeakList = BossDict["weaks"] as List<System.Object>;
                if (bossWeakList != null)
                {
                    bosses[0].weaks = new TutorialQuestStartData.Weaks[bossWeakList.Count];
                    for (int l = 0; l < bossWeakList.Count; l++)
                    {
                        Dictionary<string, object> bossWeakDict = bossWeakList[l] as Dictionary<string, object>;
                        bosses[i].weaks[l].id = DictToParam.StringToInt(bossWeakDict, "id");
                        bosses[i].weaks[l].speciesId = DictToParam.StringToInt(bossWeakDict, "species_id");
                        bosses[i].weaks[l].jobId = DictToParam.StringToInt(bossWeakDict, "job_id");
                    }
                }
            }
        }
    }

    /// <summary>
    /// チュートリアルキャラ情報処理
    /// </summary>
    /// <param name="memberList"></param>
    /// <param name="member"></param>
    private void SetTutorialCharacterData(List<System.Object> memberList, TutorialQuestStartData.TutorialCharacters[] member)
    {
        for (int i = 0; i < memberList.Count; i++)
        {
            Dictionary<string, object> memberCharaDict = memberList[i] as Dictionary<string, object>;
            member[i].userCharacterId = DictToParam.StringToInt(memberCharaDict, "user_character_id");
            member[i].characterId = DictToParam.StringToInt(memberCharaDict, "character_id");
            member[i].level = DictToParam.StringToInt(memberCharaDict, "character_level");
            member[i].hitpoint = DictToParam.StringToInt(memberCharaDict, "hitpoint");
            member[i].attack = DictToParam.StringToInt(memberCharaDict, "attack");
            member[i].defense = DictToParam.StringToInt(memberCharaDict, "defense");
            member[i].heal = DictToParam.StringToInt(memberCharaDict, "heal");
            member[i].agility = DictToParam.StringToInt(memberCharaDict, "agility");
            member[i].battlePosition = DictToParam.StringToInt(memberCharaDict, "battle_position");
            member[i].potentialLevelId = DictToParam.StringToInt(memberCharaDict, "potential_level_id");
            member[i].jobName = DictToParam.StringToString(memberCharaDict, "job_name");
            member[i].speciesId = DictToParam.StringToInt(memberCharaDict, "species_id");
            member[i].userDiceId = DictToParam.StringToInt(memberCharaDict, "user_dice_id");
            member[i].image1 = DictToParam.StringToString(memberCharaDict, "image1");
            member[i].image2 = DictToParam.StringToString(memberCharaDict, "image2");
            member[i].image3 = DictToParam.StringToString(memberCharaDict, "image3");
            member[i].image4 = DictToParam.StringToString(memberCharaDict, "image4");
            member[i].image5 = DictToParam.StringToString(memberCharaDict, "image5");
            if (memberCharaDict.ContainsKey("user_dice") == true)
            {
                Dictionary<string, object> charaDiceDict = memberCharaDict["user_dice"] as Dictionary<string, object>;
                member[i].characterDice = SetTutorialMemberDice(new TutorialQuestStartData.CharacterDice(), charaDiceDict);
            }
            if (memberCharaDict.ContainsKey("skills") == true)
            {
                List<System.Object> memberSkillsList = memberCharaDict["skills"] as List<System.Object>;
                member[i].skills = new TutorialQuestStartData.CharacterSkills[memberSkillsList.Count];
                SetTutorialMemberSkills(member[i].skills, memberSkillsList);
            }
            else
            {
                member[i].skills = new TutorialQuestStartData.CharacterSkills[0];
                Debug.Log("SetData::SetTutorialCharacterData() memberCharaDict[skills] is None");
            }
        }
    }
    private void SetTutorialCharacterData(Dictionary<string, object> memberDict, ref TutorialQuestStartData.TutorialCharacters member)
    {
        // Fills one tutorial character from its entry. Unlike quest-start parsing, the dice comes
        // from a dice key and userDiceId from dice_id.
        member.userCharacterId = DictToParam.StringToInt(memberDict, "character_id");
        member.characterId = DictToParam.StringToInt(memberDict, "character_id");
        member.level = DictToParam.StringToInt(memberDict, "character_level");
        member.hitpoint = DictToParam.StringToInt(memberDict, "hitpoint");
        member.attack = DictToParam.StringToInt(memberDict, "attack");
        member.defense = DictToParam.StringToInt(memberDict, "defense");
        member.heal = DictToParam.StringToInt(memberDict, "heal");
        member.agility = DictToParam.StringToInt(memberDict, "agility");
        member.battlePosition = DictToParam.StringToInt(memberDict, "battle_position");
        member.potentialLevelId = DictToParam.StringToInt(memberDict, "potential_level_id");
        member.jobName = DictToParam.StringToString(memberDict, "job_name");
        member.jobImage1 = DictToParam.StringToString(memberDict, "job_image1");
        member.userDiceId = DictToParam.StringToInt(memberDict, "dice_id");
        member.characterName = DictToParam.StringToString(memberDict, "character_name");
        member.image1 = DictToParam.StringToString(memberDict, "image1");
        member.image2 = DictToParam.StringToString(memberDict, "image2");
        member.image3 = DictToParam.StringToString(memberDict, "image3");
        member.image4 = DictToParam.StringToString(memberDict, "image4");
        member.image5 = DictToParam.StringToString(memberDict, "image5");
        member.skill1SoundId = DictToParam.StringToString(memberDict, "skill1_sound_id");
        member.skill2SoundId = DictToParam.StringToString(memberDict, "skill2_sound_id");
        member.skill3SoundId = DictToParam.StringToString(memberDict, "skill3_sound_id");
        // dice is optional. When absent, characterDice is not assigned.
        if (memberDict.ContainsKey("dice") == true)
        {
            Dictionary<string, object> charaDiceDict = memberDict["dice"] as Dictionary<string, object>;
            member.characterDice = SetTutorialMemberDice(new TutorialQuestStartData.CharacterDice(), charaDiceDict);
        }
        // Missing skills become a zero-length array, as in quest-start parsing, so SetCharaStatus
        // can read their Length.
        if (memberDict.ContainsKey("skills") == true)
        {
            List<System.Object> memberSkillsList = memberDict["skills"] as List<System.Object>;
            member.skills = new TutorialQuestStartData.CharacterSkills[memberSkillsList.Count];
            SetTutorialMemberSkills(member.skills, memberSkillsList);
        }
        else
        {
            member.skills = new TutorialQuestStartData.CharacterSkills[0];
            Debug.Log("SetData::SetTutorialCharacterData() memberCharaDict[skills] is None");
        }
    }

    /// <summary>
    /// チュートリアルダイス情報処理
    /// </summary>
    /// <param name="charaDice"></param>
    /// <param name="charaDiceDict"></param>
    /// <returns></returns>
    private TutorialQuestStartData.CharacterDice SetTutorialMemberDice(TutorialQuestStartData.CharacterDice charaDice, Dictionary<string, object> charaDiceDict)
    {
        // diceId is set to a fixed value instead of being read. The remaining fields come from the
        // dice object.
        charaDice.diceId = 999;
        charaDice.name = DictToParam.StringToString(charaDiceDict, "name");
        charaDice.level = DictToParam.StringToInt(charaDiceDict, "level");
        charaDice.count = DictToParam.StringToInt(charaDiceDict, "count");
        charaDice.image1 = DictToParam.StringToString(charaDiceDict, "image1");
        charaDice.image2 = DictToParam.StringToString(charaDiceDict, "image2");
        // Faces and their actions are parsed as in SetMemberDice, with zero-length action arrays
        // for faces without actions.
        if (charaDiceDict.ContainsKey("numbers") == true)
        {
            List<System.Object> diceNumbersList = charaDiceDict["numbers"] as List<System.Object>;
            charaDice.numbers = new TutorialQuestStartData.Numbers[diceNumbersList.Count];
            for (int i = 0; i < diceNumbersList.Count; i++)
            {
                Dictionary<string, object> diceNumberDict = diceNumbersList[i] as Dictionary<string, object>;
                charaDice.numbers[i].number = DictToParam.StringToInt(diceNumberDict, "number");
                charaDice.numbers[i].diceNumberId = DictToParam.StringToInt(diceNumberDict, "dice_number_id");
                if (diceNumberDict.ContainsKey("actions") == true)
                {
                    List<System.Object> diceActionsList = diceNumberDict["actions"] as List<System.Object>;
                    charaDice.numbers[i].diceActions = new TutorialQuestStartData.DiceActions[diceActionsList.Count];
                    for (int j = 0; j < diceActionsList.Count; j++)
                    {
                        Dictionary<string, object> diceActionDict = diceActionsList[j] as Dictionary<string, object>;
                        charaDice.numbers[i].diceActions[j].actionId = DictToParam.StringToInt(diceActionDict, "action_id");
                        charaDice.numbers[i].diceActions[j].actionName = DictToParam.StringToString(diceActionDict, "action_name");
                        charaDice.numbers[i].diceActions[j].actionTypeId = DictToParam.StringToInt(diceActionDict, "action_type_id");
                        charaDice.numbers[i].diceActions[j].actionPoint = DictToParam.StringToFloat(diceActionDict, "action_point");
                        charaDice.numbers[i].diceActions[j].actionPointType = DictToParam.StringToInt(diceActionDict, "action_point_type");
                        charaDice.numbers[i].diceActions[j].useHp = DictToParam.StringToInt(diceActionDict, "use_hp");
                        charaDice.numbers[i].diceActions[j].turnCount = DictToParam.StringToInt(diceActionDict, "turn_count");
                        charaDice.numbers[i].diceActions[j].battleActionTypeId = DictToParam.StringToInt(diceActionDict, "battle_action_type_id");
                    }
                }
                else
                {
                    charaDice.numbers[i].diceActions = new TutorialQuestStartData.DiceActions[0];
                }
            }
        }

        return charaDice;
    }
    /// <summary>
    /// Same as SetMemberSkills, minus user_character_skill_id and skill_id.
    /// </summary>
    private void SetTutorialMemberSkills(TutorialQuestStartData.CharacterSkills[] skill, List<System.Object> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Dictionary<string, object> skillsDict = list[i] as Dictionary<string, object>;
            skill[i].name = DictToParam.StringToString(skillsDict, "name");
            skill[i].description = DictToParam.StringToString(skillsDict, "description");
            skill[i].secretFlag = DictToParam.StringToInt(skillsDict, "secret_flag");
            skill[i].image1 = DictToParam.StringToInt(skillsDict, "image1");
            if (skillsDict.ContainsKey("skill_actions") == true)
            {
                List<System.Object> skillList = skillsDict["skill_actions"] as List<System.Object>;
                skill[i].skillActions = new TutorialQuestStartData.SkillActions[skillList.Count];
                SetTutorialMemberSkillActions(skill[i].skillActions, skillList);
            }
            else
            {
                skill[i].skillActions = new TutorialQuestStartData.SkillActions[0];
                Debug.Log("SetData::SetTutorialMemberSkills() skillsDict[skillActions] is None");
            }
        }
    }
    /// <summary>
    /// Same fields as SetMemberSkillActions, apart from dice_number.
    /// </summary>
    private void SetTutorialMemberSkillActions(TutorialQuestStartData.SkillActions[] skillActions, List<System.Object> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Dictionary<string, object> skillActionsDict = list[i] as Dictionary<string, object>;
            skillActions[i].id = DictToParam.StringToInt(skillActionsDict, "id");
            skillActions[i].actionId = DictToParam.StringToInt(skillActionsDict, "action_id");
            skillActions[i].actionTypeId = DictToParam.StringToInt(skillActionsDict, "action_type_id");
            skillActions[i].battleActionTypeId = DictToParam.StringToInt(skillActionsDict, "battle_action_type_id");
            skillActions[i].actionPointType = DictToParam.StringToInt(skillActionsDict, "action_point_type");
            skillActions[i].actionPoint = DictToParam.StringToFloat(skillActionsDict, "action_point");
            skillActions[i].actionName = DictToParam.StringToString(skillActionsDict, "action_name");
            skillActions[i].name = DictToParam.StringToString(skillActionsDict, "name");
            skillActions[i].times = DictToParam.StringToFloat(skillActionsDict, "times");
            skillActions[i].rate = DictToParam.StringToInt(skillActionsDict, "rate");
            skillActions[i].value = DictToParam.StringToInt(skillActionsDict, "value");
            skillActions[i].useHp = DictToParam.StringToInt(skillActionsDict, "use_hp");
            skillActions[i].turnCount = DictToParam.StringToInt(skillActionsDict, "turn_count");
            Debug.Log("SetData::SetTutorialMemberSkillActions() skillActions[i][times:" + skillActions[i].times + ", rate:" + skillActions[i].rate + ", value:" + skillActions[i].value);
        }
    }
    /// <summary>
    /// チュートリアルリザルト情報処理
    /// </summary>
    /// <param name="setQuestResultDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetTutorialResultData(Dictionary<string, object> setQuestResultDataDict, Action Succeeded, Action<string> Failed)
    {
        // Stores the exp, coin and stone rewards and rank_up of the tutorial quest. got_rewards is
        // required.
        Debug.Log("SetData::SetTutorialResultData()");
        ResultData result = dataContainer.resultData;
        Dictionary<string, object> gotRewards = setQuestResultDataDict["got_rewards"] as Dictionary<string, object>;
        result.gotRewards.rewardExp = DictToParam.IntToInt(gotRewards, "reward_exp");
        result.gotRewards.rewardCoin = DictToParam.IntToInt(gotRewards, "reward_coin");
        result.gotRewards.rewardAbilityStone = DictToParam.IntToInt(gotRewards, "reward_ability_stone");
        result.rankUp = DictToParam.IntToInt(setQuestResultDataDict, "rank_up");
        Succeeded();
    }

    /// <summary>
    /// クエストコンティニュー情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetQuestContinue(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Confirms a continue; nothing is stored.
        Debug.Log("SetData::SetQuestContinue()");
        Succeeded();
    }

    /// <summary>
    /// バッジ情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetBadgeData(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Updates only the badge counters whose keys are present in user_badges, leaving the
        // others as they were. It calls Succeeded only when the callback's target is a live
        // MonoBehaviour.
        Debug.Log("SetData::SetBadgeData()");

        BadgeData badgeData = dataContainer.badgeData;
        
        Dictionary<string, object> userBadge =  dict["user_badges"] as Dictionary<string, object>;

        // The presence checks let a partial response update some counters without resetting the
        // rest.
        if (userBadge.ContainsKey("new_friend_count"))
        {
            badgeData.userBadges.newFriendCount = DictToParam.IntToInt(userBadge, "new_friend_count");
        }
        if (userBadge.ContainsKey("new_achievement_count"))
        {
            badgeData.userBadges.newAchievementCount = DictToParam.IntToInt(userBadge, "new_achievement_count");
        }
        if (userBadge.ContainsKey("unreceived_present_count"))
        {
            badgeData.userBadges.unreceivedPresentCount = DictToParam.IntToInt(userBadge, "unreceived_present_count");
        }
        if (userBadge.ContainsKey("new_gacha_event_flag"))
        {
            badgeData.userBadges.newGachaEventFlag = DictToParam.IntToInt(userBadge, "new_gacha_event_flag");
        }
        if (userBadge.ContainsKey("new_quest_flag"))
        {
            badgeData.userBadges.newQuestFlag = DictToParam.IntToInt(userBadge, "new_quest_flag");
        }
        if (userBadge.ContainsKey("new_shop_dice_flag"))
        {
            badgeData.userBadges.newShopDiceFlag = DictToParam.IntToInt(userBadge, "new_shop_dice_flag");
        }

        // Succeeded.Target is the object the delegate was created on. A static method or a target
        // that is not a MonoBehaviour gives null. Unity's overloaded comparison also treats a
        // destroyed component as null, so the callback is skipped instead of running on an object
        // that is gone.
        MonoBehaviour callObj = Succeeded.Target as MonoBehaviour;
        if (callObj != null)
        {
            Succeeded();
        }

    }

    // --------------------------------------------------
    // ヘルプ関係
    // --------------------------------------------------
    /// <summary>
    /// ヘルプ情報処理
    /// </summary>
    /// <param name="helpDataDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetHelpData(Dictionary<string, object> helpDataDict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the help list, each entry with child tips taken from the first child_helps
        // element, then sorts children and top-level entries. A null helps list leaves Helps
        // unchanged. The log line reuses another handler's name.
        Debug.Log("SetData::SetQuestContinue()");

        HelpListData helpListData = dataContainer.helpListData;

        List<System.Object> helpDataList = helpDataDict["helps"] as List<System.Object>;
        if (helpDataList != null)
        {
            helpListData.Helps = new HelpData[helpDataList.Count];
            for (int i = 0; i < helpDataList.Count; i++)
            {
                Dictionary<string, object> helpDataListDict = helpDataList[i] as Dictionary<string, object>;
                // A new HelpData for each entry, so Children stays unset for entries without
                // usable child data.
                helpListData.Helps[i] = new HelpData();
                helpListData.Helps[i].Title = DictToParam.StringToString(helpDataListDict, "title");
                helpListData.Helps[i].Description = DictToParam.StringToString(helpDataListDict, "description");
                helpListData.Helps[i].OrderNumber = DictToParam.IntToInt(helpDataListDict, "order_no");

                // childHelpが存在する場合、処理を行う
                if (helpDataListDict.ContainsKey("child_helps") == true)
                {
                    List<System.Object> childHelpDataList = helpDataListDict["child_helps"] as List<System.Object>;

                    // A help entry whose children are null, empty or have no "help" key skips straight to
                    // the next entry and keeps no Children.
                    if (childHelpDataList == null || childHelpDataList.Count == 0)
                    {
                        continue;
                    }

                    // 先頭のデータにデータが存在するか
                    Dictionary<string, object> childHelpDataListDict = childHelpDataList[0] as Dictionary<string, object>;

                    // Only the first child_helps element is inspected, and its help list supplies
                    // all the children.
                    if (childHelpDataListDict.ContainsKey("help") == false)
                    {
                        continue;
                    }

                    List<System.Object> childHelpList = childHelpDataListDict["help"] as List<System.Object>;
                    if (childHelpList == null)
                    {
                        continue;
                    }

                    // childHelpの格納領域を取得
                    ChildHelpData[] childHelps = new ChildHelpData[childHelpList.Count];
                    // Each child maps description to Tips and keeps its image and order number.
                    for (int j = 0; j < childHelpList.Count; j++)
                    {
                        Dictionary<string, object> helpDataChildHelpListDict = childHelpList[j] as Dictionary<string, object>;
                        childHelps[j] = new ChildHelpData();
                        childHelps[j].Title = DictToParam.StringToString(helpDataChildHelpListDict, "title");
                        childHelps[j].Tips = DictToParam.StringToString(helpDataChildHelpListDict, "description");
                        childHelps[j].Image = DictToParam.StringToString(helpDataChildHelpListDict, "image");
                        childHelps[j].OrderNumber = DictToParam.IntToInt(helpDataChildHelpListDict, "order_no");
                    }

                    // 表示順でソート
                    Array.Sort(childHelps);
                    // Array.Sort uses ChildHelpData's own comparison and throws
                    // InvalidOperationException if the type provides none. The sorted array is
                    // attached only after sorting.
                    helpListData.Helps[i].Children = childHelps;
                }
            }

            // 表示順でソート
            Array.Sort(helpListData.Helps);
        }
        // Reached after the top-level entries have also been sorted. The continue statements skip
        // only the child part of an entry, so that entry still takes part in the sort.
        Succeeded();
    }

    // --------------------------------------------------
    // イベントクエスト一覧
    // --------------------------------------------------
    /// <summary>
    /// イべクエ情報処理
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void SetEventQuestListData(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Rebuilds the single and multi event quest lists from event_quest_conditions, whose keys
        // "1" and "2" hold the two lists. Each flag is set true whenever its key holds a non-null
        // value, even an empty list. Every other case sets the flag false and leaves the previous
        // list array in place.
        Debug.Log("SetData::SetEventQuestListData()");

        EventQuestListData eventQuestListData = dataContainer.eventQuestListData;

        if (dict.ContainsKey("event_quest_conditions"))
        {
            if (dict["event_quest_conditions"] != null)
            {
                Dictionary<string, object> eventQuestConditions = dict["event_quest_conditions"] as Dictionary<string, object>;
                if (eventQuestConditions != null)
                {
                    // Key "1" feeds the single list.
                    if (eventQuestConditions.ContainsKey("1"))
                    {
                        if (eventQuestConditions["1"] != null)
                        {
                            List<System.Object> singleList = eventQuestConditions["1"] as List<System.Object>;
                            eventQuestListData.singleEventQuestList = new EventList[singleList.Count];
                            for (var i = 0; i < singleList.Count; i++)
                            {
                                Dictionary<string, object> singleListDict = singleList[i] as Dictionary<string, object>;

                                eventQuestListData.singleEventQuestList[i].id = DictToParam.StringToInt(singleListDict, "id");
                                eventQuestListData.singleEventQuestList[i].eventQuestId = DictToParam.StringToInt(singleListDict, "event_quest_id");
                                eventQuestListData.singleEventQuestList[i].questMode = DictToParam.StringToInt(singleListDict, "quest_mode");
                                eventQuestListData.singleEventQuestList[i].rankMin = DictToParam.StringToInt(singleListDict, "rank_min");
                                eventQuestListData.singleEventQuestList[i].rankMax = DictToParam.StringToInt(singleListDict, "rank_max");
                                eventQuestListData.singleEventQuestList[i].levelMin = DictToParam.StringToInt(singleListDict, "level_min");
                                eventQuestListData.singleEventQuestList[i].levelMax = DictToParam.StringToInt(singleListDict, "level_max");
                                eventQuestListData.singleEventQuestList[i].clearCount = DictToParam.StringToInt(singleListDict, "clear_count");
                                eventQuestListData.singleEventQuestList[i].challengeCount = DictToParam.StringToInt(singleListDict, "challenge_count");
                                eventQuestListData.singleEventQuestList[i].isChallengeable = DictToParam.IntToInt(singleListDict, "is_challengeable");
                                eventQuestListData.singleEventQuestList[i].cleardFlag = DictToParam.IntToInt(singleListDict, "cleared_flag");
                                eventQuestListData.singleEventQuestList[i].clearableCount = DictToParam.IntToInt(singleListDict, "clearable_count");
                                eventQuestListData.singleEventQuestList[i].challengeableCount = DictToParam.IntToInt(singleListDict, "challengeable_count");
                                eventQuestListData.singleEventQuestList[i].webViewId = DictToParam.StringToString(singleListDict, "notice_id");
                                eventQuestListData.singleEventQuestList[i].image1 = DictToParam.StringToString(singleListDict, "image1");
                                eventQuestListData.singleEventQuestList[i].image2 = DictToParam.StringToString(singleListDict, "image2");
                                eventQuestListData.singleEventQuestList[i].note = DictToParam.StringToString(singleListDict, "note");
                                // Comma-separated ids become an int array, so "3,5" gives {3, 5}.
                                // int.Parse throws FormatException on any token that is not a
                                // number, which ends the handler before Succeeded.
                                string[] jobIds = DictToParam.StringToString(singleListDict, "job_ids").Split(',');
                                eventQuestListData.singleEventQuestList[i].jobIds = new int[jobIds.Length];
                                for (var j = 0; j < jobIds.Length; j++)
                                {
                                    eventQuestListData.singleEventQuestList[i].jobIds[j] = int.Parse(jobIds[j]);
                                }

                                // character_ids and dice_ids follow the same split-and-parse rule.
                                string[] characterIds = DictToParam.StringToString(singleListDict, "character_ids").Split(',');
                                eventQuestListData.singleEventQuestList[i].characterIds = new int[characterIds.Length];
                                for (var j = 0; j < characterIds.Length; j++)
                                {
                                    eventQuestListData.singleEventQuestList[i].characterIds[j] = int.Parse(characterIds[j]);
                                }

                                string[] diceIds = DictToParam.StringToString(singleListDict, "dice_ids").Split(',');
                                eventQuestListData.singleEventQuestList[i].diceIds = new int[diceIds.Length];
                                for (var j = 0; j < diceIds.Length; j++)
                                {
                                    eventQuestListData.singleEventQuestList[i].diceIds[j] = int.Parse(diceIds[j]);
                                }

                                // event_quest supplies the name and the start and end times. It is
                                // read with the indexer, so it must exist.
                                Dictionary<string, object> singleListEventQuestListDict = singleListDict["event_quest"] as Dictionary<string, object>;

                                eventQuestListData.singleEventQuestList[i].name = DictToParam.StringToString(singleListEventQuestListDict, "name");
                                eventQuestListData.singleEventQuestList[i].startTime = DictToParam.StringToString(singleListEventQuestListDict, "start_time");
                                eventQuestListData.singleEventQuestList[i].endTime = DictToParam.StringToString(singleListEventQuestListDict, "end_time");

                                // remaining_time seconds become eventEndDateTime by the same
                                // formula as the map deadlines: whole seconds elapsed since
                                // UTCDate plus the remaining ones, added back onto UTCDate. This
                                // runs even when the value is 0, which gives roughly the current
                                // time.
                                eventQuestListData.singleEventQuestList[i].eventRemainingTime = DictToParam.IntToInt(singleListEventQuestListDict, "remaining_time");
                                DateTime now = System.DateTime.Now;
                                System.DateTime localTime = now.ToUniversalTime().ToLocalTime();

                                long unityTime = (long)localTime.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
                                long totalTime = unityTime + eventQuestListData.singleEventQuestList[i].eventRemainingTime;

                                System.DateTime date = ConstantValue.Common.UTCDate;
                                eventQuestListData.singleEventQuestList[i].eventEndDateTime = date.AddSeconds((double)totalTime);

                                // Stages are optional. Without them the quest keeps no stage
                                // array.
                                if (singleListDict.ContainsKey("stages") == true && singleListDict["stages"] != null)
                                {
                                    List<System.Object> singleStagesList = singleListDict["stages"] as List<System.Object>;
                                    eventQuestListData.singleEventQuestList[i].stages = new EventStage[singleStagesList.Count];
                                    for (var j = 0; j < singleStagesList.Count; j++)
                                    {
                                        Dictionary<string, object> singleStagesListDict = singleStagesList[j] as Dictionary<string, object>;
                                        eventQuestListData.singleEventQuestList[i].stages[j].id = DictToParam.StringToInt(singleStagesListDict, "id");
                                        eventQuestListData.singleEventQuestList[i].stages[j].dungeonId = DictToParam.StringToInt(singleStagesListDict, "dungeon_id");
                                        eventQuestListData.singleEventQuestList[i].stages[j].eventQuestId = DictToParam.StringToInt(singleStagesListDict, "event_quest_id");
                                        eventQuestListData.singleEventQuestList[i].stages[j].dificultyLevel = DictToParam.StringToInt(singleStagesListDict, "difficulty_level");
                                        eventQuestListData.singleEventQuestList[i].stages[j].name = DictToParam.StringToString(singleStagesListDict, "name");
                                        eventQuestListData.singleEventQuestList[i].stages[j].stamina = DictToParam.StringToInt(singleStagesListDict, "stamina");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiStamina = DictToParam.StringToInt(singleStagesListDict, "multi_stamina");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleConsumeCoin = DictToParam.StringToInt(singleStagesListDict, "single_consume_coin");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleConsumeAbilityStone = DictToParam.StringToInt(singleStagesListDict, "single_consume_ability_stone");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiConsumeCoin = DictToParam.StringToInt(singleStagesListDict, "multi_consume_coin");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiConsumeAbilityStone = DictToParam.StringToInt(singleStagesListDict, "multi_consume_ability_stone");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleClearCount = DictToParam.StringToInt(singleStagesListDict, "single_clear_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleChallengeCount = DictToParam.StringToInt(singleStagesListDict, "single_challenge_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiClearCount = DictToParam.StringToInt(singleStagesListDict, "multi_clear_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiChallengeCount = DictToParam.StringToInt(singleStagesListDict, "multi_challenge_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].rewardExp = DictToParam.StringToInt(singleStagesListDict, "reward_exp");
                                        eventQuestListData.singleEventQuestList[i].stages[j].rewardAbilityStone = DictToParam.StringToInt(singleStagesListDict, "reward_ability_stone");
                                        eventQuestListData.singleEventQuestList[i].stages[j].rewardCoin = DictToParam.StringToInt(singleStagesListDict, "reward_coin");
                                        // Incidence values are read as floats and the other stage
                                        // numbers as ints; image1 is an int here.
                                        eventQuestListData.singleEventQuestList[i].stages[j].rewardItemIncidence = DictToParam.StringToFloat(singleStagesListDict, "reward_item_incidence");
                                        eventQuestListData.singleEventQuestList[i].stages[j].rewardCharacterId = DictToParam.StringToInt(singleStagesListDict, "reward_character_id");
                                        eventQuestListData.singleEventQuestList[i].stages[j].rewardCharacterIncidence = DictToParam.StringToFloat(singleStagesListDict, "reward_character_incidence");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleRewardExp = DictToParam.StringToInt(singleStagesListDict, "single_reward_exp");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleRewardAbilityStone = DictToParam.StringToInt(singleStagesListDict, "single_reward_ability_stone");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleRewardCoin = DictToParam.StringToInt(singleStagesListDict, "single_reward_coin");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleRewardItemIncidence = DictToParam.StringToFloat(singleStagesListDict, "single_reward_item_incidence");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleRewardCharacterId = DictToParam.StringToInt(singleStagesListDict, "single_reward_character_id");
                                        eventQuestListData.singleEventQuestList[i].stages[j].singleRewardCharacterIncidence = DictToParam.StringToFloat(singleStagesListDict, "single_reward_character_incidence");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiRewardExp = DictToParam.StringToInt(singleStagesListDict, "multi_reward_exp");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiRewardAbilityStone = DictToParam.StringToInt(singleStagesListDict, "multi_reward_ability_stone");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiRewardCoin = DictToParam.StringToInt(singleStagesListDict, "multi_reward_coin");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiRewardItemIncidence = DictToParam.StringToFloat(singleStagesListDict, "multi_reward_item_incidence");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiRewardCharacterId = DictToParam.StringToInt(singleStagesListDict, "multi_reward_character_id");
                                        eventQuestListData.singleEventQuestList[i].stages[j].multiRewardCharacterIncidence = DictToParam.StringToFloat(singleStagesListDict, "multi_reward_character_incidence");
                                        eventQuestListData.singleEventQuestList[i].stages[j].orderNo = DictToParam.StringToInt(singleStagesListDict, "order_no");
                                        eventQuestListData.singleEventQuestList[i].stages[j].timeLimit = DictToParam.StringToInt(singleStagesListDict, "time_limit");
                                        eventQuestListData.singleEventQuestList[i].stages[j].bombCount = DictToParam.StringToInt(singleStagesListDict, "bomb_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].itemCount = DictToParam.StringToInt(singleStagesListDict, "item_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].tigereyeCount = DictToParam.StringToInt(singleStagesListDict, "tigereye_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].image1 = DictToParam.StringToInt(singleStagesListDict, "image1");
                                        eventQuestListData.singleEventQuestList[i].stages[j].bossImageType = DictToParam.StringToInt(singleStagesListDict, "boss_image_type");
                                        eventQuestListData.singleEventQuestList[i].stages[j].releaseFlag = DictToParam.StringToInt(singleStagesListDict, "release_flag");
                                        eventQuestListData.singleEventQuestList[i].stages[j].isChallengeable = DictToParam.IntToInt(singleStagesListDict, "is_challengeable");
                                        eventQuestListData.singleEventQuestList[i].stages[j].cleardFlag = DictToParam.IntToInt(singleStagesListDict, "cleared_flag");
                                        eventQuestListData.singleEventQuestList[i].stages[j].clearableCount = DictToParam.IntToInt(singleStagesListDict, "clearable_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].challengeableCount = DictToParam.IntToInt(singleStagesListDict, "challengeable_count");
                                        eventQuestListData.singleEventQuestList[i].stages[j].nameColor = DictToParam.StringToString(singleStagesListDict, "name_color");
                                    }
                                }
                            }
                            // Set even when the list is empty, because only a null value counts as
                            // no event.
                            eventQuestListData.isSingleEvent = true;
                        }
                        else
                        {
                            eventQuestListData.isSingleEvent = false;
                        }
                    }
                    else
                    {
                        eventQuestListData.isSingleEvent = false;
                    }



                    // Key "2" feeds the multi list, parsed the same way as key "1".
                    if (eventQuestConditions.ContainsKey("2"))
                    {
                        if (eventQuestConditions["2"] != null)
                        {
                            List<System.Object> multiList = eventQuestConditions["2"] as List<System.Object>;
                            eventQuestListData.multiEventQuestList = new EventList[multiList.Count];
                            for (var i = 0; i < multiList.Count; i++)
                            {
                                Dictionary<string, object> multiListDict = multiList[i] as Dictionary<string, object>;

                                eventQuestListData.multiEventQuestList[i].id = DictToParam.StringToInt(multiListDict, "id");
                                eventQuestListData.multiEventQuestList[i].eventQuestId = DictToParam.StringToInt(multiListDict, "event_quest_id");
                                eventQuestListData.multiEventQuestList[i].questMode = DictToParam.StringToInt(multiListDict, "quest_mode");
                                eventQuestListData.multiEventQuestList[i].rankMin = DictToParam.StringToInt(multiListDict, "rank_min");
                                eventQuestListData.multiEventQuestList[i].rankMax = DictToParam.StringToInt(multiListDict, "rank_max");
                                eventQuestListData.multiEventQuestList[i].levelMin = DictToParam.StringToInt(multiListDict, "level_min");
                                eventQuestListData.multiEventQuestList[i].levelMax = DictToParam.StringToInt(multiListDict, "level_max");
                                eventQuestListData.multiEventQuestList[i].clearCount = DictToParam.StringToInt(multiListDict, "clear_count");
                                eventQuestListData.multiEventQuestList[i].challengeCount = DictToParam.StringToInt(multiListDict, "challenge_count");
                                eventQuestListData.multiEventQuestList[i].isChallengeable = DictToParam.IntToInt(multiListDict, "is_challengeable");
                                eventQuestListData.multiEventQuestList[i].cleardFlag = DictToParam.IntToInt(multiListDict, "cleared_flag");
                                eventQuestListData.multiEventQuestList[i].clearableCount = DictToParam.IntToInt(multiListDict, "clearable_count");
                                eventQuestListData.multiEventQuestList[i].challengeableCount = DictToParam.IntToInt(multiListDict, "challengeable_count");
                                eventQuestListData.multiEventQuestList[i].webViewId = DictToParam.StringToString(multiListDict, "notice_id");
                                eventQuestListData.multiEventQuestList[i].image1 = DictToParam.StringToString(multiListDict, "image1");
                                eventQuestListData.multiEventQuestList[i].image2 = DictToParam.StringToString(multiListDict, "image2");
                                eventQuestListData.multiEventQuestList[i].note = DictToParam.StringToString(multiListDict, "note");
                                // Same split-and-parse rule as in the single list.
                                string[] jobIds = DictToParam.StringToString(multiListDict, "job_ids").Split(',');
                                eventQuestListData.multiEventQuestList[i].jobIds = new int[jobIds.Length];
                                for (var j = 0; j < jobIds.Length; j++)
                                {
                                    eventQuestListData.multiEventQuestList[i].jobIds[j] = int.Parse(jobIds[j]);
                                }

                                string[] characterIds = DictToParam.StringToString(multiListDict, "character_ids").Split(',');
                                eventQuestListData.multiEventQuestList[i].characterIds = new int[characterIds.Length];
                                for (var j = 0; j < characterIds.Length; j++)
                                {
                                    eventQuestListData.multiEventQuestList[i].characterIds[j] = int.Parse(characterIds[j]);
                                }

                                string[] diceIds = DictToParam.StringToString(multiListDict, "dice_ids").Split(',');
                                eventQuestListData.multiEventQuestList[i].diceIds = new int[diceIds.Length];
                                for (var j = 0; j < diceIds.Length; j++)
                                {
                                    eventQuestListData.multiEventQuestList[i].diceIds[j] = int.Parse(diceIds[j]);
                                }

                                Dictionary<string, object> multiListEventQuestListDict = multiListDict["event_quest"] as Dictionary<string, object>;

                                eventQuestListData.multiEventQuestList[i].name = DictToParam.StringToString(multiListEventQuestListDict, "name");
                                eventQuestListData.multiEventQuestList[i].startTime = DictToParam.StringToString(multiListEventQuestListDict, "start_time");
                                eventQuestListData.multiEventQuestList[i].endTime = DictToParam.StringToString(multiListEventQuestListDict, "end_time");

                                // Same deadline conversion as in the single list.
                                eventQuestListData.multiEventQuestList[i].eventRemainingTime = DictToParam.IntToInt(multiListEventQuestListDict, "remaining_time");
                                DateTime now = System.DateTime.Now;
                                System.DateTime localTime = now.ToUniversalTime().ToLocalTime();

                                long unityTime = (long)localTime.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
                                long totalTime = unityTime + eventQuestListData.multiEventQuestList[i].eventRemainingTime;

                                System.DateTime date = ConstantValue.Common.UTCDate;
                                eventQuestListData.multiEventQuestList[i].eventEndDateTime = date.AddSeconds((double)totalTime);

                                if (multiListDict.ContainsKey("stages") == true && multiListDict["stages"] != null)
                                {
                                    List<System.Object> multiStagesList = multiListDict["stages"] as List<System.Object>;
                                    eventQuestListData.multiEventQuestList[i].stages = new EventStage[multiStagesList.Count];
                                    for (var j = 0; j < multiStagesList.Count; j++)
                                    {
                                        Dictionary<string, object> multiStagesListDict = multiStagesList[j] as Dictionary<string, object>;
                                        eventQuestListData.multiEventQuestList[i].stages[j].id = DictToParam.StringToInt(multiStagesListDict, "id");
                                        eventQuestListData.multiEventQuestList[i].stages[j].dungeonId = DictToParam.StringToInt(multiStagesListDict, "dungeon_id");
                                        eventQuestListData.multiEventQuestList[i].stages[j].eventQuestId = DictToParam.StringToInt(multiStagesListDict, "event_quest_id");
                                        eventQuestListData.multiEventQuestList[i].stages[j].dificultyLevel = DictToParam.StringToInt(multiStagesListDict, "difficulty_level");
                                        eventQuestListData.multiEventQuestList[i].stages[j].name = DictToParam.StringToString(multiStagesListDict, "name");
                                        eventQuestListData.multiEventQuestList[i].stages[j].stamina = DictToParam.StringToInt(multiStagesListDict, "stamina");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiStamina = DictToParam.StringToInt(multiStagesListDict, "multi_stamina");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleConsumeCoin = DictToParam.StringToInt(multiStagesListDict, "single_consume_coin");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleConsumeAbilityStone = DictToParam.StringToInt(multiStagesListDict, "single_consume_ability_stone");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiConsumeCoin = DictToParam.StringToInt(multiStagesListDict, "multi_consume_coin");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiConsumeAbilityStone = DictToParam.StringToInt(multiStagesListDict, "multi_consume_ability_stone");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleClearCount = DictToParam.StringToInt(multiStagesListDict, "single_clear_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleChallengeCount = DictToParam.StringToInt(multiStagesListDict, "single_challenge_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiClearCount = DictToParam.StringToInt(multiStagesListDict, "multi_clear_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiChallengeCount = DictToParam.StringToInt(multiStagesListDict, "multi_challenge_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].rewardExp = DictToParam.StringToInt(multiStagesListDict, "reward_exp");
                                        eventQuestListData.multiEventQuestList[i].stages[j].rewardAbilityStone = DictToParam.StringToInt(multiStagesListDict, "reward_ability_stone");
                                        eventQuestListData.multiEventQuestList[i].stages[j].rewardCoin = DictToParam.StringToInt(multiStagesListDict, "reward_coin");
                                        eventQuestListData.multiEventQuestList[i].stages[j].rewardItemIncidence = DictToParam.StringToFloat(multiStagesListDict, "reward_item_incidence");
                                        eventQuestListData.multiEventQuestList[i].stages[j].rewardCharacterId = DictToParam.StringToInt(multiStagesListDict, "reward_character_id");
                                        eventQuestListData.multiEventQuestList[i].stages[j].rewardCharacterIncidence = DictToParam.StringToFloat(multiStagesListDict, "reward_character_incidence");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleRewardExp = DictToParam.StringToInt(multiStagesListDict, "single_reward_exp");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleRewardAbilityStone = DictToParam.StringToInt(multiStagesListDict, "single_reward_ability_stone");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleRewardCoin = DictToParam.StringToInt(multiStagesListDict, "single_reward_coin");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleRewardItemIncidence = DictToParam.StringToFloat(multiStagesListDict, "single_reward_item_incidence");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleRewardCharacterId = DictToParam.StringToInt(multiStagesListDict, "single_reward_character_id");
                                        eventQuestListData.multiEventQuestList[i].stages[j].singleRewardCharacterIncidence = DictToParam.StringToFloat(multiStagesListDict, "single_reward_character_incidence");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiRewardExp = DictToParam.StringToInt(multiStagesListDict, "multi_reward_exp");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiRewardAbilityStone = DictToParam.StringToInt(multiStagesListDict, "multi_reward_ability_stone");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiRewardCoin = DictToParam.StringToInt(multiStagesListDict, "multi_reward_coin");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiRewardItemIncidence = DictToParam.StringToFloat(multiStagesListDict, "multi_reward_item_incidence");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiRewardCharacterId = DictToParam.StringToInt(multiStagesListDict, "multi_reward_character_id");
                                        eventQuestListData.multiEventQuestList[i].stages[j].multiRewardCharacterIncidence = DictToParam.StringToFloat(multiStagesListDict, "multi_reward_character_incidence");
                                        eventQuestListData.multiEventQuestList[i].stages[j].orderNo = DictToParam.StringToInt(multiStagesListDict, "order_no");
                                        eventQuestListData.multiEventQuestList[i].stages[j].timeLimit = DictToParam.StringToInt(multiStagesListDict, "time_limit");
                                        eventQuestListData.multiEventQuestList[i].stages[j].bombCount = DictToParam.StringToInt(multiStagesListDict, "bomb_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].itemCount = DictToParam.StringToInt(multiStagesListDict, "item_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].tigereyeCount = DictToParam.StringToInt(multiStagesListDict, "tigereye_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].image1 = DictToParam.StringToInt(multiStagesListDict, "image1");
                                        eventQuestListData.multiEventQuestList[i].stages[j].bossImageType = DictToParam.StringToInt(multiStagesListDict, "boss_image_type");
                                        eventQuestListData.multiEventQuestList[i].stages[j].releaseFlag = DictToParam.StringToInt(multiStagesListDict, "release_flag");
                                        eventQuestListData.multiEventQuestList[i].stages[j].isChallengeable = DictToParam.IntToInt(multiStagesListDict, "is_challengeable");
                                        eventQuestListData.multiEventQuestList[i].stages[j].cleardFlag = DictToParam.IntToInt(multiStagesListDict, "cleared_flag");
                                        eventQuestListData.multiEventQuestList[i].stages[j].clearableCount = DictToParam.IntToInt(multiStagesListDict, "clearable_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].challengeableCount = DictToParam.IntToInt(multiStagesListDict, "challengeable_count");
                                        eventQuestListData.multiEventQuestList[i].stages[j].nameColor = DictToParam.StringToString(multiStagesListDict, "name_color");
                                    }
                                }
                            }
                            // Same rule as for isSingleEvent.
                            eventQuestListData.isMultiEvent = true;
                        }
                        else
                        {
                            eventQuestListData.isMultiEvent = false;
                        }
                    }
                    else
                    {
                        eventQuestListData.isMultiEvent = false;
                    }
                }
                else
                {
                    // A conditions value that is not a dictionary turns both flags off, and the
                    // lists keep their previous arrays.
                    eventQuestListData.isSingleEvent = false;
                    eventQuestListData.isMultiEvent = false;
                }
            }
            else
            {
                // A null conditions value also turns both flags off.
                eventQuestListData.isSingleEvent = false;
                eventQuestListData.isMultiEvent = false;
            }
        }
        else
        {
            // A missing conditions key does the same.
            eventQuestListData.isSingleEvent = false;
            eventQuestListData.isMultiEvent = false;
        }

        Succeeded();
    }
    // --------------------------------------------------
    // chache専用
    // --------------------------------------------------

    public void CallNonReturnValueAPI(Dictionary<string, object> dict, Action Succeeded, Action<string> Failed)
    {
        // Shared success handler for calls whose response carries nothing to store.
        Debug.Log("SetData::CallNonReturnValueAPI()");
        Succeeded();
    }

    // --------------------------------------------------
    // デバッグ用
    // --------------------------------------------------
    /// <summary>
    /// データ消去情報処理
    /// </summary>
    /// <param name="callBackOnDebugDict"></param>
    /// <param name="Succeeded"></param>
    /// <param name="Failed"></param>
    public void CallBackOnDebug(Dictionary<string, object> callBackOnDebugDict, Action Succeeded, Action<string> Failed)
    {
        // Debug handler: reads nothing and reports success.
        Debug.Log("SetData::CallBackOnDebug()");
        Succeeded();
    }
}
