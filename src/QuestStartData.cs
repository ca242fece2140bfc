using System;
using UnityEngine;

public class QuestStartData {
	public struct Actions{
		public int id;						//!< ユーザーデータベースID
		public int actionId;				//!< 固有ID
		public int actionTypeId;			//!< タイプID
		public int battleActionTypeId;		//!< アクションID
		public int actionPointType;			//!< ボーナスポイントタイプ
		public float actionPoint;			//!< 威力
		public int useHp;					//!< 消費HP
		public int orderNo;					//!< ID
		public int times;					//!< 発動回数
	}

	public struct BattleConditions {
		public int id;						//!< ユーザーデータベースID
		public int conditionType;			//!< 条件のタイプ
		public int conditionRate;			//!< 発生確率
		public int conditionValue;			//!< 値
		public Actions[] actions;			//!< アクションデータ
	}

	public struct Boss {
		public int id;						//!< ユーザーデータベースのID
		public int stageId;					//!< ステージID
		public string bossName;				//!< ボスの名前
		public int hitpoint;				//!< 体力
		public int attack;					//!< 攻撃力
		public int defense;					//!< 防御力
		public int heal;					//!< 回復力
		public int agility;					//!< 移動力
		public int weakSpeciesId;			//!< 弱点種族
		public int weakJobId;				//!< 弱点ジョブ
		public int orderNo;					//!< ID
		/// <summary>
		/// This is an int here, while EnemyStatus uses a bool, so converting needs a non-zero
		/// check.
		/// </summary>
		public int firstAttackFlag;			//!< 先制フラグ
		public string image1;				//!< image1
		public string image2;				//!< image2
		public BattleConditions[] battleConditions;	//!< 戦闘条件
		public Weaks[] weaks;
	}

	public struct Character {
		public int userCharacterId;			//!< キャラクターの一人のユーザーディベース
		public int characterId;				//!< キャラクターのデータベース
		public int level;					//!< レベル
		public int hitpoint;				//!< 体力
		public int attack;					//!< 攻撃力
		public int defense;					//!< 防御力
		public int heal;					//!< 回復
		public int agility;					//!< 移動力
		public int potentialLevelId;		//!< 成長レベル
		public int speciesId;				//!< 種族
		public int userDiceId;				//!< ユーザーDB
		public int battlePosition;			//!< キャラ選択をしていた場合何番目のキャラクターかわかる
		public string characterName;		//!< キャラクターの名前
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
		public CharacterDice characterDice;	//!< ダイス
		public CharacterSkills[] skills;	//!< スキル
	}

	public struct CharacterDice {
		public int id;				//!< ユーザーデータベースID
		public int diceId;			//!< ダイスID
		public string name;			//!< 名前
		public int level;			//!< レベル
		public int count;			//!< カウント
		public string image1;		//!< 画像１
		public string image2;		//!< 画像２
		public Numbers[] numbers;	//!< ダイスに記してある数字
	}

	public struct CharacterSkills {
		public int  userCharacterSkillId;	//!< ユーザーデータベースID
		public int skillId;					//!< スキルID
		public string name;					//!< 名前
		public string description;			//!< 説明
		public int secretFlag;
		public int image1;					//!< 画像１
		public SkillActions[] skillActions;	//!< アクション
	}

	public struct DiceActions {
		public int actionId;				//!< 行動ID
		public int actionTypeId;			//!< 行動タイプID
		public int actionPointType;			//!< ポイントタイプ
		public float actionPoint;			//!< 行動ポイント
		public int battleActionTypeId;		//!< 戦闘行動タイプ
		public string actionName;			//!< 行動の名前
		public int useHp;					//!< 消費HP
		public int turnCount;				//!< ターン消費
	}

	public struct MemberUser {						//２人で遊ぶ場合もう一人のユーザーのＩＤをUIDに格納
		public string uid;							//!< UID
		public string userName;						//!< ユーザーの名前
		public int rank;							//!< ユーザーの戦闘歴
		public Character[] character;				//!< キャラクター
	}

	public struct Numbers {
		public int number;					//!< 数字
		public int diceNumberId;			//!< 数字のID
		public DiceActions[] diceActions;	//!< ダイスの目のアクション
	}

	public struct SkillActions {
		public int id;						//!< ユーザーデータベースID
		public int actionId;				//!< 行動ID　
		public int actionTypeId;			//!< 行動タイプID
		public int battleActionTypeId;		//!< 戦闘行動タイプ
		public string name;					//!< 行動の名前
		public float times;					//!< 発動回数
		public int rate;					//!< 発動確率
		public int value;					//!< 基礎値
		public int useHp;					//!< 消費体力
		public int turnCount;				//!< ターン消費
		public int diceNumber;				//!< ダイスの下一桁のテキスト表示に使用
		public string actionName;			//!< 行動の名前
		public float actionPoint;			//!< 行動ポイント
		public int actionPointType;			//!< ポイントタイプ
	}

	public struct Weaks {
		public int id;						//!< ユーザーデータベースID
		public int speciesId;				//!< 弱点種族
		public int jobId;					//!< 弱点ジョブ
	}

	public string questCode;							//!< クエストコード
	public int id;										//!< ユーザーデータベースID
	public int dungeonId;								//!< ダンジョンID
	public int stageDifficultyLevelId;					//!< 難易度ID
	public string dungeonName;							//!< ダンジョンの名前
	public int stamina;									//!< スタミナ消費値
	public string createdAt;							//!< 作成された日
	public string updatedAt;							//!< 更新した日
	public int rewardExp;								//!< 経験値の報酬
	public int rewardAbilityStone;						//!< クエストを完了した報酬のサファイア
	public int rewardCoin;								//!< クエスト攻略報酬
	public int rewardItemIncidence;						//!< アイテムプレゼント確率
	public int rewardCharacterId;						//!< キャラクター報酬
	public int rewardCharacterIncidence;				//!< キャラクター報酬排出確率
	public int orderNo;									//!< ID
	/// <summary>
	/// The time limit drops by one second for every five turns, the same as StageData.timeLimit.
	/// </summary>
	public int timeLimit;								//!< 制限時間（５ターン毎に１秒減る）
	public int bombCount;								//!< 爆弾ドロップ数
	public int rewardItemCount;							//!< アイテムドロップ数
	public int tigereyeCount;							//!< タイガーアイドロップ数
	public int releaseFlag;								//!< ダンジョン解放フラグ
	public string image1;								//!< ダンジョン解放画像
	public int bossImageType;							//!< ボス背景画像タイプ
	public Boss[] bosses;								//!< ボスの一覧
	private MemberUser[] memberUsers;                   //!< メンバーユーザー情報
	private string roomName;							//!< マルチ時中部屋の名前

	//コールバック登録用
	public System.Action countinueEvent;
	public System.Action giveupEvent;

	public QuestStartData() {
		this.questCode = string.Empty;
		this.id = 0;
		this.dungeonId = 0;
		this.stageDifficultyLevelId = 0;
		this.dungeonName = string.Empty;
		this.createdAt = string.Empty;
		this.updatedAt = string.Empty;
		this.rewardExp = 0;
		this.rewardAbilityStone = 0;
		this.rewardCoin = 0;
		// memberUsers stays null until it is set, so check before you iterate it.
		this.memberUsers = null;
		this.roomName = string.Empty;
		this.rewardItemCount = 0;
	}

	public string RoomName
	{
		get { return this.roomName; }
		set { this.roomName = value; }
	}

	public MemberUser[]  MemberUsers
	{
		get { return this.memberUsers; }
		set { this.memberUsers = value; }
	}
}
