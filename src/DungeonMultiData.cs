/*
 * Holds state for a multiplayer dungeon session: lobby room listings, the joined room and its
 * players, the current stage, the party's and enemies' battle stats, and a quest-cleared flag. The
 * nested serializable classes describe battle data. BattleAction is the shared unit of effect, and
 * dice faces, skills and enemy battle conditions each hold arrays of it. The constructor runs
 * Initialize, which sets session fields back to null, zero, false or empty; it leaves stageData
 * and roomInfoAge alone. Every property is a plain get/set over its field with no checks. Array
 * properties hand out the stored array itself, so changes made through them change this object.
 */
using UnityEngine;
using ConstantValueExtension;
using System;

/// <summary>ダンジョン周りで使用する構造体とか</summary>
public class DungeonMultiData
{
    /// <summary>行動タイプデータ</summary>
    [Serializable]
    public class BattleAction
    {
        /// <summary>
        /// Selects the kind of effect from eBattleAction. Unity serializes enum fields by integer
        /// value, so a stored number maps to the member at that position; for example, 1 is Attack
        /// and 32 is DefenseAll.
        /// </summary>
        public eBattleAction actionTypeId;                           //!< 行動タイプID
        public string actionName;                                    //!< 行動タイプ名
        /// <summary>
        /// How this number is read depends on actionPointType, which chooses between the ePointType
        /// readings of multiplier, rate-based recovery and fixed-value recovery.
        /// </summary>
        public float actionPoint;                                    //!< 行動タイプのポイント
        public ePointType actionPointType;                           //!< 行動タイプのポイントタイプ
        public int useHp;                                            //!< 消費HP
        public int turnCount;                                        //!< ターン数
        public int diceNumber;                                       //!< ダイス値
    }

    /// <summary>ステージデータ</summary>
    [Serializable]
    public class StageData
    {
        public string stageImage;                                    //!< ステージ画像
        public string stageName;                                     //!< ステージ名
        public string dungeonName;                                   //!< ダンジョン名
        public string worldName;                                     //!< ワールド名
        public int timeLimit;                                        //!< 制限時間（５ターン毎に１秒減る）
        public int bombCount;                                        //!< 爆弾ドロップ数
        public int bossPictPosisionPattern; //!< 画像位置パターン(0:上, 1:中, 2:下)
        public int itemCount;                                        //!< アイテムドロップ数
        public int tigereyeCount;                                    //!< タイガーアイドロップ数
    }

    /// <summary> キャラクターのステータス </summary>
    [Serializable]
    public class CharaStatus
    {
        /// <summary> ダイスデータ </summary>
        [Serializable]
        public class Dice
        {
            /// <summary> ダイスデータ </summary>
            [Serializable]
            public class Number
            {
                public string description;                                   //!< ダイスの目の説明
                public int count;                                            //!< ダイスのレベル
                /// <summary>
                /// A face holds an array of actions rather than a single one, so one face can
                /// describe several effects.
                /// </summary>
                public BattleAction[] actions;                               //!< ダイスの目の効果
            }

            public string imageId1;                                      //!< ダイスの画像名１
            public string imageId2;                                      //!< ダイスの画像名２
            public string name;                                          //!< ダイスの名前
            public int count;                                            //!< ダイスのカウント
            /// <summary>
            /// Each entry describes one face, with its own description, level count and action
            /// array.
            /// </summary>
            public Number[]  numbers;                                    //!< ダイスの数
            public int level;                                            //!< ダイスのレベル
            public int id;                                               //!< ダイスのユニークID
        }

        /// <summary> スキルのデータ</summary>
        [Serializable]
        public class Skill
        {
            public int id;                                               //!< スキルのユニークID
            public string name;                                          //!< スキルの名前
            public string description;                                   //!< スキルの説明
            /// <summary>
            /// Uses the same BattleAction type as dice faces, so skill effects and dice effects are
            /// described in the same shape.
            /// </summary>
            public BattleAction[] actions;                               //!< スキルのアクション
        }

        public int characterId;                                          //!< characterId
        public string image1;                                            //!< 立ち絵１
        public string image2;                                            //!< 立ち絵２
        public string image3;                                            //!< 立ち絵３
        public string image4;                                            //!< 立ち絵４
        public string image5;                                            //!< 立ち絵５
        public string skill1SoundId;                                     //!< スキル１SE
        public string skill2SoundId;                                     //!< スキル２SE
        public string skill3SoundId;                                     //!< スキル３SE

        public int hitpoint;                                             //!< ヒットポイント
        public int hitpointMAX;                                          //!< ヒットポイント MAX
        public int attack;                                               //!< 攻撃力
        public int defense;                                              //!< 防御力
        public int heal;                                                 //!< 回復力
        public int agility;                                              //!< 素早さ
        /// <summary>
        /// The diff fields sit beside the base stats attack, defense, heal, agility and hitpoint.
        /// Nothing in this class combines a buff with its base value; that is left to the code that
        /// reads them.
        /// </summary>
        public int diffAttack;                                           //!< 選択バフ ATTACK
        public int diffDefense;                                          //!< 選択バフ DEFENSE
        public int diffHeal;                                             //!< 選択バフ HEAL
        public int diffAgility;                                          //!< 選択バフ AGILITY
        public int diffHitpoint;                                         //!< 選択バフ HITPOINT
        public int diceId;                                               //!< ダイスID
        public Dice diceStatus;                                          //!< ダイスステータス
        /// <summary>
        /// skills and skillUsed are separate arrays. The constructor sizes skillUsed from
        /// ConstantValue.CharaState.SkillsNum, not from skills.Length.
        /// </summary>
        public Skill[] skills;                                           //!< 持っているスキルの数
        public bool[] skillUsed;                                         //!< 使用済みフラグ

        public int species;                                              //!< 種族
        public int job;                                                  //!< 職業
        public int battlePositionId;                                     //!< 配置ID
        public string name;                                              //!< 名前
        public string jobImage;                                          //!< 職業の画像
        public int level;                                                //!< レベル
        public int potentialLevelId;                                     //!< 才能レベル
        public int userPId;                                              //!< ユーザーPID
        /// <summary>
        /// Defaults to eMoveStatus.None, the zero member, on a new instance.
        /// </summary>
        public eMoveStatus move;                                         //!< 移動状態

        /// <summary>
        /// Allocates skillUsed, so a new status starts with every flag false. All other fields keep
        /// their defaults, so skills and diceStatus are null until assigned.
        /// </summary>
        public CharaStatus()
        {
            skillUsed = new bool[ConstantValue.CharaState.SkillsNum];
        }
    }

    /// <summary> 敵のステータス </summary>
    [Serializable]
    public class EnemyStatus
    {
        public int hitpoint;                                             //!< 体力
        public int attack;                                               //!< Attack
        public int defense;                                              //!< Defense
        public int heal;                                                 //!< Heal
        public int agility;                                              //!< 素早さ
        public int diffAttack;                                           //!< 選択バフ ATTACK
        public int diffDefense;                                          //!< 選択バフ DEFENSE
        public int diffHeal;                                             //!< 選択バフ HEAL
        public int diffAgility;                                          //!< 選択バフ AGILITY
        public int diffHitpoint;                                         //!< 選択バフ HITPOINT
        public int hitpointMAX;                                          //!< 最大ポイント

        public string name;                                              //!< 名前
        public string image1;                                            //!< image1
        public string image2;                                            //!< image2
        public bool firstAttackFlag;                                     //!< 先攻フラグ
        public int weakJobId;                                            //!< 弱点ジョブ
        public eMoveStatus move;                                         //!< 移動状態
        /// <summary>
        /// Each condition pairs a type, a rate and a value with its own action array; the array is
        /// null until assigned.
        /// </summary>
        public BattleCondition[] battleConditions;                       //!< 戦闘条件

        /// <summary>
        /// Restores hitpoint to hitpointMAX and logs the new value. The diff buffs, move and
        /// battleConditions are left unchanged, so a retried boss keeps them.
        /// </summary>
        public void retry()
        {
            hitpoint = hitpointMAX;
            Debug.Log("EnemyStatus::retry() Boss, HP:" + this.hitpoint);
        }
    }
    /// <summary>敵行動プロット</summary>
    [Serializable]
    public struct BattleCondition
    {
        public int id;                                                   //!< ユニークID
        public int conditionType;                                        //!< 条件タイプ
        public int conditionRate;                                        //!< 条件率
        public int conditionValue;                                       //!< 条件の追加項目
        /// <summary>
        /// BattleCondition is a struct, so copying one copies this array reference, not the
        /// actions; the copies share the same BattleAction objects.
        /// </summary>
        public BattleAction[] battleActions;                             //!< 行動パターン
    }

    private int roomInfoNum;                                             //!< ルーム情報の数
    private bool isDispFriend;                                           //!< フレンド出現
    private bool isDispRandom;                                           //!< ランダム出現
    private string roomName;                                             //!< 部屋の名前
    private bool isMaster;                                               //!< マスタークライアントフラグ
    /// <summary>
    /// playerPIds, playerUIds, playerDecks, playerNumToPIdList and playerEnable are separate
    /// arrays. Nothing here sizes them or checks their lengths against playerCount.
    /// </summary>
    private int[] playerPIds;                                            //!< プレイヤーPIDリスト
    private string[] playerUIds;                                         //!< プレイヤーUIDリスト
    private string[] playerDecks;                                        //!< プレイヤーDeckIDリスト
    private int[] playerNumToPIdList;                                    //!< プレイヤー番号に対応するPIDが入ったリスト
    private bool[] playerEnable;                                         //!< プレイヤー有効フラグ
    private int playerCount;                                             //!< プレイヤーの数
    private int[] tigersEyeCount;                                        //!< タイガーアイの数
    private RoomInfo[] multiRoomInfo;                                    //!< ロビーで使用するルーム一覧情報
    /// <summary>
    /// Initialize does not reset this field, so it keeps its value across resets; a new object
    /// starts it at 0.
    /// </summary>
    private int roomInfoAge;                                             //!< ルームの生存時間
    private string[] resultUids;                                         //!< リザルトのUIDリスト

    /// <summary>
    /// Initialize sets this back to null, so every reset drops the reference to the notifying
    /// object.
    /// </summary>
    private GameObject releaseToBoss;                                    //!< ボス戦に移行することを通知したオブジェクト
    /// <summary>
    /// Initialize does not touch this field, so StageDataInfo can return stage data from an earlier
    /// session until it is assigned again.
    /// </summary>
    private StageData stageData;                                         //!< ステージデータ
    private CharaStatus[] charaStatuses;                                 //!< キャラクターステータス
    private EnemyStatus[] enemyStatuses;                                 //!< エネミーステータス

    private bool questCleared;                                           //!< クエストクリアフラグ

    /// <summary>コンストラクタ</summary>
    public DungeonMultiData()
    {
        // Initialize assigns these two again along with the rest of the session fields. A new
        // object therefore ends in the same state as after any later Initialize call, with
        // roomInfoAge at 0 and stageData null.
        this.isMaster = false;
        this.resultUids = null;
        this.Initialize();
    }

    /// <summary>
    /// 初期化関数
    /// </summary>
    public void Initialize()
    {
        // Arrays are reset to null, not to empty arrays. Code that indexes PlayerPIds,
        // CharaStatuses or similar after a reset must assign new arrays first, or it will get a
        // NullReferenceException.
        this.roomInfoNum = 0;
        this.isDispFriend = false;
        this.isDispRandom = false;
        // roomName is the one field that becomes string.Empty instead of null, so RoomName can be
        // compared or concatenated right after a reset.
        this.roomName = string.Empty;
        this.isMaster = false;
        this.playerPIds = null;
        this.playerUIds = null;
        this.playerDecks = null;
        this.playerNumToPIdList = null;
        this.playerEnable = null;
        this.playerCount = 0;
        this.tigersEyeCount = null;
        this.multiRoomInfo = null;
        this.resultUids = null;
        this.releaseToBoss = null;
        this.charaStatuses = null;
        this.enemyStatuses = null;
        this.questCleared = false;
    }

    /// <summary> 行動のタイプ</summary>
    [Serializable]
    public enum eBattleAction
    {
        /// <summary>
        /// Members after None take consecutive values, from Attack at 1 through DefenseAll at 32.
        /// Adding or reordering members shifts the number of every later member, and with it the
        /// meaning of stored values.
        /// </summary>
        None = 0,
        Attack,                  //!< 攻撃
        Defense,                 //!< 防御
        Heal,                    //!< 回復
        Avoidance,               //!< 回避
        Miss,                    //!< ミス
        AttackAll,               //!< 全体に攻撃
        HealAll,                 //!< 全体に回復
        SelectHealKnown,         //!< 確率選択回復
        RiseAttack,              //!< ATTACK UP
        RiseDefense,             //!< DEFENSE UP
        RiseHeal,                //!< HEAL UP
        RiseAgility,             //!< AGILITY UP
        RiseHitpoint,            //!< HITPOINT UP
        SelectAttack,            //!< ATTACK UP/DOWN
        SelectDefense,           //!< DEFENSE UP/DOWN
        SelectHeal,              //!< HEAL UP/DOWN
        SelectAgility,           //!< AGILITY UP/DOWN
        SelectHitpointUp,        //!< HITPOINT UP
        RiseAttackAll,           //!< FULL ATTACK UP
        RiseDefenseAll,          //!< FULL DEFENSE UP
        RiseHealAll,             //!< FULL HEAL UP
        RiseAgilityAll,          //!< FULL AGILITY UP
        RiseHitpointAll,         //!< FULL HITPOINT UP
        SuicideBomb,             //!< 自爆
        ContinuedDamage,         //!< 継続ダメージ
        ContinuedPalsy,          //!< 継続麻痺
        ContinuedHeal,           //!< 継続回復
        RecoveryPoison,          //!< 毒回復
        RecoveryPalsy,           //!< 麻痺回復
        RecoveryAll,             //!< 全状態異常回復
        AilmentInvalid,          //!< 状態異常無効
        DefenseAll,              //!< 全体防御
    }

    /// <summary>移動状態</summary>
    public enum eMoveStatus
    {
        /// <summary>
        /// None is 0, the value that every new CharaStatus and EnemyStatus starts with.
        /// </summary>
        None = 0,
        Done
    }

    /// <summary>ポイントのタイプ</summary>
    public enum ePointType
    {
        /// <summary>
        /// None is 0, so a BattleAction created without data has no point type.
        /// </summary>
        None = 0,
        Multiple,                //倍率
        Percent,                 //確率回復
        Value,                   //値回復
    }
    
    /// <summary>ルーム情報</summary>
    public struct RoomInfo
    {
        /// <summary>
        /// RoomInfo is a struct, so reading an element of MultiRoomInfo into a variable copies it;
        /// edits to the copy do not reach the array.
        /// </summary>
        public string roomName;          //!< ルーム名
        public string roomId;            //!< ルームID
        public string roomMasterName;    //!< ルームマスター名
        public string roomMasterUid;     //!< ルームマスターUID
        public string dungeonName;       //!< ダンジョン名
        public int    menberNum;         //!< メンバー数
        public bool   isFriendSearch;    //!< フレンド検索フラグ
    }
    
    /// <summary> ルーム情報数 </summary>
    public int RoomInfoNum
    {
        // Nothing here ties this count to MultiRoomInfo.Length.
        get { return this.roomInfoNum; }
        set { this.roomInfoNum = value; }
    }

    /// <summary> フレンド出現フラグ </summary>
    public bool IsDispFriend
    {
        get { return this.isDispFriend; }
        set { this.isDispFriend = value; }
    }

    /// <summary> ランダム出現フラグ </summary>
    public bool IsDispRandom
    {
        get { return this.isDispRandom; }
        set { this.isDispRandom = value; }
    }

    /// <summary> 部屋の名前 </summary>
    public string RoomName
    {
        get { return this.roomName; }
        set { this.roomName = value; }
    }
    
    /// <summary> マスタークライアントフラグ </summary>
    public bool IsMaster
    {
        // Initialize resets this to false, so after a reset this client counts as non-master until
        // it is set again.
        get { return this.isMaster; }
        set { this.isMaster = value; }
    }

    /// <summary> プレイヤーPID リスト </summary>
    public int[] PlayerPIds
    {
        // Returns the stored array itself, so writing elements through it changes this object's
        // state.
        get { return this.playerPIds; }
        set { this.playerPIds = value; }
    }

    /// <summary> プレイヤーUID リスト </summary>
    public string[] PlayerUIds
    {
        get { return this.playerUIds; }
        set { this.playerUIds = value; }
    }

    /// <summary> プレイヤーDeckID リスト </summary>
    public string[] PlayerDecks
    {
        get { return this.playerDecks; }
        set { this.playerDecks = value; }
    }

    /// <summary> プレイヤー番号に対応するPID  </summary>
    public int[] PlayerNumToPIdList
    {
        get { return this.playerNumToPIdList; }
        set { this.playerNumToPIdList = value; }
    }

    /// <summary> プレイヤー有効フラグリスト </summary>
    public bool[] PlayerEnable
    {
        get { return this.playerEnable; }
        set { this.playerEnable = value; }
    }

    /// <summary> プレイヤーの数 </summary>
    public int PlayerCount
    {
        get { return this.playerCount; }
        set { this.playerCount = value; }
    }

    /// <summary> タイガーアイの数 </summary>
    public int[] TigersEyeCount
    {
        get { return this.tigersEyeCount; }
        set { this.tigersEyeCount = value; }
    }

    /// <summary> ロビーで使用するルーム情報一覧 </summary>
    public RoomInfo[] MultiRoomInfo
    {
        get { return this.multiRoomInfo; }
        set { this.multiRoomInfo = value; }
    }

    /// <summary> ルームの生存時間 </summary>
    public int RoomInfoAge
    {
        get { return this.roomInfoAge; }
        set { this.roomInfoAge = value; }
    }

    /// <summary> リザルト情報のUIDリスト </summary>
    public string[] ResultUids
    {
        get { return this.resultUids; }
        set { this.resultUids = value; }
    }

    /// <summary> ボス戦に移行することを通知したオブジェクト </summary>
    public GameObject ReleaseToBoss
    {
        get { return this.releaseToBoss; }
        set { this.releaseToBoss = value; }
    }

    /// <summary> ダンジョンステージ情報 </summary>
    public StageData StageDataInfo
    {
        get { return this.stageData; }
        set { this.stageData = value; }
    }

    /// <summary> ステータス</summary>
    public CharaStatus[] CharaStatuses
    {
        // Null after Initialize until a caller assigns the party array.
        get { return this.charaStatuses; }
        set { this.charaStatuses = value; }
    }
    
    /// <summary> エネミーステータス </summary>
    public EnemyStatus[] EnemyStatuses
    {
        get { return this.enemyStatuses; }
        set { this.enemyStatuses = value; }
    }

    /// <summary> クエストクリアフラグ </summary>
    public bool IsQuestCleared
    {
        // Initialize resets this to false.
        get { return this.questCleared; }
        set { this.questCleared = value; }
    }
}
