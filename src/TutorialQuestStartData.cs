using System;

/// <summary>
/// チュートリアルクエストの開始データ
/// Filled by SetData.SetTutorialQuestData and copied into QuestStartData by TutorialBossPhase and
/// TutorialReleasePhase. The nested types are structs because SetData and the converters write
/// into array elements in place, as QuestStartData does.
/// </summary>
public class TutorialQuestStartData
{
	/// <summary>
	/// Reading an element of an array of these structs into a local gives a copy; write through the
	/// array index for the change to stay.
	/// </summary>
	public struct Actions {
		public int id;						//!< ユーザーデータベースID
		public int actionId;				//!< 固有ID
		public int actionTypeId;			//!< タイプID
		public int battleActionTypeId;		//!< アクションID
		public int actionPointType;			//!< ボーナスポイントタイプ
		public float actionPoint;			//!< 威力
		public int useHp;					//!< 消費HP
		public int orderNo;					//!< ID
		/// <summary>
		/// An int here, while SkillActions.times is a float; copying between the two needs a cast.
		/// </summary>
		public int times;					//!< 発動回数
	}

	public struct BattleConditions {
		public int id;						//!< ユーザーデータベースID
		public int conditionType;			//!< 条件のタイプ
		public int conditionRate;			//!< 発生確率
		public int conditionValue;			//!< 値
		public Actions[] actions;			//!< アクションデータ
	}

	public struct Weaks {
		public int id;						//!< ユーザーデータベースID
		public int speciesId;				//!< 弱点種族
		public int jobId;					//!< 弱点ジョブ
	}

	public struct Boss {
		public int id;						//!< ユーザーデータベースのID
		public string bossName;				//!< ボスの名前
		public int hitpoint;				//!< 体力
		public int attack;					//!< 攻撃力
		public int agility;					//!< 移動力
		public int firstAttackFlag;			//!< 先制フラグ
		public string image1;				//!< image1
		public string image2;				//!< image2
		public int orderNo;					//!< ID
		/// <summary>
		/// Arrays inside a Boss are null until filled, like the top-level arrays.
		/// </summary>
		public BattleConditions[] battleConditions;	//!< 戦闘条件
		public Weaks[] weaks;				//!< 弱点
	}

	public struct DiceActions {
		public int actionId;				//!< 行動ID
		public string actionName;			//!< 行動の名前
		public int actionTypeId;			//!< 行動タイプID
		public float actionPoint;			//!< 行動ポイント
		public int actionPointType;			//!< ポイントタイプ
		public int useHp;					//!< 消費HP
		public int turnCount;				//!< ターン消費
		public int battleActionTypeId;		//!< 戦闘行動タイプ
	}

	public struct Numbers {
		public int number;					//!< 数字
		public int diceNumberId;			//!< 数字のID
		public DiceActions[] diceActions;	//!< ダイスの目のアクション
	}

	public struct CharacterDice {
		public int id;						//!< ユーザーデータベースID
		public int diceId;					//!< ダイスID
		public string name;					//!< 名前
		public int level;					//!< レベル
		public int count;					//!< カウント
		public string image1;				//!< 画像１
		public string image2;				//!< 画像２
		public Numbers[] numbers;			//!< ダイスに記してある数字
	}

	public struct SkillActions {
		public int id;						//!< ユーザーデータベースID
		public int actionId;				//!< 行動ID
		public int actionTypeId;			//!< 行動タイプID
		public int battleActionTypeId;		//!< 戦闘行動タイプ
		public int actionPointType;			//!< ポイントタイプ
		public float actionPoint;			//!< 行動ポイント
		public string actionName;			//!< 行動の名前
		public string name;					//!< 名前
		/// <summary>
		/// A float, unlike Actions.times, which is an int; cast when converting between them.
		/// </summary>
		public float times;					//!< 発動回数
		public int rate;					//!< 発動確率
		public int value;					//!< 基礎値
		public int useHp;					//!< 消費体力
		public int turnCount;				//!< ターン消費
	}

	public struct CharacterSkills {
		public int userCharacterSkillId;	//!< ユーザーデータベースID
		public int skillId;					//!< スキルID
		public string name;					//!< 名前
		public string description;			//!< 説明
		public int secretFlag;				//!< シークレットフラグ
		public int image1;					//!< 画像１
		public SkillActions[] skillActions;	//!< アクション
	}

	public struct TutorialCharacters {
		public int userCharacterId;			//!< ユーザーキャラクターID
		public int characterId;				//!< キャラクターID
		public string characterName;		//!< キャラクターの名前
		public int level;					//!< レベル
		public int hitpoint;				//!< 体力
		public int attack;					//!< 攻撃力
		public int defense;					//!< 防御力
		public int heal;					//!< 回復
		public int agility;					//!< 移動力
		public int potentialLevelId;		//!< 成長レベル
		public int speciesId;				//!< 種族
		public int userDiceId;				//!< ユーザーダイスID
		public int battlePosition;			//!< 並び順
		public string jobName;				//!< ジョブの名前
		public string jobImage1;			//!< ジョブの画像１
		public string image1;				//!< 立ち絵画像１
		public string image2;				//!< 立ち絵画像２
		public string image3;				//!< 立ち絵画像３
		public string image4;				//!< 立ち絵画像４
		public string image5;				//!< 立ち絵画像５
		public string skill1SoundId;		//!< スキル１
		public string skill2SoundId;		//!< スキル２
		public string skill3SoundId;		//!< スキル３
		/// <summary>
		/// A struct field, not an array, so it is never null; in a default value its numbers array
		/// is null.
		/// </summary>
		public CharacterDice characterDice;	//!< ダイス
		public CharacterSkills[] skills;	//!< スキル
	}

	public int id;										//!< ステージID
	public int dungeonId;								//!< ダンジョンID
	public int stageDifficultyLevelId;					//!< 難易度ID
	public string dungeonName;							//!< ダンジョンの名前
	public string stageName;							//!< ステージの名前
	public int stamina;									//!< スタミナ消費値
	public int rewardExp;								//!< 経験値の報酬
	public int rewardAbilityStone;						//!< アビリティストーンの報酬
	public int rewardCoin;								//!< コインの報酬
	public int rewardItemIncidence;						//!< アイテムプレゼント確率
	public int rewardCharacterId;						//!< キャラクター報酬
	public int rewardCharacterIncidence;				//!< キャラクター報酬排出確率
	public int orderNo;									//!< ID
	public int timeLimit;								//!< 制限時間
	public int bombCount;								//!< 爆弾ドロップ数
	public int rewardItemCount;							//!< アイテムドロップ数
	public int tigereyeCount;							//!< タイガーアイドロップ数
	public int releaseFlag;								//!< ダンジョン解放フラグ
	public string image1;								//!< ダンジョン解放画像
	public int bossImageType;							//!< ボス背景画像タイプ
	/// <summary>
	/// The three arrays stay null until SetData.SetTutorialQuestData fills them.
	/// </summary>
	public Boss[] bosses;								//!< ボスの一覧
	/// <summary>
	/// Player and helper characters use one type, so one converter serves both lists.
	/// </summary>
	public TutorialCharacters[] tutorialUserCharacters;	//!< プレイヤーのキャラクター
	public TutorialCharacters[] tutorialHelperCharacters;	//!< ヘルパーのキャラクター

	/// <summary>
	/// Strings start empty rather than null so they can be shown or concatenated before any data
	/// arrives; the arrays stay null until filled.
	/// </summary>
	public TutorialQuestStartData()
	{
		this.dungeonName = string.Empty;
		this.stageName = string.Empty;
		this.image1 = string.Empty;
		this.bosses = null;
		this.tutorialUserCharacters = null;
		this.tutorialHelperCharacters = null;
	}
}
