/*
 * Carries the quest a player has picked from scene to scene and caches progress counters kept in
 * PlayerPrefs. RegistPlayerPrefs loads those counters: for each key it reads the stored int, or
 * creates the key with 0 when it is missing, so the fields read 0 until it has run. Each counter
 * property writes PlayerPrefs before updating its field, which keeps the two equal.
 * QuestResultParam collects per-quest achievement flags, and QuestProgressData separately holds
 * map, world, dungeon and stage arrays with unlock flags.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シーン遷移時に必要なクエスト情報
/// </summary>
public class QuestData
{
	public eQuestType questType;				//!< クエスト種類
	public eQuestTopButton questTopButton;		//!< クエストトップ遷移時に選択していたボタン
    public int worldId;							//!< ワールドID
	public int dungeonId;						//!< ダンジョンID
	public int stageId;							//!< ステージID
	/// <summary>
	/// An int flag rather than a bool; the constructor sets it to 0.
	/// </summary>
	public int isFriend;						//!< フレンド出現を有効にするかのフラグ
    public string selectWorldName;				//!< 選択したワールド名
    public string selectDungeonName;			//!< 選んだダンジョン名
    public string selectStageName;				//!< 選んだステージ名
    public string helperUid;					//!< ヘルパー情報を取得するための使用者のUID
    public bool isStageCleared;					//!< ステージクリアフラグ
	public bool isDungeonCleared;				//!< ダンジョンクリアフラグ
	public bool isWorldCleared;					//!< ワールドクリアフラグ
	public bool isEvent;						//!< イベントフラグ
    public bool isHost;                         //!< ホストかを判定する
    public eQuestType startQuestType;			//!< クエスト開始を判別するタイプ

	/// <summary>
	/// These counters mirror PlayerPrefs keys named like their properties; for example,
	/// singleMapNum is stored under "SingleMapNum". The constructor does not set them.
	/// </summary>
	private int singleMapNum;					//!< シングルモードの最大クリア数を取得するためのナンバー
	private int singleWorldNum;					//!< シングルモードのワールドクリア数を取得するためのナンバー
	private int singleDungeonNum;				//!< シングルモードのダンジョンクリア数を取得するためのナンバー
	private int singleStageNum;					//!< シングルモードのステージクリア数を取得するためのナンバー

	private int multiMapNum;					//!< マルチモードの最大クリア数を取得するためのナンバー
	private int multiWorldNum;					//!< マルチモードのワールドクリア数を取得するためのナンバー
	private int multiDungeonNum;				//!< マルチモードのダンジョンクリア数を取得するためのナンバー
	private int multiStageNum;					//!< マルチモードのステージクリア数を取得するためのナンバー

	private int lastPlayWorldNum;				//!< 最後に遊んだワールド番号を取得するためのナンバー
	/// <summary>
	/// Held as an int because PlayerPrefs stores it with SetInt and GetInt.
	/// </summary>
	private int isHardMode; 						//!< ハードモードか

	public QuestResultParam questResultParam;	//!< クエスト結果パラメータ

	public QuestData()
	{
		this.questType = eQuestType.None;
		this.questTopButton = eQuestTopButton.None;
		this.isEvent = false;
		this.worldId = 0;
		this.dungeonId = 0;
		this.stageId = 0;
		this.isFriend = 0;
		this.selectWorldName = string.Empty;
		this.selectDungeonName = string.Empty;
		this.selectStageName = string.Empty;
		this.helperUid = string.Empty;
		// Created up front so questResultParam is not null on a new QuestData.
		this.questResultParam = new QuestResultParam();
	}

	/// <summary>
	/// Call this before reading the counter properties; it covers ten keys. When a key is missing,
	/// as on first launch, the field is set to 0 and 0 is written. On later calls HasKey is true
	/// and the saved value is read back. Unity writes SetInt changes to disk when it saves
	/// PlayerPrefs, on quit or on PlayerPrefs.Save.
	/// </summary>
	public void RegistPlayerPrefs()
	{
		if(PlayerPrefs.HasKey("SingleMapNum"))
		{
			this.singleMapNum = PlayerPrefs.GetInt("SingleMapNum");
		}
		else
		{
			this.singleMapNum = 0;
			// The getter returns the field that was just set, so this writes 0 under the key.
			PlayerPrefs.SetInt("SingleMapNum", this.SingleMapNum);
		}

		if(PlayerPrefs.HasKey("SingleWorldNum"))
		{
			this.singleWorldNum = PlayerPrefs.GetInt("SingleWorldNum");
		}
		else
		{
			this.singleWorldNum = 0;
			PlayerPrefs.SetInt("SingleWorldNum", this.SingleWorldNum);
		}

		if(PlayerPrefs.HasKey("SingleDungeonNum"))
		{
			this.singleDungeonNum = PlayerPrefs.GetInt("SingleDungeonNum");
		}
		else
		{
			this.singleDungeonNum = 0;
			PlayerPrefs.SetInt("SingleDungeonNum", this.SingleDungeonNum);
		}

		if(PlayerPrefs.HasKey("SingleStageNum"))
		{
			this.singleStageNum = PlayerPrefs.GetInt("SingleStageNum");
		}
		else
		{
			this.singleStageNum = 0;
			PlayerPrefs.SetInt("SingleStageNum", this.SingleStageNum);
		}

		if(PlayerPrefs.HasKey("MultiMapNum"))
		{
			this.multiMapNum = PlayerPrefs.GetInt("MultiMapNum");
		}
		else
		{
			this.multiMapNum = 0;
			PlayerPrefs.SetInt("MultiMapNum", this.MultiMapNum);
		}

		if(PlayerPrefs.HasKey("MultiWorldNum"))
		{
			this.multiWorldNum = PlayerPrefs.GetInt("MultiWorldNum");
		}
		else
		{
			this.multiWorldNum = 0;
			PlayerPrefs.SetInt("MultiWorldNum", this.MultiWorldNum);
		}

		if(PlayerPrefs.HasKey("MultiDungeonNum"))
		{
			this.multiDungeonNum = PlayerPrefs.GetInt("MultiDungeonNum");
		}
		else
		{
			this.multiDungeonNum = 0;
			PlayerPrefs.SetInt("MultiDungeonNum", this.MultiDungeonNum);
		}

		if(PlayerPrefs.HasKey("MultiStageNum"))
		{
			this.multiStageNum = PlayerPrefs.GetInt("MultiStageNum");
		}
		else
		{
			this.multiStageNum = 0;
			PlayerPrefs.SetInt("MultiStageNum", this.MultiStageNum);
		}

		if(PlayerPrefs.HasKey("LastPlayWorldNum"))
		{
			// This pair uses the field directly instead of the property; the stored value is the
			// same 0.
			lastPlayWorldNum = PlayerPrefs.GetInt("LastPlayWorldNum");
		}
		else
		{
			lastPlayWorldNum = 0;
			PlayerPrefs.SetInt("LastPlayWorldNum", lastPlayWorldNum);
		}

		if(PlayerPrefs.HasKey("IsHardMode"))
		{
			this.isHardMode = PlayerPrefs.GetInt("IsHardMode");
		}
		else
		{
			this.isHardMode = 0;
			PlayerPrefs.SetInt("IsHardMode", this.isHardMode);
		}
	}

    /// <summary>
    /// All five flags start false, and nothing in QuestData sets them.
    /// </summary>
    public class QuestResultParam{

        public bool				perfectFlag;				//!< パーフェクトフラグ
        public bool 			allCharaAliveFlag;			//!< 全キャラの生存フラグ
        public bool				oneCharaAliveFlag;			//!< 1人生存フラグ
        public bool				allTigersEysFlag;			//!< タイガーアイ全種類ゲットフラグ
        public bool				itemGetFlag;				//!< ステージアイテム入手フラグ

        public QuestResultParam() {
            this.perfectFlag = false;
            this.allCharaAliveFlag = false;
            this.oneCharaAliveFlag = false;
            this.allTigersEysFlag = false;
            this.itemGetFlag = false;
        }
    }

	public int SingleMapNum
	{
		get { return this.singleMapNum; }
		// Writes PlayerPrefs first, then the field. For example, SingleMapNum = 3 stores 3 under
		// "SingleMapNum", and the getter then returns 3. Every counter property below follows this
		// pattern.
		set { PlayerPrefs.SetInt("SingleMapNum", value); this.singleMapNum = value; }
	}
	public int SingleWorldNum
	{
		get { return this.singleWorldNum; }
		set { PlayerPrefs.SetInt("SingleWorldNum", value); this.singleWorldNum = value; }
	}
	public int SingleDungeonNum
	{
		get { return this.singleDungeonNum; }
		set { PlayerPrefs.SetInt("SingleDungeonNum", value); this.singleDungeonNum = value; }
	}
	public int SingleStageNum
	{
		get { return this.singleStageNum; }
		set { PlayerPrefs.SetInt("SingleStageNum", value); this.singleStageNum = value; }
	}

	public int MultiMapNum
	{
		get { return this.multiMapNum; }
		set { PlayerPrefs.SetInt("MultiMapNum", value); this.multiMapNum = value; }
	}
	public int MultiWorldNum
	{
		get { return this.multiWorldNum; }
		set { PlayerPrefs.SetInt("MultiWorldNum", value); this.multiWorldNum = value; }
	}
	public int MultiDungeonNum
	{
		get { return this.multiDungeonNum; }
		set { PlayerPrefs.SetInt("MultiDungeonNum", value); this.multiDungeonNum = value; }
	}
	public int MultiStageNum
	{
		get { return this.multiStageNum; }
		set { PlayerPrefs.SetInt("MultiStageNum", value); this.multiStageNum = value; }
	}

	public int LastPlayWorldNum
	{
		get { return this.lastPlayWorldNum; }
		set { PlayerPrefs.SetInt("LastPlayWorldNum", value); this.lastPlayWorldNum = value; }
	}

	public int IsHardMode
	{
		get { return this.isHardMode; }
		// Any int is stored as given; nothing here limits it to particular values.
		set { PlayerPrefs.SetInt("IsHardMode", value); this.isHardMode = value; }
	}
}


/// <summary>
/// クエストの進行状況格納用データ
/// </summary>
public class QuestProgressData
{
    public Maps[] maps;
    public Worlds[] worlds;
    public Dungeons[] dungeons;
    public Stages[] stages;
    public int limitedRemainingTime;    //!< 期間限定開放状態終了時間
    /// <summary>
    /// limitedRemainingTime and limitedRemainingDateTime are set independently; nothing here
    /// derives one from the other.
    /// </summary>
    public System.DateTime limitedRemainingDateTime;    //!< 期間限定開放状態終了時間

    public bool isSingleDungeonOpen;   // 開放フラグ シングルダンジョン
    public bool isSingleWorldOpen;     // 開放フラグ シングルワールド
    public bool isSingleNewStage;      // 開放フラグ シングルステージ
    public bool isMultiDungeonOpen;    // 開放フラグ マルチダンジョン
    public bool isMultiWorldOpen;      // 開放フラグ マルチワールド
    public bool isMultiNewStage;       // 開放フラグ マルチステージ

    /// <summary>
    /// Only the six unlock flags are set here; the four arrays stay null until assigned.
    /// </summary>
    public QuestProgressData()
    {
        isSingleDungeonOpen = false;
        isSingleWorldOpen = false;
        isSingleNewStage = false;
        isMultiDungeonOpen = false;
        isMultiWorldOpen = false;
        isMultiNewStage = false;
    }
}
