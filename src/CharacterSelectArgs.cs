/*
 * Event quest data as plain structs. Each EventList holds one event's entry limits by rank and
 * level, and the job, character and dice ids it allows. It also holds clear and challenge
 * counters, timing, display text and its stages as an EventStage array. EventStage holds per-stage
 * cost and counters, with rewards split into combined, single-play and multi-play values. Neither
 * type has logic; copying a struct copies every field value, but the array fields still refer to
 * the same arrays, and in a default value they are null.
 */
using System;

public struct EventList
{
    public int id;                           //イベントクエストID
    public int eventQuestId;                 //イベントクエストID　(Maps参照用)
    public int questMode;                    //QuestMode
    public int rankMin;                      //ランク下限
    public int rankMax;                      //ランク上限
    public int levelMin;                     //レベル下限
    public int levelMax;                     //レベル上限
    /// <summary>
    /// An empty array and a null one are distinct; a default EventList gives null, so readers have
    /// to handle both.
    /// </summary>
    public int[] jobIds;                     //ジョブID
    public int[] characterIds;               //キャラクターID
    public int[] diceIds;                    //ダイスID
    public int clearCount;                   //クリア回数
    public int challengeCount;               //挑戦回数
    public int isChallengeable;              //挑戦可能フラグ
    public int cleardFlag;                   //クリア状態
    public int clearableCount;               //クリア可能な残りの回数
    public int challengeableCount;           //挑戦可能な残りの回数
    /// <summary>
    /// The remaining time is an int kept beside eventEndDateTime; nothing here derives one from the
    /// other, so both have to be set together.
    /// </summary>
    public int eventRemainingTime;           //イベント残り時間
    public DateTime eventEndDateTime;        //イベント終了日時
    public string webViewId;                 //WebViewId
    /// <summary>
    /// Start and end are strings, while the end also appears as a DateTime above; parsing is left
    /// to the code that reads them.
    /// </summary>
    public string startTime;                 //開始日時
    public string endTime;                   //終了日時
    public string name;                      //イベント名
    public string note;                      //備考
    public string image1;                    //イベントイメージ
    public string image2;                    //イベントイメージ
    public EventStage[] stages;              //ステージリスト
}

public struct EventStage
{
    public int id;                           //イベントステージID
    public int dungeonId;                    //ダンジョンID
    /// <summary>
    /// The stage keeps its own eventQuestId; nothing here checks that it equals the parent
    /// EventList's value.
    /// </summary>
    public int eventQuestId;                 //イベントクエストID
    public int dificultyLevel;               //難易度
    public string name;                      //ステージ名
    public int stamina;                      //スタミナ
    public int multiStamina;                 //マルチスタミナ
    public int singleConsumeCoin;            //シングル消費コイン
    public int singleConsumeAbilityStone;    //シングル消費アビリティストーン
    public int multiConsumeCoin;             //マルチ消費コイン
    public int multiConsumeAbilityStone;     //マルチ消費アビリティストーン
    public int singleClearCount;             //シングルクリア回数
    public int singleChallengeCount;         //シングル挑戦回数
    public int multiClearCount;              //マルチクリア回数
    public int multiChallengeCount;          //マルチ挑戦回数
    public int rewardExp;                    //獲得経験値(シングル＋マルチ)
    public int rewardAbilityStone;           //獲得アビリティストーン(シングル＋マルチ)
    public int rewardCoin;                   //獲得コイン
    public float rewardItemIncidence;        //アイテム獲得確率
    public int rewardCharacterId;            //キャラクター獲得ID
    public float rewardCharacterIncidence;   //キャラクター獲得確率
    /// <summary>
    /// The single* and multi* reward fields sit beside the combined ones above and are not summed
    /// here.
    /// </summary>
    public int singleRewardExp;              //シングル獲得経験値
    public int singleRewardAbilityStone;     //シングル獲得アビリティストーン
    public int singleRewardCoin;             //シングル獲得コイン
    public float singleRewardItemIncidence;  //シングルアイテム獲得確率
    public int singleRewardCharacterId;      //シングルキャラクターID
    public float singleRewardCharacterIncidence; //シングルキャラクター獲得確率
    public int multiRewardExp;               //マルチ獲得経験値
    public int multiRewardAbilityStone;      //マルチ獲得アビリティストーン
    public int multiRewardCoin;              //マルチ獲得コイン
    public float multiRewardItemIncidence;   //マルチアイテム獲得確率
    public int multiRewardCharacterId;       //マルチキャラクターID
    public float multiRewardCharacterIncidence;  //マルチキャラクター獲得確率
    public int orderNo;                      //順番
    public int timeLimit;                    //挑戦回数制限
    public int bombCount;                    //ボム数
    public int itemCount;                    //アイテム数
    public int tigereyeCount;                //とらめ数
    public int image1;                       //画像
    public int bossImageType;                //ボス画像タイプ
    public int releaseFlag;                  //リリースフラグ
    public int isChallengeable;              //挑戦可能フラグ
    public int cleardFlag;                   //クリア状態
    public int clearableCount;               //クリア可能な残りの回数　＋－９９フィルターで残り回数を上書きするため使用
    public int challengeableCount;           //挑戦可能な残りの回数　＋－９９フィルターで残り回数を上書きするため使用
    public string nameColor;                 //クエスト名文字色
}
