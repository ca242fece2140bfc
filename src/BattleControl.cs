/*
 * Runs the turn-based combat rules for one battle. Hit points, base stats and active buff and
 * debuff lists live in a FieldData indexed by unit, with player slots first and enemies after
 * them. A turn starts in GetTurnAffect or GetSkillAffect, which turn dice faces or skill actions
 * into damage, heal, recovery, buff and debuff records in a TurnActionData.
 * ConvertTurnDataToPhoton and ConvertPhotonToTurnData flatten and rebuild that data for transfer,
 * and AffectFieldData applies a TurnActionData to buffs first and HP after. InitialData must run
 * before anything else, because it sizes every array, copies statuses and starts the turn order.
 * The drataniaCount field is set while a turn is built and scales every value computed after it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 戦闘制御部
/// </summary>
public class BattleControl : MonoBehaviour
{
	/// <summary>
	/// Read from BattleAction.actionTypeId. SetInputTurnActionData switches on these ids to route
	/// each action to HP records, self buffs, party buffs or single-target debuffs. Avoid, Miss,
	/// the Position values and DiceControl fall into a case that records nothing.
	/// </summary>
	[System.Serializable]
	public enum eActionType:int
	{
		Attack = 1,         // ダメージ
		Defense = 2,        // ダメージ耐性補正
		Heal = 3,           // 回復
		Avoid = 4,          // ダメージ回避（将来用）
		Miss = 5,           // 攻撃ミス（将来用）
		AttackAll = 6,      // 全体ダメージ（将来用）
		HealAll = 7,        // 全体回復（将来用）
		PositionHeal = 8,       // 個別位置回復
		AttackUpSelf = 9,       // 攻撃力アップ（自分中心）
		DefenseUpSelf = 10,     // 防御力アップ（自分中心）
		HealUpSelf = 11,        // 治癒力アップ（自分中心）
		AgilityUpSelf = 12,        // 素早さアップ（自分中心）
		HpUpSelf = 13,          // 最大HPアップ（自分中心）
		PositionAttackUp = 14,  // 個別位置攻撃力アップ
		PositionDefenseUp = 15, // 個別位置防御力アップ
		PositionHealUp = 16,    // 個別位置治癒力アップ
		PositionAgilitylUp = 17,   // 個別位置素早さアップ
		PositionHplUp = 18,     // 個別位置最大HPアップ
		AttackUpAll = 19,       // 攻撃力アップ（全体）
		DefenseUpAll = 20,      // 防御力アップ（全体）
		HealUpAll = 21,         // 治癒力アップ（全体）
		AgilityUpAll = 22,      // 素早さアップ（全体）
		HpUpAll = 23,           // 最大HPアップ（全体）
		/// <summary>
		/// Becomes a Damage record aimed at the actor and one opponent, and its amount comes from
		/// actionPoint alone, not from the attack stat.
		/// </summary>
		SelfDestract = 24,      // 自爆
		Poison = 25 ,           // 毒化
		Palsy = 26 ,            // 麻痺
		Regeneration = 27 ,     // 回復状態
		RecoveryPoison = 28 ,   // 毒回復
		RecoveryPalsy = 29 ,    // 麻痺回復
		RecoveryAll = 30 ,      // 状態回復(全体)
		/// <summary>
		/// Handled as a party-wide buff on the caster's side. AffectBuff then strips existing
		/// Poison and Paralysis from each recipient and blocks later ones while the buff lasts.
		/// </summary>
		ForceGaurd = 31,        // かばう
		DefenseAll = 32,        // 防御アップ(全体) 
		DiceControl = 33,       // ダイス出目入れ替え
		DiceNumChange = 34,     // ダイス数変更
		ForceDratania = 35,         // ゾロ目指定
		CreateDecoy = 36,       // おとり作成
	}

	/// <summary>
	/// 敵ターゲット種別
	/// </summary>
	[System.Serializable]
	public enum eTargetType:int
	{
		/// <summary>
		/// SetInputActionTarget consumes these values; None and any unlisted value give an empty
		/// target array.
		/// </summary>
		None = 0,			// 対象なし
		Self = 1,			// 自分
		SelfSideAll = 2,	// 味方全員
		Target = 3,			// 行動対象1人
		TargetAll = 4,		// 敵全員
		RandomAll = 5,		// ランダム1人
		Suicide = 6,		// 自爆
	}

	/// <summary>
	/// 状態異常種別
	/// </summary>
	[System.Serializable]
	public enum eBuffType:int
	{
		/// <summary>
		/// Numeric order matters. CheckPositiveState files every value below PositiveBorderIndex in
		/// unitBuffs and every other value in unitDebuffs. InitialData loads one icon for each
		/// value from 0 up to BuffMaxNum.
		/// </summary>
		None = 0,		// バフなし
		
		// バフ
		AttackUp = 1,		// 攻撃力アップ
		DefenseUp = 2,		// 防御力アップ
		HealUp = 3,			// 治癒力アップ
		AgilityUp = 4,		// 素早さアップ
		HitpointUp = 5,		// 最大HPアップ
		Regeneration = 6,	// 回復状態
		IncreaseDice = 7,	// サイコロ数増加
		ForceGaurd = 8,		// かばう状態
		AvoidRate = 9,		// 回避率アップ
		DamageDown = 10,     // 被ダメージダウン
		Decoy = 11,			// 攻撃引きつけ
		DiceNumCtrl = 12,	// ダイス数操作
		ForceDratania = 13,		// ゾロ目指定
		IncreaseMiss = 14,		// ミス率アップ
		/// <summary>
		/// The border value itself lands on the debuff side, because the test is strictly less than
		/// 15.
		/// </summary>
		PositiveBorderIndex = 15,	// 正の値と負の値を判別するためのindex

		// デバフ
		AttackDown = 16,		// 攻撃力ダウン
		DefenseDown = 17,		// 防御力ダウン
		HealDown = 18,			// 治癒力ダウン
		AgilityDown = 19,		// 素早さダウン
		HitpointDown = 20,		// 最大HPダウン
		Poison = 21,			// 毒
		Paralysis = 22,			// 麻痺
		InstantDeath = 23,		// 即死
		DecreaseDice = 24,		// サイコロ数減少
		SelfDestract = 25,		// 自爆
		DecreaseMiss = 26,		// ミス率ダウン
		/// <summary>
		/// Used as the exclusive bound of the icon loop, so a type numbered at or above it gets no
		/// icon.
		/// </summary>
		BuffMaxNum = 27,        // 状態以上の最大数
	}

	/// <summary>
	/// 自爆技で計算が必要なステータスタイプ
	/// </summary>
	[System.Serializable]
	public enum eCriticalCalcStat:int
	{
		notInit = 0,	// 未初期化
		critFalse,		// かばうを受ける
		critTrue,		// かばうを受けない
	}

	/// <summary>
	/// ステータス参照用引数用種別
	/// </summary>
	[System.Serializable]
	public enum eStatusArgumentType:int
	{
		/// <summary>
		/// Picks which base stat and which Up/Down buff pair GetTotalUnitParam and GetBuffValue
		/// combine; any value outside these four makes both return -1.
		/// </summary>
		attack = 0,		// 攻撃力
		defence = 1,	// 防御力
		agility = 2,	// 素早さ
		healing = 3,	// 治療力
	}

	/// <summary>
	/// 敵ターン条件判断種別
	/// </summary>
	[System.Serializable]
	public enum eConditionType:int
	{
		/// <summary>
		/// CheckConditionTrigger evaluates only BossHp; PartyHp and Invalid entries never select a
		/// condition.
		/// </summary>
		Invalid = 0,	// 判定条件が無効
		PartyHp = 1,	// 味方HP全体量
		BossHp = 2,		// ボスHP
	}

	/// <summary>
	/// One turn's outcome before it is applied: buff and debuff lists per unit index, plus a flat
	/// list of HP effects that each name one or more target units.
	/// </summary>
	public class TurnActionData
	{
		public StatusInfo buffStatusInfo;
		public TurnAffectInfo turnAffectInfo;
		public StatusInfo debuffStatusInfo;

		/// <summary>
		/// unitNum must cover every unit index, because targetIndex values from SetInputBuff and
		/// from received data index straight into these arrays. Every slot gets an empty UnitInfo,
		/// so callers can Add without null checks.
		/// </summary>
		public TurnActionData(int unitNum)
		{
			buffStatusInfo = new StatusInfo();
			turnAffectInfo = new TurnAffectInfo();
			debuffStatusInfo = new StatusInfo();

			buffStatusInfo.unitDataList = new StatusInfo.UnitInfo[unitNum];
			turnAffectInfo.affectDataList = new List<TurnAffectInfo.AffectData>();
			debuffStatusInfo.unitDataList = new StatusInfo.UnitInfo[unitNum];
			for (int i = 0; i < unitNum; i++) {
				buffStatusInfo.unitDataList[ i ] = new StatusInfo.UnitInfo();
				debuffStatusInfo.unitDataList[ i ] = new StatusInfo.UnitInfo();
			}
		}

		// バフ・デバフ情報
		public class StatusInfo
		{
			public StatusInfo.UnitInfo[] unitDataList; // 各ユニット毎のバフ・デバフデータ配列

			// 各ユニット毎のバフ・デバフ情報
			public class UnitInfo
			{
				public List<BuffData> buffDataList;

				public UnitInfo()
				{
					this.buffDataList = new List<BuffData>();
				}

				// ステータス情報
				public class BuffData
				{
					public eBuffType buffType; 		// バフ・デバフの種類
					public int buffValue;			// バフ・デバフの値
					/// <summary>
					/// Counted down by DecrementBuffs on the caster's turns once the entry has been
					/// copied into FieldData.
					/// </summary>
					public int stayTurn;			// バフ・デバフの残りターン
					public int buffRootCharaIndex;	// バフ・デバフの発動者
				}
			}
		}

		// 回復・ダメージ情報
		public class TurnAffectInfo
		{
			public List<AffectData> affectDataList;	// 作用情報リスト

			// 作用情報リスト
			public class AffectData
			{
				public eAffectType	affectType;				// 作用種類
				/// <summary>
				/// One record can hit several units. ConvertTurnDataToPhoton writes one flat entry
				/// per target, and ConvertPhotonToTurnData groups them back by affectIndex.
				/// </summary>
				public int[]		affectTargetIndex;		// 回復・ダメージを受けるユニットのインデックス
				public int			affectValue;			// 回復・ダメージの値
				/// <summary>
				/// Set for SelfDestract and the Recovery actions. AffectUnitRecovery reads it to
				/// decide which debuffs to clear.
				/// </summary>
				public BattleControl.eActionType affectOptionalActionType;	// 作用内のオプションアクションタイプ
			}
		}
	}

	/// <summary>
	/// ターン終了時に移動する時
	/// ターン終了時被ダメージ/回復
	/// ターンを分けて演出を行うための構造情報
	/// </summary>
	public class TurnBuffData
	{
		/// <summary>
		/// Filled by GetTurnBuffData with one entry per Regeneration buff and per Poison or
		/// Paralysis debuff on a unit. Entries keep the order in which they sit in the unit's
		/// lists, Regeneration first.
		/// </summary>
		public List<BuffInfo> buffInfoList;

		public TurnBuffData()
		{
			buffInfoList = new List<BuffInfo>();
		}

		public class BuffInfo
		{
			public eBuffType buffType;
			public int value;
			/// <summary>
			/// Always true for Paralysis. For Poison it is true once the running poison total
			/// reaches the unit's current HP.
			/// </summary>
			public bool skipFlag;
			public int buffRootCharaIndex;
		}
	}

	/// <summary>
	/// Live battle state, shared with callers through GetFieldData. Every array uses the unit
	/// index: player slots 0 to playerMaxCnt-1, then enemies.
	/// </summary>
	public class FieldData
	{
		// 各ユニット状態情報
		public UnitState[] unitBuffs;    // 各ユニット毎のバフ状態
		public UnitState[] unitDebuffs;  // 各ユニット毎のデバフ
		public UnitParam[] unitParams;	// 各ユニット固有情報
		public int[]	unitHitpoint;	// 各ユニットの状態（HP）

		/// <summary>
		/// The buff lists are created here, so Add, Clear and RemoveAll work on every unit right
		/// after construction.
		/// </summary>
		public FieldData(int unitNum)
		{
			unitBuffs = new UnitState[ unitNum ];
			unitDebuffs = new UnitState[ unitNum ];
			unitParams = new UnitParam[unitNum];
			unitHitpoint = new int[unitNum];
			for (int i = 0; i < unitNum; i++) {
				unitBuffs[ i ] = new UnitState();
				unitBuffs[ i ].buffList = new List<UnitState.BuffsInfo>();
				unitDebuffs[ i ] = new UnitState();
				unitDebuffs[ i ].buffList = new List<UnitState.BuffsInfo>();
				unitParams[ i ] = new UnitParam();
			}
		}

		// ユニット毎バフ情報
		public class UnitState
		{
			public List<BuffsInfo> buffList;

			// バフ情報
			public class BuffsInfo
			{
				public eBuffType	buffType; 			// バフ・デバフ内容
				public int			buffValue;			// バフ・デバフの値
				public int			stayTurn;			// 接続ターン終了まで
				/// <summary>
				/// Copied from bossPhaseBase.allActionCounter by ConvertInputToFieldDataBuff.
				/// GetDecoyBuffIndex compares it when several units hold a Decoy.
				/// </summary>
				public ulong		actionCounterNumber;	// バフを付与した際時点の世代数
				/// <summary>
				/// RemoveAllBuffs and DecrementBuffs match on this index. An effect therefore
				/// expires on its caster's turns, not the holder's, and disappears when its caster
				/// is removed.
				/// </summary>
				public int          buffRootCharaIndex; // バフの発動者
			}
		}

		// ユニット毎ステータス情報
		public class UnitParam
		{
			public int			unitId;				// ユニットID（ユニーク）
			public int			maxHitpoint;		// HP最大値
			public int 			attack;				// 攻撃力
			public int			defense;			// 防御力
			public int 			heal;				// 治療力
			public int			agility;			// 素早さ
			public string		imageId;			// 画像ID
		}
	}

	/// <summary>
	/// BuffControllerで参照するフラグ判定を行う対象
	/// </summary>
	public class TurnHpAffects
	{
		public int[] attacks;  // 被ダメージ判定（ターンで最後の攻撃済の値、未判定は-1）
		public int[] heals;	   // 回復を受けたか判定（ターンで最後の回復済の値、未判定は-1）

		/// <summary>
		/// -1 means nothing was recorded for the unit this turn. CalcAffectedHp turns it into 0
		/// before adding, so a value of 0 means the unit was hit or healed for nothing.
		/// </summary>
		public TurnHpAffects(int unitNum)
		{
			attacks = new int[unitNum];
			heals   = new int[unitNum];

			for(int i = 0; i < unitNum; i++) {
				attacks[ i ] = -1;
				heals[ i ] = -1;
			}
		}
	}

	/// <summary>
	/// BuffControllerで参照するフラグ判定を行う対象
	/// </summary>
	public class TurnBuffAffects
	{
		public List<eBuffType>[] buffs; // バフ状態判定（付与したバフ状態）

		/// <summary>
		/// Each list collects every buff type landed on that unit during the current pass.
		/// AffectBuff and SetInputTargetBuff append to it, and duplicates are kept.
		/// </summary>
		public TurnBuffAffects(int unitNum)
		{
			buffs = new List<eBuffType>[unitNum];

			for(int i = 0; i < unitNum; i++) {
				buffs[ i ] = new List<eBuffType>();
			}
		}
	}



	/// <summary>
	/// フォトン通信のターン中に使用する構造体
	/// </summary>
	[System.Serializable] 
	public class PhotonTurnData
	{
		/// <summary>
		/// Flat, serializable form of TurnActionData. Each BuffData carries targetIndex in place of
		/// the per-unit array slot it came from.
		/// </summary>
		public BuffData[] buffDataArray;
		public AffectData[] affectDataArray;
		public BuffData[] debuffDataArray;

		// バフ・デバフ情報
		[System.Serializable] 
		public class BuffData
		{
			public eBuffType	buffType; 	// バフ・デバフの種類
			public int			targetIndex;// 被アクションユニットのインデックス
			public int			buffValue;	// バフ・デバフの値
			public int 			stayTurn;	// バフ・デバフの残りターン
			public int          buffRootCharaIndex;	// バフ・デバフの発動者
		}

		// 回復・ダメージ情報
		[System.Serializable] 
		public class AffectData
		{
			public eAffectType	affectType;				// 作用種類
			public int			affectTargetIndex;		// 回復・ダメージを受けるユニットのインデックス
			public int			affectValue;			// 回復・ダメージの値
			/// <summary>
			/// Entries sharing a value must sit next to each other, because ConvertPhotonToTurnData
			/// merges only consecutive entries.
			/// </summary>
			public int			affectIndex;			// 同じ対象の回復かダメージかを選別するキー
			public BattleControl.eActionType affectOptionalActionType;	// 作用内のオプションアクションタイプ
		}
	}

	/// <summary>
	/// 耐久済バフ制御用フォトンクラス
	/// </summary>
	[System.Serializable]
	public class PhotonTurnBuffData
	{
		/// <summary>
		/// Element-for-element copy of TurnBuffData.buffInfoList, made by
		/// ConverTurnDebuffDataToPhoton and read back by ConvertPhotonToTurnBuffData.
		/// </summary>
		public BuffInfo[] buffInfoArray;

		[System.Serializable]
		public class BuffInfo
		{
			public eBuffType buffType;
			public int value;
			public bool skipFlag;
			public int buffRootCharaIndex;
		}
	}

	[System.Serializable]
	public enum eAffectType:int
	{
		/// <summary>
		/// CalcAffectedHp treats lost like Damage but does not subtract defense. Recovery records
		/// change no HP and only clear debuffs. None changes nothing.
		/// </summary>
		None = 0,
		Damage = 1,
		Heal = 2,
		Recovery = 3,
		lost = 4,
	}

	/// <summary>
	/// Filled element by element from DungeonMultiData in InitialData. charaStatuses is indexed by
	/// player slot, and enemyStatuses by enemy offset, which is the unit index minus playerMaxCnt.
	/// </summary>
	public DungeonMultiData.CharaStatus[] charaStatuses;
	public DungeonMultiData.EnemyStatus[] enemyStatuses;

	[SerializeField]
	private TurnOrderControl turnOrderControl;
	[SerializeField]
	private BattleEffectControl battleEffectControl;

	private TurnBuffData turnBuffData;
	private Dictionary<eBuffType, Sprite> buffIconDict;
	const string iconPath = "bossphase/BuffIcon/";

	/// <summary>
	/// フォトンに送るターン情報
	/// </summary>
	public PhotonTurnData photonTurnData;
	/// <summary>
	/// The TurnActionData being built or just received. CreateTurnAction, CreateSkillAffect,
	/// ConvertPhotonToTurnData and ResetTurnActionData each replace it, and the SetInput methods
	/// write into it, so it must exist before they add anything.
	/// </summary>
	private TurnActionData turnAction;
	private FieldData fieldData;
	/// <summary>
	/// A unit index, not an enemy offset: playerMaxCnt plus the enemy the player chose.
	/// </summary>
	private int targetEnemyIndex = 0;
	/// <summary>
	/// Unit index of the acting unit. CheckPlayerTurn, target selection and every recorded caster
	/// index read it, so it is set before any action is built.
	/// </summary>
	private int currentTurnIndex = 0;
	private int allUnitCnt = 0;
	/// <summary>
	/// Fixed player slot count from ConstantValue. Empty or dead slots still occupy their indices,
	/// and enemies always start at this index.
	/// </summary>
	private int playerMaxCnt;
	private int enemyCnt = 0;
	/// <summary>
	/// 1 unless every die in a player's roll shows the same face; CalcAffectValue and CalcBuffValue
	/// multiply by it.
	/// </summary>
	private int drataniaCount = 0;
	private int firstAttackNum = 0;
	/// <summary>
	/// Unit indexes, not enemy offsets, of enemies whose firstAttackFlag is set. InitialData hands
	/// this list to InitTurnOrder.
	/// </summary>
	List<int> firstAttackList = new List<int>();
	/// <summary>
	/// When true, limitUnitHitPointOverMinMax raises any HP that would drop to 0 or below to 1.
	/// </summary>
	bool IsAllCharaForceAlive = false;

	/// <summary>
	/// Supplies nextChara for the paralysis check, allActionCounter for buff stamps, and CheckMaxHP
	/// after max HP changes.
	/// </summary>
	private BossPhase bossPhaseBase;

	/// <summary>
	/// BuffControllerで参照するフラグ判定を行う対象
	/// </summary>
	[System.NonSerialized]
	public TurnHpAffects turnHpAffects;

	/// <summary>
	/// BuffControllerで参照するフラグ判定を行う対象
	/// </summary>
	[System.NonSerialized]
	public TurnBuffAffects turnBuffAffects;

	// パッシブスキル用キャラ参照プロパティ（プレイヤーならtrue 敵ならfalse)
	public bool CheckPlayerTurn {get{ return (currentTurnIndex < playerMaxCnt) ? true : false;}}

	// ゾロ目判定用変数
	public int DrataniaCount {get{ return drataniaCount; }}

	/// <summary>
	/// Must run before every other member: it fixes playerMaxCnt, enemyCnt and allUnitCnt, which
	/// size every per-unit array in this class.
	/// </summary>
	public void InitialData(BossPhase argsBossPhase)
	{
		bossPhaseBase = argsBossPhase;
		int index = 0;
		DungeonMultiData dungeonMultiData = DataContainer.Instance.dungeonMultiData;
		playerMaxCnt = ConstantValue.Quest.PlayerMaxNum;
		enemyCnt = dungeonMultiData.EnemyStatuses.Length;
		allUnitCnt = playerMaxCnt + enemyCnt;

		// turnHpAffects, turnBuffAffects 初期化
		turnHpAffects = new TurnHpAffects(allUnitCnt);
		turnBuffAffects = new TurnBuffAffects(allUnitCnt);

		// 各ユニット控え場所作成
		charaStatuses = new DungeonMultiData.CharaStatus[playerMaxCnt];
		for (index = 0; index < playerMaxCnt; index++) {
			charaStatuses[ index ] = dungeonMultiData.CharaStatuses[ index ];
		}
		enemyStatuses = new DungeonMultiData.EnemyStatus[enemyCnt];
		for (index = 0; index < enemyCnt; index++) {
			enemyStatuses[ index ] = dungeonMultiData.EnemyStatuses[ index ];
			// index + playerMaxCnt converts the enemy offset into a unit index; with playerMaxCnt
			// 4, enemy 0 becomes unit 4.
			if(enemyStatuses[ index ].firstAttackFlag){
				firstAttackNum++;
				firstAttackList.Add(index + playerMaxCnt);
			}
		}
		
		// Every unit starts at full HP. Stats are copied from the status data, so later changes to
		// fieldData do not touch charaStatuses or enemyStatuses.
		fieldData = new FieldData(allUnitCnt);
		for (index = 0; index < playerMaxCnt; index++) {
			fieldData.unitHitpoint[ index ] = charaStatuses[ index ].hitpointMAX;
			fieldData.unitParams[ index ].maxHitpoint = charaStatuses[ index ].hitpointMAX;
			fieldData.unitParams[ index ].attack = charaStatuses[ index ].attack;
			fieldData.unitParams[ index ].defense = charaStatuses[ index ].defense;
			fieldData.unitParams[ index ].heal = charaStatuses[ index ].heal;
			fieldData.unitParams[ index ].agility = charaStatuses[ index ].agility;
			fieldData.unitParams[ index ].imageId = charaStatuses[ index ].image2;
		}
		for (index = 0; index < enemyCnt; index++) {
			fieldData.unitHitpoint[ playerMaxCnt + index ] = enemyStatuses[ index ].hitpointMAX;
			fieldData.unitParams[ playerMaxCnt + index ].maxHitpoint = enemyStatuses[ index ].hitpointMAX;
			fieldData.unitParams[ playerMaxCnt + index ].attack = enemyStatuses[ index ].attack;
			fieldData.unitParams[ playerMaxCnt + index ].defense = enemyStatuses[ index ].defense;		
			fieldData.unitParams[ playerMaxCnt + index ].heal = enemyStatuses[ index ].heal;
			fieldData.unitParams[ playerMaxCnt + index ].agility = enemyStatuses[ index ].agility;
			fieldData.unitParams[ playerMaxCnt + index ].imageId = enemyStatuses[ index ].image2;
		}

		buffIconDict = new Dictionary<eBuffType, Sprite>();
		eBuffType buffType = eBuffType.None;
		Sprite sprite = null;
		// Loads a sprite for every buff type from 0 to BuffMaxNum-1, using the enum name as the
		// file name under iconPath.
		for ( index = 0; index < ( int )eBuffType.BuffMaxNum; index++) {
			buffType = (eBuffType)index;
			#region 全てのバフアイコンの列挙処理
			sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(iconPath + buffType.ToString());
			#endregion
			buffIconDict.Add(buffType, sprite);
		}

		// ターン制御部分初期化
		turnOrderControl.InitTurnOrder(allUnitCnt, fieldData, firstAttackList);
	}

	/// <summary>
	/// サイコロに値するターンデータを返す
	/// </summary>
	public TurnActionData GetTurnAffect(int unitIndex, int[] diceNum, int target, bool[] CLAPflag)
	{
		// Each call builds a new TurnActionData and returns it. CLAPflag needs at least one entry
		// per die, because each die uses its own critical flag.
		CreateTurnAction(unitIndex, diceNum, target, CLAPflag);
		return turnAction;
	}

	public TurnActionData GetSkillAffect(int charaNum, int skillNum, int targetEnemy)
	{
		// targetEnemy is an enemy offset; adding playerMaxCnt makes it a unit index.
		// currentTurnIndex is set first because every SetInput call reads it.
		currentTurnIndex = charaNum;
		targetEnemyIndex = playerMaxCnt + targetEnemy;
		CreateSkillAffect(charaNum, skillNum);
		return turnAction;
	}

	/// <summary>
	/// 自爆系技で発生したロストフラグをONにする
	/// 万が一クリティカルが計算できなかったキャラは値だけ取得する
	/// </summary>
	public void ConvertMissDrataniaFlag(TurnActionData.TurnAffectInfo affectHPData, int charaIndex)
	{
		// Appends a lost record that hits only charaIndex for a tenth of its max HP, using integer
		// division, so max 95 gives 9. CalcAffectedHp applies lost values without subtracting
		// defense.
		TurnActionData.TurnAffectInfo.AffectData affectData = new TurnActionData.TurnAffectInfo.AffectData();
		affectData.affectType = eAffectType.lost;
		affectData.affectOptionalActionType = eActionType.SelfDestract;
		affectData.affectTargetIndex = new int[1];
		affectData.affectTargetIndex[0] = charaIndex;
		affectData.affectValue = fieldData.unitParams[ charaIndex ].maxHitpoint / 10;

		affectHPData.affectDataList.Add(affectData);
	}

	/// <summary>
	/// 攻撃力、防御力、HP、治癒力、素早さのバフ・デバフの合計値を取得し、配列で返す
	/// </summary>
	public int[] GetEnchantedValue(int index)
	{
		// Slots are 0 HP, 1 attack, 2 defense, 3 heal and 4 agility. Values are summed from
		// unitBuffs only: Up types add and Down types subtract.
		int[] buffArray = new int[ 5 ];
		foreach(FieldData.UnitState.BuffsInfo buff in fieldData.unitBuffs[ index ].buffList) {
			switch(buff.buffType) {
			case eBuffType.HitpointUp:
				buffArray[ 0 ] += buff.buffValue;
				break;
			case eBuffType.HitpointDown:
				buffArray[ 0 ] -= buff.buffValue;
				break;
			case eBuffType.AttackUp:
				buffArray[ 1 ] += buff.buffValue;
				break;
			case eBuffType.AttackDown:
				buffArray[ 1 ] -= buff.buffValue;
				break;
			case eBuffType.DefenseUp:
				buffArray[ 2 ] += buff.buffValue;
				break;
			case eBuffType.DefenseDown:
				buffArray[ 2 ] -= buff.buffValue;
				break;
			case eBuffType.HealUp:
				buffArray[ 3 ] += buff.buffValue;
				break;
			case eBuffType.HealDown:
				buffArray[ 3 ] -= buff.buffValue;
				break;
			case eBuffType.AgilityUp:
				buffArray[ 4 ] += buff.buffValue;
				break;
			case eBuffType.AgilityDown:
				buffArray[ 4 ] -= buff.buffValue;
				break;
			default:
				break;
			}
		}
		return buffArray;
	}

	/// <summary>
	/// チュートリアル専用処理
	/// 自爆しても生存するように変更する
	/// </summary>
	/// <param name="argsFlag"><c>true</c>チュートリアル専用時にtrue<c>false</c></param>
	public void SetTutorialForceAlive(bool argsFlag)
	{
		IsAllCharaForceAlive = argsFlag;
	}

	/// <summary>
	/// 命令元のHP変動ステータスを敵のFloatingに伝達する
	/// </summary>
	/// <param name="argsEnemyLabel">EnemyLabel</param>
	/// <param name="damageFlag">true->ダメージ false->回復</param>
	/// <param name="unitIndex">対象キャラのindex</param>
	public void DispEnemyHPDiff(bool damageFlag, int unitIndex, EnemyLabel argsEnemyLabel)
	{
		// With damageFlag true it sums Poison values from the debuffs; otherwise it sums
		// Regeneration and HitpointUp values from the buffs. A zero total, such as a unit with no
		// Poison, shows nothing.
		int buffValue = 0;
		if(damageFlag) {
			foreach(FieldData.UnitState.BuffsInfo buffInfo in fieldData.unitDebuffs[ unitIndex ].buffList) {
				switch(buffInfo.buffType) {
					case eBuffType.Poison:
						buffValue += buffInfo.buffValue;
						break;
					default:
						break;
				}
			}
		} else {
			foreach(FieldData.UnitState.BuffsInfo buffInfo in fieldData.unitBuffs[ unitIndex ].buffList) {
				switch(buffInfo.buffType) {
					case eBuffType.Regeneration:
						buffValue += buffInfo.buffValue;
						break;
					case eBuffType.HitpointUp:
						buffValue += buffInfo.buffValue;
						break;
					default:
						break;
				}
			}
			
		}
		if(buffValue == 0) { return; }
		argsEnemyLabel.DispDiffHp(damageFlag, buffValue);
	}

	/// <summary>
	/// 命令元のHP変動ステータスを味方のFloatingに伝達する
	/// </summary>
	/// <param name="unitIndex">対象キャラのindex</param>
	/// <param name="targetEbuffType">更新の対象</param>
	/// <returns>更新を行ったか</returns>
	public bool UpdateEnemyBuffAffect(int unitIndex, eBuffType targetEbuffType)
	{
		// Applies one tick of targetEbuffType. Each Poison entry subtracts its value with HP
		// floored at 0, and each Regeneration entry adds its value with HP capped at max.
		// Paralysis, ForceGaurd and HitpointUp change nothing but return true at the first match,
		// so the result also works as a "has this effect" answer.
		bool updateFlag = false;
		foreach(FieldData.UnitState.BuffsInfo buffInfo in fieldData.unitDebuffs[ unitIndex ].buffList) {
			if(buffInfo.buffType != targetEbuffType) { continue; }
			switch(targetEbuffType) {
				case eBuffType.Poison:
					fieldData.unitHitpoint[ unitIndex ] -= buffInfo.buffValue;
					if(fieldData.unitHitpoint[ unitIndex ] < 0) {
						fieldData.unitHitpoint[ unitIndex ] = 0;
					}
					updateFlag = true;
					break;
				case eBuffType.Paralysis:
					return true;
				default:
					break; 
			}
		}

		foreach(FieldData.UnitState.BuffsInfo buffInfo in fieldData.unitBuffs[ unitIndex ].buffList) {
			if(buffInfo.buffType != targetEbuffType) { continue; }
			switch(targetEbuffType) {
				case eBuffType.Regeneration:
					fieldData.unitHitpoint[ unitIndex ] += buffInfo.buffValue;
					if(fieldData.unitParams[ unitIndex ].maxHitpoint < fieldData.unitHitpoint[ unitIndex ]) {
						fieldData.unitHitpoint[ unitIndex ] = fieldData.unitParams[ unitIndex ].maxHitpoint;
					}
					updateFlag = true;
					break;
				case eBuffType.ForceGaurd:
					return true;
				case eBuffType.HitpointUp:
					return true;
				default:
					break; 
			}
		}
		return updateFlag;
	}

	/// <summary>
	/// ユニットのステータスを参照する。
	/// </summary>
	/// <param name="unitIndex">参照対象のインデックス</param>
	/// <param name="argsStatType">取得したいステータスの種類</param>
	public int GetTotalUnitParam(int unitIndex, eStatusArgumentType argsStatType)
	{
		// Base stat from fieldData plus the net buff; attack 50 with AttackUp 10 gives 60.
		switch(argsStatType){
			case eStatusArgumentType.attack:
				return fieldData.unitParams[ unitIndex ].attack + GetBuffValue(unitIndex, argsStatType);
			case eStatusArgumentType.defence:
				return fieldData.unitParams[ unitIndex ].defense + GetBuffValue(unitIndex, argsStatType);
			case eStatusArgumentType.agility:
				return fieldData.unitParams[ unitIndex ].agility + GetBuffValue(unitIndex, argsStatType);
			case eStatusArgumentType.healing:
				return fieldData.unitParams[ unitIndex ].heal + GetBuffValue(unitIndex, argsStatType);
		}
		return -1; // そもそも呼び出されるな。
	}

	/// <summary>
	/// ユニットに付与されている指定ステータスのバフ・デバフの合計値を取得する
	/// </summary>
	/// <param name="unitIndex">参照対象のインデックス</param>
	/// <param name="argsStatType">取得したいステータスの種類</param>
	private int GetBuffValue(int unitIndex, eStatusArgumentType argsStatType)
	{
		// Up entries add and Down entries subtract; AttackUp 10 and 5 with AttackDown 3 give 12.
		// Only the unit's unitBuffs list is read.
		int buffValue = 0;
		List<FieldData.UnitState.BuffsInfo> upList;
		List<FieldData.UnitState.BuffsInfo> downList;
		List<FieldData.UnitState.BuffsInfo> buffList = fieldData.unitBuffs[ unitIndex ].buffList;
		switch(argsStatType) {
			case eStatusArgumentType.attack:
				upList = buffList.FindAll(x => x.buffType == eBuffType.AttackUp);
				downList = buffList.FindAll(x => x.buffType == eBuffType.AttackDown);
				break;
			case eStatusArgumentType.defence:
				upList = buffList.FindAll(x => x.buffType == eBuffType.DefenseUp);
				downList = buffList.FindAll(x => x.buffType == eBuffType.DefenseDown);
				break;
			case eStatusArgumentType.agility:
				upList = buffList.FindAll(x => x.buffType == eBuffType.AgilityUp);
				downList = buffList.FindAll(x => x.buffType == eBuffType.AgilityDown);
				break;
			case eStatusArgumentType.healing:
				upList = buffList.FindAll(x => x.buffType == eBuffType.HealUp);
				downList = buffList.FindAll(x => x.buffType == eBuffType.HealDown);
				break;
			default:
				return -1;
		}
		foreach(FieldData.UnitState.BuffsInfo buff in upList) {
			buffValue += buff.buffValue;
		}
		foreach(FieldData.UnitState.BuffsInfo buff in downList) {
			buffValue -= buff.buffValue;
		}
		return buffValue;
	}

	/// <summary>
	/// HPを取得した分だけ加算も適用する
	/// </summary>
	/// <param name="unitIndex">ユニットの配列</param>
	/// <param name="addHP">加算値</param>
	public void ChangeCharaHP(int unitIndex, int addHP)
	{
		// addHP may be negative. The result is clamped to the range from 0 to max HP, and
		// IsAllCharaForceAlive is not consulted here.
		fieldData.unitHitpoint[ unitIndex ] += addHP;
		if(fieldData.unitHitpoint[ unitIndex ] < 0 ){
			fieldData.unitHitpoint[ unitIndex ] = 0;
		}

		if(fieldData.unitHitpoint[ unitIndex ] > fieldData.unitParams[ unitIndex ].maxHitpoint){
			fieldData.unitHitpoint[ unitIndex ] = fieldData.unitParams[ unitIndex ].maxHitpoint;
		}
	}

	public FieldData GetFieldData()
	{
		return fieldData;
	}

	public TurnOrderControl GetTurnOrderControl()
	{
		return turnOrderControl;
	}

	public int GetNextTurnUnitId()
	{
		return turnOrderControl.NextTurnUnitId;
	}

	public int GetCurrentTurnUnitId()
	{
		return turnOrderControl.CurrentTurnUnitId;
	}

	public bool IsRemovedUnit(int chkIndex)
	{
		return turnOrderControl.checkRemovedCharaIndex(chkIndex);
	}

	public bool GetEnableTurnOrderSort()
	{
		// Reports the order as sortable only while TurnOrderControl is not already sorting.
		return !turnOrderControl.IsSorting;
	}

	public void UpdateTurnOrder()
	{
		turnOrderControl.UpdateNextOrder();
	}

	/// <summary>
	/// 引数のユニットを除去する。
	/// </summary>
	/// <param name="unitId">ユニット識別ID</param>
	public void RemoveUnit(int unitId)
	{
		// A unit that TurnOrderControl already reports as removed is left alone, so repeated calls
		// for it do nothing.
		if (IsRemovedUnit(unitId)) { return; }

		// After the defeat sound, buffs this unit cast on anyone are stripped, then its own lists
		// are cleared, then it leaves the turn order.
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_48_Enemy_Defeat", 1.0f, false);
		// 倒したユニットにあたっているすべてのバフを解除する（味方の援護としている状態も切れる）
		RemoveAllBuffs(unitId);

		// 倒したユニット自体の付与されているすべてのバフを解除する
		fieldData.unitBuffs[ unitId ].buffList.Clear();
		fieldData.unitDebuffs[ unitId ].buffList.Clear();

		turnOrderControl.RemoveContent(unitId);
	}

	/// <summary>
	/// 死亡状態から復活時に専用処理
	/// </summary>
	public void SapphireResurrectionAll()
	{
		// Every player slot, alive or not, goes back to max HP; enemy HP is untouched. The turn
		// order is rebuilt with an empty first-attack list, so enemy first-attack flags are not
		// reapplied.
		for(int i = 0; i < playerMaxCnt; i++) {
			fieldData.unitHitpoint[ i ] = fieldData.unitParams[ i ].maxHitpoint;	
		}
		turnOrderControl.InitTurnOrder(allUnitCnt, fieldData, new List<int>());
	}

	/// <summary>
	/// ユニットの生死判定
	/// </summary>
	/// <returns>生きていればtrue</returns>
	/// <param name="unitIndex">調べるユニットのインデックス</param>
	public bool CheckUnitAlive(int unitIndex)
	{
		bool unitAlive = true;
		if(0 >= fieldData.unitHitpoint[ unitIndex ]){
			unitAlive = false;
		}
		return unitAlive;
	}

	/// <summary>
	/// ターン切れ目で各ユーザーの行動データを初期化
	/// 前ターンの恒常的にバフ（バフ継続でないバフ）が一緒に破棄されないように注意
	/// </summary>
	public void ResetTurnActionData()
	{
		// Only the per-turn records are recreated; fieldData, which holds lasting buffs and HP, is
		// kept.
		turnAction = null;
		turnAction = new TurnActionData(allUnitCnt);

		turnHpAffects = null;
		turnHpAffects = new TurnHpAffects(allUnitCnt);
		turnBuffAffects = null;
		turnBuffAffects = new TurnBuffAffects(allUnitCnt);
	}

	/// <summary>
	/// ユニットの会心の一撃判定
	/// </summary>
	/// <returns>会心の一撃出なら<c>true</c>、通常の攻撃なら<c>false</c></returns>
	/// <param name="unitIndex">前後するユニットのインデックス</param>
	public bool GetCLAPflagCalc(int unitIndex)
	{
		// CalcAgiCritical returns either 1.0 or CLAP_magnification, so any other value means the
		// roll succeeded. This holds only while CLAP_magnification is not 1.0.
		float dispSize = CalcAgiCritical(GetTotalUnitParam(unitIndex, eStatusArgumentType.agility));
		if(dispSize != 1.0f) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// ユニットのHPの取得 floatedlabelに使用
	/// </summary>
	/// <returns>ユニットのHP</returns>
	/// <param name="unitIndex">取得するユニットのインデックス</param>
	public int GetUnitCurrentHp(int unitIndex)
	{
		return fieldData.unitHitpoint[ unitIndex ];
	}

	/// <summary>
	/// ユニットのHPの取得 floatedlabel HP変動時に使用
	/// </summary>
	/// <returns>ユニットのHP</returns>
	/// <param name="unitIndex">取得するユニットのインデックス</param>
	private int GetUnitMaxHp(int unitIndex)
	{
		return fieldData.unitParams[unitIndex].maxHitpoint;
	}


	/// <summary>
	/// 最大HPの更新
	/// </summary>
	/// <param name="unitIndex">変更を行うユニットのインデックス</param>
	/// <param name="newMaxHP">更新を行う最大HP値</param>
	public void ChangeMaxHP(int unitIndex, int newMaxHP)
	{
		// まず現在の最大HP値を取得する
		int currentMaxHP = GetUnitMaxHp(unitIndex);
		// HP増加もしくは減少する際に掛け算を使って割合を取る。
		float rateHP = (float)newMaxHP / (float)currentMaxHP;
		// 現在のHP値を取得
		int currentHP = GetUnitCurrentHp(unitIndex);
		// Current HP scales with the same ratio as max HP and stays at least 1. Current 30 of max
		// 60 moving to max 80 gives RoundToInt(30*1.333) = 40. The new max is stored before
		// ChangeCharaHP so its cap uses it.
		int newHP = Mathf.Max(1, Mathf.RoundToInt(currentHP * rateHP));
		fieldData.unitParams[unitIndex].maxHitpoint = newMaxHP;
		ChangeCharaHP(unitIndex, newHP - currentHP);
	}

	/// <summary>
	/// 最大HPが変動しているか比較する
	/// </summary>
	/// <returns>変更があった場合はtrue</returns>
	public bool CheckChangeMaxHP(int unitIndex, ref int newMaxHP)
	{
		// newMaxHP comes in as the unbuffed max and is raised in place by every HitpointUp value.
		// Base 100 with HitpointUp 20 and 10 gives 130, which differs from a stored max of 100 and
		// returns true.
		int currentMaxHP = GetUnitMaxHp(unitIndex);
		List<FieldData.UnitState.BuffsInfo> buffInfoList = fieldData.unitBuffs[ unitIndex ].buffList;
		List<FieldData.UnitState.BuffsInfo> buffInfoHpUpList = buffInfoList.FindAll(data => data.buffType == eBuffType.HitpointUp);
		if(buffInfoHpUpList.Count > 0) {
			newMaxHP += buffInfoHpUpList.Sum(x => x.buffValue);
		}
		return (newMaxHP != currentMaxHP); // 現在のHPと現在のバフを付与したHPと違っていたらHP変動フラグON
	}

	/// <summary>
	/// ユニットがバフ・デバフを持っているか確認
	/// </summary>
	/// <param name="unitIndex">ユニット番号</param>
	/// <returns>バフ・デバフ情報をもっていればtrue</returns>
	public bool CheckUnitBuffState(int unitIndex)
	{
		// The base max comes from DataContainer CharaStatuses at unitIndex, so unitIndex is used
		// here as a player slot.
		int defaultMaxHp = DataContainer.Instance.dungeonMultiData.CharaStatuses[unitIndex].hitpointMAX;

		if(CheckChangeMaxHP(unitIndex, ref defaultMaxHp)) { return true; }

		foreach(FieldData.UnitState.BuffsInfo buffInfo in fieldData.unitBuffs[ unitIndex ].buffList) {
			switch(buffInfo.buffType) {
				case eBuffType.HitpointUp:
				case eBuffType.Regeneration:
					return true;
				default:
					break;
			}
		}
		foreach(FieldData.UnitState.BuffsInfo buffInfo in fieldData.unitDebuffs[ unitIndex ].buffList) {
			switch(buffInfo.buffType) {
				case eBuffType.Poison:
				case eBuffType.Paralysis:
					return true;
				default:
					break;
			}
		}

		return false;
	}

	/// <summary>
	/// ターン終了時点でのバフ状態をフォトン送受信用データに変換する。
	/// </summary>
	/// <returns>turnBuffData</returns>
	public TurnBuffData GetTurnBuffData(int unitIndex)
	{
		// turnBuffData is rebuilt on each call. A fresh BuffInfo follows every Add, so the list
		// never holds the same object twice.
		turnBuffData = new TurnBuffData();

		TurnBuffData.BuffInfo buffInfo = new TurnBuffData.BuffInfo();
		foreach(FieldData.UnitState.BuffsInfo buff in fieldData.unitBuffs[ unitIndex ].buffList) {
			switch(buff.buffType) {
			case eBuffType.Regeneration:
				buffInfo.buffType = buff.buffType;
				buffInfo.value = buff.buffValue;
				turnBuffData.buffInfoList.Add(buffInfo);
				buffInfo = new TurnBuffData.BuffInfo();
				break;
			default:
				break; // 他のバフ状態は無視する
			}
		}
		int poisonDamageAll = 0;
		foreach(FieldData.UnitState.BuffsInfo buff in fieldData.unitDebuffs[ unitIndex ].buffList) {
			switch(buff.buffType) {
			case eBuffType.Poison:
				buffInfo.buffType = buff.buffType;
				buffInfo.value = buff.buffValue;
				buffInfo.buffRootCharaIndex = buff.buffRootCharaIndex;
				poisonDamageAll += buffInfo.value;
				// The poison total accumulates across entries. With HP 25 and poisons 10, 10 and
				// 10, the sums are 10, 20 and 30, so only the third entry is flagged.
				if(fieldData.unitHitpoint[ unitIndex ] <= poisonDamageAll) {
					buffInfo.skipFlag = true;
				}
				turnBuffData.buffInfoList.Add(buffInfo);
				buffInfo = new TurnBuffData.BuffInfo();
				break;
			case eBuffType.Paralysis:
				buffInfo.buffType = buff.buffType;
				buffInfo.skipFlag = true;
				buffInfo.buffRootCharaIndex = buff.buffRootCharaIndex;
				turnBuffData.buffInfoList.Add(buffInfo);
				buffInfo = new TurnBuffData.BuffInfo();
				break;
			default:
				break;
			}
		}		
		return turnBuffData;
	}

	/// <summary>
	/// ターン終了時点でのTurnActionData（各キャラ）をフォトン送受信用データに変換する
	/// </summary>
	/// <returns>PhotonTurnData</returns>
	/// <param name="inputData">Input data.</param>
	public PhotonTurnData ConvertTurnDataToPhoton(TurnActionData inputData)
	{
		// The result is stored in photonTurnData as well as returned.
		photonTurnData = new PhotonTurnData();
		int index = 0;
		int iw = 0;

		// バフ情報の移行
		List<PhotonTurnData.BuffData> buffList = new List<PhotonTurnData.BuffData>();
		PhotonTurnData.BuffData buff;
		for(index = 0; index < inputData.buffStatusInfo.unitDataList.Length; index++) {
			foreach(TurnActionData.StatusInfo.UnitInfo.BuffData data in inputData.buffStatusInfo.unitDataList[ index ].buffDataList) {
				buff = new PhotonTurnData.BuffData();
				buff.buffType = data.buffType;
				buff.buffValue = data.buffValue;
				buff.stayTurn = data.stayTurn;
				buff.buffRootCharaIndex = data.buffRootCharaIndex;
				// targetIndex records the slot the entry came from, so ConvertPhotonToTurnData can
				// put it back in the same unit's list.
				buff.targetIndex = index;
				buffList.Add(buff);
			}
		}
		photonTurnData.buffDataArray = buffList.ToArray();

		// 被ダメ情報の移行
		index = 0;
		iw = 0;
		List<PhotonTurnData.AffectData> affectList = new List<PhotonTurnData.AffectData>();
		PhotonTurnData.AffectData affect;
		foreach(TurnActionData.TurnAffectInfo.AffectData data in inputData.turnAffectInfo.affectDataList) {
			for(index = 0; index < data.affectTargetIndex.Length; index++) {
				affect = new PhotonTurnData.AffectData();
				affect.affectType = data.affectType;
				affect.affectTargetIndex = data.affectTargetIndex[ index ];
				affect.affectValue = data.affectValue;
				// iw numbers the source records, so all targets of one record share an
				// affectIndex. A record hitting units 0, 1 and 2 followed by one hitting 5 gives
				// 0, 0, 0, 1.
				affect.affectIndex = iw;
				affect.affectOptionalActionType = data.affectOptionalActionType;
				affectList.Add(affect);
			}
			iw++;
		}
		photonTurnData.affectDataArray = affectList.ToArray();

		// デバフ情報の移行
		index = 0;
		List<PhotonTurnData.BuffData> debuffList = new List<PhotonTurnData.BuffData>();
		for(index = 0; index < inputData.debuffStatusInfo.unitDataList.Length; index++) {
			foreach(TurnActionData.StatusInfo.UnitInfo.BuffData data in inputData.debuffStatusInfo.unitDataList[ index ].buffDataList) {
				buff = new PhotonTurnData.BuffData();
				buff.buffType = data.buffType;
				buff.buffValue = data.buffValue;
				buff.stayTurn = data.stayTurn;
				buff.buffRootCharaIndex = data.buffRootCharaIndex;
				buff.targetIndex = index;
				debuffList.Add(buff);
			}
		}
		photonTurnData.debuffDataArray = debuffList.ToArray();

		return photonTurnData;
	}

	/// <summary>
	/// ターン終了時点でのTurnActionData（各キャラ）をフォトン送受信用データに変換する
	/// </summary>
	/// <returns>TurnBuffData</returns>
	/// <param name="inputData">受信バフ情報</param>
	public TurnActionData ConvertPhotonToTurnData(PhotonTurnData inputData)
	{
		// turnAction is replaced by a new object sized by allUnitCnt, so incoming targetIndex
		// values must be below allUnitCnt.
		turnAction = new TurnActionData(allUnitCnt);

		int index;
		int targetNumber = 0;
		int targetUnitIndex = 0;

		// バフ情報をTurnDataに反映
		for(index = 0; index < inputData.buffDataArray.Length; index++) {
			TurnActionData.StatusInfo.UnitInfo.BuffData data = new TurnActionData.StatusInfo.UnitInfo.BuffData();
			targetUnitIndex = inputData.buffDataArray[ index ].targetIndex;
			data.buffType = inputData.buffDataArray[ index ].buffType;
			data.buffValue = inputData.buffDataArray[ index ].buffValue;
			data.stayTurn = inputData.buffDataArray[ index ].stayTurn;
			data.buffRootCharaIndex = inputData.buffDataArray[index].buffRootCharaIndex;
			turnAction.buffStatusInfo.unitDataList[ targetUnitIndex ].buffDataList.Add(data);
		}

		// 被ダメ情報をTurnDataに反映
		index = 0;
		while(index < inputData.affectDataArray.Length) {
			List<int> addIdents = new List<int>();
			TurnActionData.TurnAffectInfo.AffectData info = new TurnActionData.TurnAffectInfo.AffectData();
			info.affectType = inputData.affectDataArray[ index ].affectType;
			info.affectValue = inputData.affectDataArray[ index ].affectValue;
			info.affectOptionalActionType = inputData.affectDataArray[index].affectOptionalActionType;
			addIdents.Add(inputData.affectDataArray[ index ].affectTargetIndex);
			targetNumber = 1;
			// The group grows while the next entry has the same affectIndex, and index then jumps
			// past it. With affectIndex 0, 0, 1 the first pass builds one record with two targets
			// and the second pass one record with one target. Type and value come from the first
			// entry of each group.
			for(; index + targetNumber < inputData.affectDataArray.Length; targetNumber++) {
				if(inputData.affectDataArray[ index ].affectIndex != inputData.affectDataArray[ index + targetNumber ].affectIndex) {
					break;
				}
				addIdents.Add(inputData.affectDataArray[ index + targetNumber ].affectTargetIndex);
			}
			info.affectTargetIndex = addIdents.ToArray();
			turnAction.turnAffectInfo.affectDataList.Add(info);
			index += targetNumber;
		}

		// デバフ情報をTurnDataに反映
		for(index = 0; index < inputData.debuffDataArray.Length; index++) {
			TurnActionData.StatusInfo.UnitInfo.BuffData data = new TurnActionData.StatusInfo.UnitInfo.BuffData();
			targetUnitIndex = inputData.debuffDataArray[ index ].targetIndex;
			data.buffType = inputData.debuffDataArray[ index ].buffType;
			data.buffValue = inputData.debuffDataArray[ index ].buffValue;
			data.stayTurn = inputData.debuffDataArray[ index ].stayTurn;
			data.buffRootCharaIndex = inputData.debuffDataArray[ index ].buffRootCharaIndex;
			turnAction.debuffStatusInfo.unitDataList[ targetUnitIndex ].buffDataList.Add(data);
		}

		return turnAction;
	}

	/// <summary>
	/// ターン終了時点でのTurnBuffData（各キャラ）をフォトン送受信用データに変換する
	/// </summary>
	/// <returns>PhotonTurnBuffData</returns>
	/// <param name="inputData">送信用バフ情報</param>
	public PhotonTurnBuffData ConverTurnDebuffDataToPhoton(TurnBuffData inputData)
	{
		// Copies each TurnBuffData entry field by field into an array of the same length and
		// order.
		PhotonTurnBuffData PTbuffData = new PhotonTurnBuffData();

		PTbuffData.buffInfoArray = new PhotonTurnBuffData.BuffInfo[ inputData.buffInfoList.Count ];

		for(int i = 0; i < inputData.buffInfoList.Count; i++) {
			PTbuffData.buffInfoArray[ i ] = new PhotonTurnBuffData.BuffInfo();
			PTbuffData.buffInfoArray[ i ].buffType = inputData.buffInfoList[ i ].buffType;
			PTbuffData.buffInfoArray[ i ].value = inputData.buffInfoList[ i ].value;
			PTbuffData.buffInfoArray[ i ].skipFlag = inputData.buffInfoList[ i ].skipFlag;
			PTbuffData.buffInfoArray[i].buffRootCharaIndex = inputData.buffInfoList[i].buffRootCharaIndex;
	}
		return PTbuffData;
	}

	/// <summary>
	/// ターン終了時点でのTurnBuffData（各キャラ）をフォトン送受信用データに変換する
	/// </summary>
	/// <returns>TurnBuffData</returns>
	/// <param name="inputData">受信用バフ情報</param>
	public TurnBuffData ConvertPhotonToTurnBuffData(PhotonTurnBuffData inputData)
	{
		// Reverses ConverTurnDebuffDataToPhoton, keeping entry order.
		TurnBuffData convertData = new TurnBuffData();
		convertData.buffInfoList = new List<TurnBuffData.BuffInfo>();

		for(int i = 0; i < inputData.buffInfoArray.Length; i++) {
			TurnBuffData.BuffInfo info = new TurnBuffData.BuffInfo();
			info.buffType = inputData.buffInfoArray[ i ].buffType;
			info.value = inputData.buffInfoArray[ i ].value;
			info.skipFlag = inputData.buffInfoArray[ i ].skipFlag;
			info.buffRootCharaIndex = inputData.buffInfoArray[i].buffRootCharaIndex;
			convertData.buffInfoList.Add(info);
		}
		return convertData;
	}

	/// <summary>
	/// StatusInfo（各キャラの付与済バフ状態）からFieldData（戦闘で使用するバフ）へ変換
	/// </summary>
	/// <param name="inputStatusData">送られてきた付与済バフ情報</param>
	public void ConvertInputToFieldDataBuff(TurnActionData.StatusInfo inputStatusData)
	{
		FieldData.UnitState.BuffsInfo buffInfo;

		bool flag = false;
		for (int i = 0; i < allUnitCnt; i++)
		{
			if (fieldData.unitHitpoint[i] != 0) { flag = true; }
			if (flag && inputStatusData.unitDataList[i] != null)
			{
				for (int j = 0; j < inputStatusData.unitDataList[i].buffDataList.Count; j++)
				{
					buffInfo = new FieldData.UnitState.BuffsInfo();
					buffInfo.buffType = inputStatusData.unitDataList[i].buffDataList[j].buffType;
					buffInfo.buffValue = inputStatusData.unitDataList[i].buffDataList[j].buffValue;
					buffInfo.stayTurn = inputStatusData.unitDataList[i].buffDataList[j].stayTurn;
					buffInfo.buffRootCharaIndex = inputStatusData.unitDataList[i].buffDataList[j].buffRootCharaIndex;
					// Stamps the current action counter, which GetDecoyBuffIndex compares when
					// choosing between Decoy holders.
					buffInfo.actionCounterNumber = bossPhaseBase.allActionCounter;
					// Buff types below PositiveBorderIndex (15) go to unitBuffs and the rest go to
					// unitDebuffs. New buff types must be numbered on the correct side of that
					// border.
					if (CheckPositiveState(buffInfo.buffType))
					{	// いいものと悪い物を分ける
						fieldData.unitBuffs[i].buffList.Add(buffInfo);
					}
					else
					{
						fieldData.unitDebuffs[i].buffList.Add(buffInfo);
					}
				}
			}
		}
	}

	/// <summary>
	/// 引数のunitIndexを根源に設定している状態バフを剥がす。
	/// </summary>
	/// <param name="targetUnitIndex">ターゲットユニットのindex</param>
	public void RemoveAllBuffs(int targetUnitIndex)
	{
		// Strips every buff and debuff, on every unit, whose caster is targetUnitIndex, including
		// ones the unit placed on itself.
		RemoveAllBuffListMember(fieldData.unitBuffs, targetUnitIndex);
		RemoveAllBuffListMember(fieldData.unitDebuffs, targetUnitIndex);
	}

	/// <summary>
	/// 状態バフから指定のユニットを根源にしているバフを取り除く。
	/// </summary>
	/// <param name="argsBuffBases">対象状態バフオブジェクト配列</param>
	/// <param name="targetUnitIndex">ターゲットユニットのindex</param>
	private void RemoveAllBuffListMember(FieldData.UnitState[] argsBuffBases, int targetUnitIndex)
	{
		foreach (FieldData.UnitState buff in argsBuffBases) 
		{
			buff.buffList.RemoveAll(x => x.buffRootCharaIndex == targetUnitIndex);
		}
	}

	/// <summary>
	/// 全ての状態異常の効果残り回数を1減らし、効果がなくなるバフを除去します
	/// </summary>
	/// <param name="targetUnitIndex">ユニット位置番号</param>
	public void DecrementBuffs(int targetUnitIndex)
	{
		// Effects age on their caster's turns, so every holder's lists are scanned for entries
		// cast by targetUnitIndex before max HP is rechecked.
		DecrementBuffListMember(fieldData.unitBuffs, targetUnitIndex);
		DecrementBuffListMember(fieldData.unitDebuffs, targetUnitIndex);
		bossPhaseBase.CheckMaxHP();
	}

	/// <summary>
	/// 状態異常のメンバーを参照して、バフの残りターンを減らす。
	/// </summary>
	/// <param name="argsBuffBases"></param>
	/// <param name="targetUnitIndex"></param>
	private void DecrementBuffListMember(FieldData.UnitState[] argsBuffBases, int targetUnitIndex)
	{
		foreach (FieldData.UnitState buff in argsBuffBases) {
	
			// Walks backward so RemoveAt does not shift entries not yet visited. An entry with
			// stayTurn 1 is removed, and stayTurn 3 becomes 2.
			for (int i = buff.buffList.Count - 1 ; 0 <= i ; i--) {
				if (buff.buffList [i].buffRootCharaIndex == targetUnitIndex) {
					if(buff.buffList [i].stayTurn == 1){
						buff.buffList.RemoveAt (i);
					} else {
						buff.buffList [i].stayTurn -= 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// TurnDataからFieldData[各ユニットの攻撃状態&Hp]へ変換
	/// 戦闘結果を反映する処理(バフ・デバフの情報も反映してあげる)
	/// </summary>
	public void AffectFieldData(TurnActionData inputTurnData)
	{
		// Order matters. The trackers reset first, then all buffs apply, then all debuffs, so a
		// ForceGaurd applied this turn also blocks Poison and Paralysis arriving in the same turn.
		turnHpAffects = new TurnHpAffects(allUnitCnt);
		turnBuffAffects = new TurnBuffAffects(allUnitCnt);

		// バフ情報の各ユニットへのATKを反映
		for (int i = 0;i < allUnitCnt;i++){
			foreach (TurnActionData.StatusInfo.UnitInfo.BuffData buffData in inputTurnData.buffStatusInfo.unitDataList[i].buffDataList){
				AffectBuff(buffData, i);
			}
		}

		// デバフ情報の各ユニットへのATKを反映
		for (int i = 0;i < allUnitCnt;i++){
			foreach (TurnActionData.StatusInfo.UnitInfo.BuffData buffData in inputTurnData.debuffStatusInfo.unitDataList[i].buffDataList){
				AffectBuff(buffData, i);
			}
		}

		// 麻痺状態の確認、状態がONなら「被ダメ」「回復」の反映をスルー
		if(CheckEnemyDebuffSkip(bossPhaseBase.nextChara)) {
			return;
		}

		// 被ダメ情報の各ユニットへのATKを反映
		foreach(TurnActionData.TurnAffectInfo.AffectData affect in inputTurnData.turnAffectInfo.affectDataList) {
			// For each record, recovery runs before HP. AffectUnitRecovery acts only on Recovery
			// records, and AffectUnitHP only on the others.
			AffectUnitRecovery(affect);
			AffectUnitHP(affect);
		}
	}
	bool CheckEnemyDebuffSkip(int unitIndex)
	{
		// True when the unit has any Paralysis entry in its debuffs.
		List<FieldData.UnitState.BuffsInfo> debuffList = fieldData.unitDebuffs[ unitIndex ].buffList.FindAll(x => x.buffType == eBuffType.Paralysis);
		if(debuffList.Count > 0) {
			return true;
		}

		List<FieldData.UnitState.BuffsInfo> debuffList2 = fieldData.unitDebuffs[ unitIndex ].buffList.FindAll(x => x.buffType == eBuffType.Paralysis);
		if(debuffList2.Count > 0 && fieldData.unitHitpoint[unitIndex] == 0) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 独自回復技をユニットに反映
	/// </summary>
	/// <param name="inputAffect">処理を行う回復</param>
	private void AffectUnitRecovery(TurnActionData.TurnAffectInfo.AffectData inputAffect)
	{
		int eachAffect = 0;
		int targetUnit = 0;
		for (eachAffect = 0; eachAffect < inputAffect.affectTargetIndex.Length; eachAffect ++) 
		{
			targetUnit = inputAffect.affectTargetIndex[eachAffect];
			// RecoveryPoison strips Poison, RecoveryPalsy strips Paralysis, and RecoveryAll clears
			// every debuff on each target. HP is not changed.
			if(inputAffect.affectType == eAffectType.Recovery) {
				switch ((eActionType)inputAffect.affectOptionalActionType) {
				case eActionType.RecoveryPoison:
					fieldData.unitDebuffs[targetUnit].buffList.RemoveAll(x => x.buffType == eBuffType.Poison);
					break;
				case eActionType.RecoveryPalsy:
					fieldData.unitDebuffs[targetUnit].buffList.RemoveAll(x => x.buffType == eBuffType.Paralysis);
					break;
				case eActionType.RecoveryAll:
					fieldData.unitDebuffs[targetUnit].buffList.Clear();
					break;
				default:
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// ダメージ処理後の結果ターン
	/// </summary>
	/// <param name="inputAffect">処理を行うダメージ処理後の結果ターン</param>
	private void AffectUnitHP(TurnActionData.TurnAffectInfo.AffectData inputAffect)
	{
		int eachAffect = 0;
		int targetUnit = 0;
		for (eachAffect = 0; eachAffect < inputAffect.affectTargetIndex.Length; eachAffect ++) 
		{
			targetUnit = inputAffect.affectTargetIndex[eachAffect];
			// CalcAffectedHp may redirect damage to a Decoy holder and write that unit's HP
			// itself. The value returned is the original target's new HP, which is clamped next.
			if(inputAffect.affectType != eAffectType.Recovery) {
				fieldData.unitHitpoint[targetUnit] = CalcAffectedHp(inputAffect, targetUnit, inputAffect.affectTargetIndex);
				limitUnitHitPointOverMinMax(targetUnit);
			}
		}
	}

	/// <summary>
	/// HPが0以下1以上になっていた場合は対応した値に修正しておく
	/// </summary>
	/// <param name="unitIndex">HPを修正するunitの番号</param>
	private void limitUnitHitPointOverMinMax(int unitIndex)
	{
		// HP at or below 0 becomes 0, or 1 while IsAllCharaForceAlive is set; HP above max is
		// capped to max.
		if(0 >= fieldData.unitHitpoint[ unitIndex ]){
			fieldData.unitHitpoint[ unitIndex ] = 0;
			if(IsAllCharaForceAlive) {
				fieldData.unitHitpoint[ unitIndex ] = 1;
			}
		} else if(fieldData.unitParams[unitIndex].maxHitpoint < fieldData.unitHitpoint[unitIndex]){
			fieldData.unitHitpoint[ unitIndex ]  = fieldData.unitParams[ unitIndex ].maxHitpoint;
		} else {
			// 正常
		}
	}

	/// <summary>
	/// 特別なデバフ無効化条件（確認の有無）
	/// </summary>
	/// <param name="argTargetIndex">かばう状態を与えられるバフ状態がないか調べる対象のunitindex</param>
	/// <param name="argsEBuffType">かばう状態ならデバフ無効効果を持つ</param>
	/// <returns><c>true</c>デバフが無効化されるならtrue<c>false</c></returns>
	private bool checkDebuffInvalidationPattern(int argTargetIndex, eBuffType argsEBuffType)
	{
		// Only Poison and Paralysis can be blocked, and only by a ForceGaurd entry in the target's
		// buffs.
		FieldData.UnitState.BuffsInfo forceGuardInfo = null;
		switch (argsEBuffType) {
		case eBuffType.Poison:
		case eBuffType.Paralysis:
			forceGuardInfo = fieldData.unitBuffs[argTargetIndex].buffList.Find(x => x.buffType == eBuffType.ForceGaurd);
			if(forceGuardInfo != null) {
				return true;
			}
			break;
		default:
			break;
		}
		return false;
	}

	/// <summary>
	/// TurnDataからFieldData[各ユニットのバフ状態]へ変換
	/// </summary>
	private void AffectBuff(TurnActionData.StatusInfo.UnitInfo.BuffData buffData, int unitIndex)
	{
		// Stores Regeneration, Decoy, HitpointUp, Poison, Paralysis and ForceGaurd in fieldData.
		// Other types, such as AttackUp, are not stored here; ConvertInputToFieldDataBuff adds
		// every type.
		FieldData.UnitState.BuffsInfo buffInfo = new FieldData.UnitState.BuffsInfo();
		FieldData.UnitState.BuffsInfo buffInfoCheck = null;
		switch (buffData.buffType) {
			case eBuffType.Regeneration:
			case eBuffType.Decoy:	// 攻撃を引きつける（FldData格納補正）
				buffInfo.buffType = buffData.buffType;
				buffInfo.buffValue = buffData.buffValue;
				buffInfo.stayTurn = buffData.stayTurn;
				buffInfo.buffRootCharaIndex = buffData.buffRootCharaIndex;
				// An existing entry of the same type only gets the new stayTurn and keeps its old
				// value and caster. A Regeneration 5 refreshed by a Regeneration 8 still heals 5.
				buffInfoCheck = fieldData.unitBuffs[unitIndex].buffList.Find(x => x.buffType == buffData.buffType);
				if(buffInfoCheck == null) {
					fieldData.unitBuffs[unitIndex].buffList.Add(buffInfo);
				} else {
					buffInfoCheck.stayTurn = buffData.stayTurn;
				}
				turnBuffAffects.buffs[unitIndex].Add(buffData.buffType);
				break;
			case eBuffType.HitpointUp:
				buffInfo.buffType = buffData.buffType;
				buffInfo.buffValue = buffData.buffValue;
				buffInfo.stayTurn = buffData.stayTurn;
				buffInfo.buffRootCharaIndex = buffData.buffRootCharaIndex;
				buffInfoCheck = fieldData.unitBuffs[unitIndex].buffList.Find(x => x.buffType == buffData.buffType);
				if(buffInfoCheck == null) {
					fieldData.unitBuffs[unitIndex].buffList.Add(buffInfo);
				} else {
					buffInfoCheck.stayTurn = buffData.stayTurn;
				}
				turnBuffAffects.buffs[unitIndex].Add(buffData.buffType);
				// Max HP is rechecked right after storing, because a HitpointUp changes the buffed
				// max.
				bossPhaseBase.CheckMaxHP(unitIndex);
				break;
			case eBuffType.Poison:
			case eBuffType.Paralysis:
				if(checkDebuffInvalidationPattern(unitIndex, buffData.buffType)) { break; }
				
				buffInfo.buffType = buffData.buffType;
				buffInfo.buffValue = buffData.buffValue;
				buffInfo.stayTurn = buffData.stayTurn;
				buffInfo.buffRootCharaIndex = buffData.buffRootCharaIndex;
				buffInfoCheck = fieldData.unitDebuffs[unitIndex].buffList.Find(x => x.buffType == buffData.buffType);
				if(buffInfoCheck == null) {
					fieldData.unitDebuffs[unitIndex].buffList.Add(buffInfo);
				} else {
					buffInfoCheck.stayTurn = buffData.stayTurn;
				}
				turnBuffAffects.buffs[unitIndex].Add(buffData.buffType);
				break;
			case eBuffType.ForceGaurd:
				buffInfo.buffType = eBuffType.ForceGaurd;
				buffInfo.buffValue = buffData.buffValue;
				buffInfo.stayTurn = buffData.stayTurn;
				buffInfo.buffRootCharaIndex = buffData.buffRootCharaIndex;
				// Existing Poison and Paralysis are cleared first; while the buff stays,
				// checkDebuffInvalidationPattern rejects new ones.
				fieldData.unitDebuffs[unitIndex].buffList.RemoveAll(x => x.buffType == eBuffType.Poison);
				fieldData.unitDebuffs[unitIndex].buffList.RemoveAll(x => x.buffType == eBuffType.Paralysis);
				buffInfoCheck = fieldData.unitBuffs[unitIndex].buffList.Find(x => x.buffType == eBuffType.ForceGaurd);
				if(buffInfoCheck == null) {
					fieldData.unitBuffs[unitIndex].buffList.Add(buffInfo);
				} else {
					buffInfoCheck.stayTurn = buffData.stayTurn;
				}
				turnBuffAffects.buffs[unitIndex].Add(eBuffType.ForceGaurd);
				break;
			default:
				break; // バフ状態に該当しないなら早期リターン
		}
	}

	/// <summary>
	/// 味方・敵マルチターゲットの判定
	/// </summary>
	/// <returns>マルチターゲットなら<c>true</c>、シングルターゲットなら<c>false</c></returns>
	/// <param name="argCoveringCheraIndex">対象のCheraIndex</param>
	/// <param name="allTargetIndex">対象のCheraIndex配列</param>
	private bool checkMultiTarget(int argCoveringCheraIndex, int[] allTargetIndex)
	{
		// Counts targets on the covering unit's side and returns true once two or more fall there.
		// For a player Decoy holder and targets {0, 1}, the second player hit returns true, so
		// attacks on a whole side ignore the Decoy.
		int iw = 0;
		int ix = 0;
		foreach(int charaIndex in allTargetIndex) {
			if(charaIndex < playerMaxCnt) {
				iw++;
				if(argCoveringCheraIndex < playerMaxCnt && iw > 1) {
					return true;
				}
			} else {
				ix++;
				if(argCoveringCheraIndex >= playerMaxCnt && ix > 1) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// かばうを受けるIndexを返す
	/// </summary>
	/// <returns>かばうを受けるCharaIndex</returns>
	/// <param name="argTargetIndex">取得する対象のCharaIndex</param>
	/// <param name="allTargetIndex">全員対象ではないスキルの対象のCharaIndex配列</param>
	private int GetDecoyBuffIndex(int argTargetIndex, int[] allTargetIndex)
	{
		// Looks for a Decoy buff on a unit on the same side as the target. With several holders, a
		// later unit index replaces an earlier match unless the earlier one has a strictly larger
		// actionCounterNumber. Returns -1 when nobody qualifies or when the attack hits two or
		// more units on that side.
		FieldData.UnitState.BuffsInfo buffInfo = null;
		FieldData.UnitState.BuffsInfo beforeBuffInfo = null;
		int lastCoveringCharaIndex = -1;
		bool IsTrgPlayerUnit = true;
		if(argTargetIndex >= playerMaxCnt) {
			IsTrgPlayerUnit = false;
		}

		for(int i = 0; i < fieldData.unitBuffs.Length; i++) {
			foreach(FieldData.UnitState.BuffsInfo info in fieldData.unitBuffs[i].buffList) {
				buffInfo = fieldData.unitBuffs[ i ].buffList.Find(x => x.buffType == eBuffType.Decoy);
				if(buffInfo != null) {
					if(beforeBuffInfo != null && beforeBuffInfo.actionCounterNumber > buffInfo.actionCounterNumber) {
						continue;
					}
					if(IsTrgPlayerUnit && i < playerMaxCnt) {
						lastCoveringCharaIndex = i;
						beforeBuffInfo = buffInfo;
					}
					if(!IsTrgPlayerUnit && i >= playerMaxCnt) {
						lastCoveringCharaIndex = i;
						beforeBuffInfo = buffInfo;
					}
				}
				buffInfo = null;
			}
		}

		if(lastCoveringCharaIndex != -1 && !checkMultiTarget(lastCoveringCharaIndex, allTargetIndex)) {
			return lastCoveringCharaIndex;
		}
		return -1;
	}

	/// <summary>
	/// 引数のユニットの攻撃処理後の結果ターンを返す
	/// 現状は単純にダメージ = 攻撃力の計算を行っているだけ。
	/// 特殊演算で回復量を減らすデバフなどに対応できるようにしておく。
	/// </summary>
	/// <returns>ダメージ処理後の結果ターン</returns>
	/// <param name="inputAffect">処理を受ける被攻撃者情報</param>
	/// <param name="targetUnitIndex">被攻撃者のunitIndex</param>
	/// <param name="allTargetIndex">全員対象ではないスキルの対象のCharaIndex配列</param>
	private int CalcAffectedHp(TurnActionData.TurnAffectInfo.AffectData inputAffect, int targetUnitIndex, int[] allTargetIndex)
	{
		int hp = fieldData.unitHitpoint[targetUnitIndex];
		int totalHp = hp;
		switch (inputAffect.affectType) {
		case eAffectType.Damage:
		case eAffectType.lost:
			int coveringCharaIndex = GetDecoyBuffIndex(targetUnitIndex, allTargetIndex);
			int directDmgCharaIndex = targetUnitIndex;
			if(coveringCharaIndex != -1) {
				directDmgCharaIndex = coveringCharaIndex;
			}
			// The defense of the unit actually hit is subtracted: affectValue 50 against total
			// defense 20 does 30. A lost record keeps the full value.
			int damageValue = inputAffect.affectValue - GetTotalUnitParam(directDmgCharaIndex, eStatusArgumentType.defence);
			if(inputAffect.affectType == eAffectType.lost) {
				damageValue = inputAffect.affectValue;
			}

			if(0 < damageValue){
				if(turnHpAffects.attacks[ directDmgCharaIndex ] == -1) {
					turnHpAffects.attacks[ directDmgCharaIndex ] = 0;
				}
				turnHpAffects.attacks[ directDmgCharaIndex ] += damageValue;
				// When the holder is someone other than the target, the holder's HP is reduced and
				// clamped here, and the target's HP is returned unchanged.
				if(coveringCharaIndex == -1 || coveringCharaIndex == targetUnitIndex) {
					totalHp = hp - damageValue;
				} else {
					fieldData.unitHitpoint[ directDmgCharaIndex ] -= damageValue;
					limitUnitHitPointOverMinMax(directDmgCharaIndex);
				}			
			}else{
				// Damage of 0 or less does no harm but still marks the unit as attacked, with 0.
				if(turnHpAffects.attacks[ directDmgCharaIndex ] == -1){
					turnHpAffects.attacks[ directDmgCharaIndex ] = 0;
				}
			}
			break;
		case eAffectType.Heal:
			// A unit at 0 HP cannot be healed. A heal adds its full value, and the cap to max HP
			// comes later in limitUnitHitPointOverMinMax.
			if(hp == 0) { return hp; } // 死亡状態のユニットを復活させない仕様
			totalHp = hp + inputAffect.affectValue;
			if(turnHpAffects.heals[ targetUnitIndex ] == -1) {				
				turnHpAffects.heals[ targetUnitIndex ] = 0;
			}
			turnHpAffects.heals[ targetUnitIndex ] += inputAffect.affectValue;
			break;
		case eAffectType.None:
		default:
			break;
		}

		// Only a Damage or lost result can go negative here; it is floored at 0 before the caller
		// clamps it again.
		if(totalHp <= 0 ){
			totalHp = 0;
		}

		return totalHp;
	}

	/// <summary>
	/// ターン情報を作成
	/// </summary>
	private void CreateTurnAction(int unitIndex, int[] diceNum, int target, bool[] CLAPflag)
	{
		int actionNum = 0;
		int actionCountStorock;
		int index = 0;

		turnAction = new TurnActionData(allUnitCnt);
		currentTurnIndex = unitIndex;

		// 対象の陣営ごとにデータ作成処理
		if (unitIndex < playerMaxCnt) {
			// target is an enemy offset, so playerMaxCnt is added to make it a unit index.
			targetEnemyIndex = playerMaxCnt + target;

			// drataniaCount is 1 for a single die. When every die shows the same face it equals the
			// number of dice, and it multiplies every value computed for this turn.
			drataniaCount = 1;
			// ゾロ目ならフラグをON
			if(1 < diceNum.Length) {
				bool drataniaFlag = true;
				for(actionCountStorock = 1; actionCountStorock < diceNum.Length; actionCountStorock++) {
					if(diceNum[ 0 ] != diceNum[ actionCountStorock ]) {
						drataniaFlag = false;
						break;
					}
				}
				// For example, dice {4,4,4} give drataniaCount 3, while {4,4,2} give 1.
				drataniaCount = (drataniaFlag) ? diceNum.Length : 1;
			}

			for (actionCountStorock = 0; actionCountStorock < diceNum.Length; actionCountStorock++) {
				// Die faces start at 1, so face 3 reads diceStatus.numbers[2]. Every action of
				// that face is built with this die's own critical flag.
				int num = diceNum [actionCountStorock]- 1;
				actionNum += charaStatuses [unitIndex].diceStatus.numbers [num].actions.Length;
				for (index = 0; index < charaStatuses[unitIndex].diceStatus.numbers[num].actions.Length; index++){
					SetInputTurnActionData( charaStatuses[unitIndex].diceStatus.numbers [num].actions[index], CLAPflag[actionCountStorock], charaStatuses[unitIndex].diceStatus.numbers[num].actions);
				}
			}
		} else {
			drataniaCount = 1;
			// 現在の敵数が少ない場合平常行動では到達しないバトルアクションへの参照になり得るように除外を入れる
			int checkCondition = CheckConditionTrigger(unitIndex);
			// A triggered condition replaces the enemy's normal behaviour with that condition's
			// battleActions, none of them critical.
			if(checkCondition != -1) {
				int unitOffset = unitIndex - playerMaxCnt;
				for(actionCountStorock = 0; actionCountStorock < enemyStatuses[ unitOffset ].battleConditions[ checkCondition ].battleActions.Length; actionCountStorock++) {
					SetInputTurnActionData(enemyStatuses[ unitOffset ].battleConditions[ checkCondition ].battleActions[ actionCountStorock ],
											false,
											enemyStatuses[unitOffset].battleConditions[ checkCondition ].battleActions);
				}
			} else {
				// Without a condition the enemy makes one Target attack equal to its fieldData
				// attack stat, using Multiple 1.0, against a player chosen by
				// GetTargetPlayerUnitIndex.
				int damageValue = 0;
				TurnActionData.TurnAffectInfo.AffectData affectData = new TurnActionData.TurnAffectInfo.AffectData();
				affectData.affectType = eAffectType.Damage;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.Target);
				damageValue = fieldData.unitParams[ unitIndex ].attack;
				affectData.affectValue = CalcAffectValue(DungeonMultiData.ePointType.Multiple, damageValue, 1.0f ,1);
				// The fallback attack still multiplies by drataniaCount, which has been set to 1
				// above.
				turnAction.turnAffectInfo.affectDataList.Add(affectData);
			}
		}
	}	

	/// <summary>
	/// ターン情報を作成
	/// </summary>
	private void CreateSkillAffect(int charaNum, int skillNum)
	{
		// Skills always use drataniaCount 1 and no critical. currentTurnIndex and targetEnemyIndex
		// come from GetSkillAffect.
		turnAction = new TurnActionData(allUnitCnt);
		drataniaCount = 1;
		for(int i = 0; i < charaStatuses[ charaNum ].skills[ skillNum ].actions.Length; i++){
			SetInputTurnActionData(charaStatuses[ charaNum ].skills[ skillNum ].actions[ i ], false, charaStatuses[charaNum].skills[skillNum].actions);
		}
	}

	/// <summary>
	/// アクションメニューで記録を行う際の前に影響のあることを一通り処理する
	/// </summary>
	/// <param name="battleAction">アクションタイプ</param>
	/// <param name="argsCLAPflag">会心の一撃の判定フラグ</param>
	/// <param name="battleAct">ダメージの計算で使うバフのスキルアクション</param>
	private TurnActionData SetInputTurnActionData(DungeonMultiData.BattleAction battleAction, bool argsCLAPflag, DungeonMultiData.BattleAction[] battleAct)
	{
		// Returns null in every case; all results are written into turnAction.
		switch ((eActionType)battleAction.actionTypeId) {
		// 攻撃系の演出に関わる情報
		case eActionType.Attack:
		case eActionType.Heal:
		case eActionType.AttackAll:
		case eActionType.HealAll:
		case eActionType.SelfDestract:
		case eActionType.RecoveryPoison:
		case eActionType.RecoveryPalsy:
		case eActionType.RecoveryAll:
			SetInputTurnAffectInfo(battleAction, argsCLAPflag, battleAct);
			break;

		// 自身にバフをかける
		case eActionType.Defense:
		case eActionType.AttackUpSelf:
		case eActionType.DefenseUpSelf:
		case eActionType.HealUpSelf:
		case eActionType.AgilityUpSelf:
		case eActionType.HpUpSelf:
		case eActionType.Regeneration:
		case eActionType.DiceNumChange:
		case eActionType.ForceDratania:
		case eActionType.CreateDecoy:
			SetInputBuff(battleAction, currentTurnIndex, currentTurnIndex, argsCLAPflag);
			break;
		// パーティ全体にバフをかける
		case eActionType.AttackUpAll:
		case eActionType.DefenseUpAll:
		case eActionType.HealUpAll:
		case eActionType.AgilityUpAll:
		case eActionType.HpUpAll:
		case eActionType.ForceGaurd:
		case eActionType.DefenseAll:
			SetInputPartyBuff(battleAction, currentTurnIndex, argsCLAPflag);
			break;

		// 状態異常
		case eActionType.Poison:
		case eActionType.Palsy:
			// A player poisons or paralyzes the chosen enemy. An enemy picks a player with the
			// same weighted draw it uses for attacks.
			if(currentTurnIndex < playerMaxCnt) { // 毒・麻痺のターゲット仕様が変わり敵・味方の場合が違うように表現
				SetInputTargetBuff(battleAction, targetEnemyIndex, argsCLAPflag, currentTurnIndex);
			} else {
				SetInputTargetBuff(battleAction, GetTargetPlayerUnitIndex(), argsCLAPflag, currentTurnIndex);
			}
			break;
		// 未実装
		case eActionType.Avoid:
		case eActionType.Miss:
		case eActionType.PositionHeal:
		case eActionType.PositionAttackUp:
		case eActionType.PositionDefenseUp:
		case eActionType.PositionHealUp:
		case eActionType.PositionAgilitylUp:
		case eActionType.PositionHplUp:
		case eActionType.DiceControl:
			break;
		default:
			break;
		}
		return null;
	}

	/// <summary>
	/// 影響を記録する（回復・ダメージ処理）
	/// アクション（攻撃・回復・攻撃全回復など）
	/// </summary>
	/// <param name="battleAction">入力アクションタイプ</param>
	private void SetInputTurnAffectInfo(DungeonMultiData.BattleAction battleAction, bool argsCLAPflag, DungeonMultiData.BattleAction[] battleAct)
	{
		TurnActionData.TurnAffectInfo.AffectData affectData = new TurnActionData.TurnAffectInfo.AffectData();
		DungeonMultiData.ePointType pointType = battleAction.actionPointType;
		float actionPoint = battleAction.actionPoint;
		int baseValue = 0;
		int enchantValue = 0;
		int weakJob = 1;

		switch((eActionType)battleAction.actionTypeId) {
			case eActionType.Attack:
				affectData.affectType = eAffectType.Damage;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.Target);
				enchantValue = GetEnchantValue(affectData.affectType, currentTurnIndex, battleAct);
				// Base attack comes from charaStatuses or enemyStatuses rather than fieldData, and
				// GetEnchantValue adds buffs on top of it.
				if(CheckPlayerTurn) {
					baseValue = (charaStatuses[ currentTurnIndex ].attack) + enchantValue;
				} else {
					baseValue = (enemyStatuses[ currentTurnIndex - playerMaxCnt ].attack) + enchantValue; 
				}
				break;
			case eActionType.AttackAll:
				affectData.affectType = eAffectType.Damage;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.TargetAll);
				enchantValue = GetEnchantValue(affectData.affectType, currentTurnIndex, battleAct);
				if(CheckPlayerTurn) {
					baseValue = (charaStatuses[ currentTurnIndex ].attack) + enchantValue;
				} else {
					baseValue = (enemyStatuses[ currentTurnIndex - playerMaxCnt ].attack) + enchantValue; 
				}
				break;
			case eActionType.Heal:
				affectData.affectType = eAffectType.Heal;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.Self);
				enchantValue = GetEnchantValue(affectData.affectType, currentTurnIndex, battleAct);
				if(CheckPlayerTurn) {
					baseValue = (charaStatuses[ currentTurnIndex ].heal) + enchantValue;
				} else {
					baseValue = (enemyStatuses[ currentTurnIndex - playerMaxCnt ].heal) + enchantValue;
				}
				break;
			case eActionType.HealAll:
				affectData.affectType = eAffectType.Heal;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.SelfSideAll);
				enchantValue = GetEnchantValue(affectData.affectType, currentTurnIndex, battleAct);
				if(CheckPlayerTurn) {
					baseValue = (charaStatuses[ currentTurnIndex ].heal) + enchantValue;
				} else {
					baseValue = (enemyStatuses[ currentTurnIndex - playerMaxCnt ].heal) + enchantValue;
				}
				break;
			case eActionType.SelfDestract:
				// The Value point type means the attack computed below is not used: damage becomes
				// actionPoint times drataniaCount. It hits the actor first, then one opponent.
				pointType = DungeonMultiData.ePointType.Value;
				affectData.affectType = eAffectType.Damage;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.Suicide);
				affectData.affectOptionalActionType = (eActionType)battleAction.actionTypeId;
				enchantValue = GetEnchantValue(affectData.affectType, currentTurnIndex, battleAct);
				if(CheckPlayerTurn) {
					baseValue = (charaStatuses[ currentTurnIndex ].attack) + enchantValue;
				} else {
					baseValue = (enemyStatuses[ currentTurnIndex - playerMaxCnt ].attack) + enchantValue;
				}
				break;
			case eActionType.RecoveryPoison:
				// Recovery records carry a Value amount, but only affectOptionalActionType matters
				// when they are applied. RecoveryPoison targets only the actor, and the other two
				// the actor's whole side.
				affectData.affectType = eAffectType.Recovery;
				pointType = DungeonMultiData.ePointType.Value;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.Self);
				affectData.affectOptionalActionType = (eActionType)battleAction.actionTypeId;
				break;
			case eActionType.RecoveryPalsy:
			case eActionType.RecoveryAll:
				affectData.affectType = eAffectType.Recovery;
				pointType = DungeonMultiData.ePointType.Value;
				affectData.affectTargetIndex = SetInputActionTarget(eTargetType.SelfSideAll);
				affectData.affectOptionalActionType = (eActionType)battleAction.actionTypeId;
				break;
			default:
				Debug.LogWarning("BattleControl::SetTurnAffectInfo() invalid actionType=" + battleAction);
				break;
		}
		// Multiple with attack 40 plus enchant 10, actionPoint 1.2 and drataniaCount 1 gives 60; a
		// critical then scales that result.
		affectData.affectValue = CalcAffectValue(pointType, baseValue, actionPoint, weakJob);
		if(argsCLAPflag) {
			// A critical multiplies the final value after drataniaCount has already been applied, and
			// the result is floored.
			affectData.affectValue = Mathf.FloorToInt(affectData.affectValue * ConstantValue.BossPhase.CLAP_magnification);
		}
		turnAction.turnAffectInfo.affectDataList.Add(affectData);
	}

	/// <summary>
	/// 行動タイプに乗っているバフを確認
	/// </summary>
	/// <returns>バフの値合計値</returns>
	/// <param name="type">行動の種類</param>
	/// <param name="index">バフ状態を参照するキャラのIndex</param>
	/// <param name="battleAct">戦闘に関わるスキルのアクションリスト</param>
	private int GetEnchantValue(eAffectType type, int index, DungeonMultiData.BattleAction[] battleAct)
	{
		// Adds two parts. One is the AttackUp (for Damage) or HealUp (for Heal) entries already on
		// the unit. The other is the gain from AttackUp or HealUp actions in the same action list,
		// computed on the spot from fieldData stats. With attack 50 and an AttackUpSelf of
		// Multiple 1.2 in the list, the bonus is 10.
		int value = 0;
		int secondValue = 0; // スキルアクションによるバフを抽出する必要があったので追加
		List<eBuffType> buffIndex = new List<eBuffType>();
		switch (type) {
		case eAffectType.Damage:
			buffIndex.Add(eBuffType.AttackUp);
			for(int j = 0; j < battleAct.Length; j++) {
				switch((eActionType)battleAct[ j ].actionTypeId) {
				case eActionType.AttackUpAll:
				case eActionType.AttackUpSelf:
					secondValue += CalcBuffValue(fieldData.unitParams[ index ].attack, battleAct[ j ].actionPointType, battleAct[ j ].actionPoint);
					break;
				}
			}
			break;
		case eAffectType.Heal:
			buffIndex.Add(eBuffType.HealUp);
			for(int j = 0; j < battleAct.Length; j++) {
				switch((eActionType)battleAct[ j ].actionTypeId) {
				case eActionType.HealUpAll:
				case eActionType.HealUpSelf:
					secondValue += CalcBuffValue(fieldData.unitParams[ index ].heal, battleAct[ j ].actionPointType, battleAct[ j ].actionPoint);
					break;
				}
			}
			break;
		case eAffectType.None:
			break;
		default:
			Debug.LogWarning("BattleControl::GetEnchantValue() invalid eAffectType=" + type);
			break;
		}

		foreach (FieldData.UnitState.BuffsInfo buff in fieldData.unitBuffs[index].buffList)
		{
			if (buffIndex.Contains(buff.buffType)){
				switch(buff.buffType){
				case eBuffType.HealUp:
				case eBuffType.AttackUp:
					value += buff.buffValue;
					break;
				default:
					break;
				}
			}
		}
		value += secondValue;
		return value;

	}

	/// <summary>
	/// ターゲットにするユニットを抽選する。
	/// </summary>
	/// <returns>ターゲットにするユニットのインデックス</returns>
	private int GetTargetPlayerUnitIndex()
	{
		int targetUnitIndex = 0;
		int index = 0;
		float randomSeed = 0.0f;
		float positionRandomSeed = 0.0f;
		int targetPositionId = 0;
		int usePositionNum = 0;
		int backwardNum = 0;
		int middlewardNum = 0;
		int forwardNum = 0;
		int positionCount = 0;
		List<int> alivePlayerCharaNumList = new List<int>();

		// 存命の味方ユニットのプレイヤーindex番号をリストに格納する
		for (index = 0; index < playerMaxCnt; index++){
			// Any player slot with nonzero HP is treated as alive.
			if (fieldData.unitHitpoint[index] != 0)
			{
				usePositionNum ++;
				alivePlayerCharaNumList.Add (index);
			}
		}

		// ターゲット位置がいるかどうかの判定を行う。
		for (index = 0; index < usePositionNum; index++) {
			switch ((ConstantValue.BossPhase.BattlePositionID)charaStatuses[alivePlayerCharaNumList [index]].battlePositionId) {
			case ConstantValue.BossPhase.BattlePositionID.backward:
				backwardNum += 1;
				break;
			case ConstantValue.BossPhase.BattlePositionID.middleward:
				middlewardNum += 1;
				break;
			case ConstantValue.BossPhase.BattlePositionID.forward:
				forwardNum += 1;
				break;
			default:	
				forwardNum += 1;
				// Unknown position ids are counted as forward and written back as forward. The
				// write uses the chara index taken from the alive list.
				Debug.LogWarning ("GetTargetCharaNum::GetTargetCharaNum() positionID=" + charaStatuses [alivePlayerCharaNumList [index]].battlePositionId);
				charaStatuses [alivePlayerCharaNumList [index]].battlePositionId = (int)ConstantValue.BossPhase.BattlePositionID.forward;
				break;
			}
		}

		// 死んでいる所は加算を行わないようにする。後方10 中央30 前方60 の重みを加算する。
		positionRandomSeed = (backwardNum != 0) ? 10.0f : 0.0f;
		positionRandomSeed += (middlewardNum != 0) ? 30.0f : 0.0f;
		positionRandomSeed += (forwardNum != 0) ? 60.0f : 0.0f;

		// The float overload includes both ends, so with all rows occupied the draw falls between
		// 1 and 101.
		randomSeed = UnityEngine.Random.Range (1, positionRandomSeed + 1.0f);

		positionCount = (backwardNum != 0) ? 11 : 1;

		// With all rows occupied, a draw below 11 picks backward, 11 up to but not including 42
		// picks middle, and the rest picks forward. Without backward units positionCount is 1, so
		// middle covers 1 up to but not including 32 out of 1 to 91.
		if (backwardNum != 0 && positionCount > randomSeed) {
			targetPositionId = (int)ConstantValue.BossPhase.BattlePositionID.backward;
		} else if(middlewardNum != 0 && positionCount <= randomSeed && (positionCount + 30 + 1) > randomSeed) {
			targetPositionId = (int)ConstantValue.BossPhase.BattlePositionID.middleward;
		} else {
			targetPositionId = (int)ConstantValue.BossPhase.BattlePositionID.forward;
		}
		// 連想配列作成して抽選する
		List<int> targetCandidate = new List<int>();
		for (index = 0; index < usePositionNum; index++) {
			if(targetPositionId == charaStatuses[alivePlayerCharaNumList[ index ]].battlePositionId) {
				targetCandidate.Add(alivePlayerCharaNumList[ index ]);
			}
		}
		// Both arguments are integers, so the integer overload runs and excludes Count; the index
		// stays inside the candidate list.
		positionRandomSeed = UnityEngine.Random.Range (0, targetCandidate.Count);
		targetUnitIndex = targetCandidate [(int)positionRandomSeed];

		return targetUnitIndex;
	}	

	/// <summary>
	/// 状態バフを自身・味方全体に影響を記録する(バフ処理)
	/// </summary>
	private void SetInputBuff(DungeonMultiData.BattleAction battleAction, int unitIndex, int playingCharaIndex, bool argsCLAPflag)
	{
		TurnActionData.StatusInfo.UnitInfo.BuffData buffInfo = new TurnActionData.StatusInfo.UnitInfo.BuffData();
		int beforeValue = 0;

		// 死亡しているキャラにはバフを付与しない
		if ( 0 >= fieldData.unitHitpoint[ unitIndex ] ) {
			return;
		}

		switch((eActionType)battleAction.actionTypeId) {
		case eActionType.AttackUpSelf:
		case eActionType.AttackUpAll:
			buffInfo.buffType = eBuffType.AttackUp;
			break;
		case eActionType.DefenseUpSelf:
		case eActionType.DefenseUpAll:
		case eActionType.DefenseAll:
		case eActionType.Defense:
			buffInfo.buffType = eBuffType.DefenseUp;
			break;
		case eActionType.HealUpSelf:
		case eActionType.HealUpAll:
			buffInfo.buffType = eBuffType.HealUp;
			break;
		case eActionType.AgilityUpSelf:
		case eActionType.AgilityUpAll:
			buffInfo.buffType = eBuffType.AgilityUp;
			break;
		case eActionType.HpUpSelf:
		case eActionType.HpUpAll:
			buffInfo.buffType = eBuffType.HitpointUp;
			break;
		case eActionType.Regeneration:
			buffInfo.buffType = eBuffType.Regeneration;
			break;
		case eActionType.DiceNumChange:
			buffInfo.buffType = eBuffType.IncreaseDice;
			// The value becomes diceNumber, because Value point type ignores the base stat.
			battleAction.actionPoint = battleAction.diceNumber;
			battleAction.actionPointType = DungeonMultiData.ePointType.Value;
			break;
		case eActionType.ForceDratania:
			buffInfo.buffType = eBuffType.ForceDratania;
			break;
		case eActionType.ForceGaurd:
			buffInfo.buffType = eBuffType.ForceGaurd;
			break;
		case eActionType.CreateDecoy:
			buffInfo.buffType = eBuffType.Decoy;
			break;
		default:
			Debug.LogWarning("BattleControl::SetSelfBuff() invalid actionType=" + battleAction);
			break;
		}
		// Uses the caster's base stat for the action. ForceGaurd, ForceDratania, CreateDecoy and
		// DiceNumChange get -1, so only Value point type gives them a value that does not depend
		// on it. DefenseUpSelf with defense 30, Percent 20 and drataniaCount 1 gives 6.
		beforeValue = pickupCharaEnemyStatus(playingCharaIndex, (eActionType)battleAction.actionTypeId);
		buffInfo.buffValue = CalcBuffValue(beforeValue, battleAction.actionPointType, battleAction.actionPoint);

		// A critical multiplies the computed value and floors it.
		if(argsCLAPflag) {
			buffInfo.buffValue = Mathf.FloorToInt(buffInfo.buffValue * ConstantValue.BossPhase.CLAP_magnification);
		}

		if(buffInfo.buffType == eBuffType.Regeneration) {
			switch(battleAction.actionPointType) {
			case DungeonMultiData.ePointType.Multiple:
				battleAction.actionPoint += 1.0f;
				break;
			case DungeonMultiData.ePointType.Percent:
				battleAction.actionPoint += 100;
				break;
			default:
				break;
			}
		}
		buffInfo.stayTurn = battleAction.turnCount;
		buffInfo.buffRootCharaIndex = playingCharaIndex;

		bool hasRegeneration = false;
		// A second buff of the same type on the same unit within one turn adds its value to the
		// first entry, which keeps its stayTurn and caster.
		for (int i = 0; i < turnAction.buffStatusInfo.unitDataList[unitIndex].buffDataList.Count; i++) {
			if (buffInfo.buffType == turnAction.buffStatusInfo.unitDataList[unitIndex].buffDataList[i].buffType){
				turnAction.buffStatusInfo.unitDataList[unitIndex].buffDataList[i].buffValue += buffInfo.buffValue;
				hasRegeneration = true;
			}
		}
		if (!hasRegeneration) {
			turnAction.buffStatusInfo.unitDataList[unitIndex].buffDataList.Add(buffInfo);

		}
	}

	/// <summary>
	/// 素早さに対する会心―撃到高値を計算する。
	/// </summary>
	/// <returns>乱数との足掛け算の値</returns>
	/// <param name="argsAGI">素早さに乗っているバフを加算した値。</param>
	private float CalcAgiCritical(int argsAGI)
	{
		// Integer division, then an integer roll from 1 to 99; a roll at or below the quotient is
		// a critical. With a quotient of 12, rolls 1 to 12 succeed.
		int   calcAgi = argsAGI / ConstantValue.BossPhase.CLAP_AgilityDenominator;
		if (UnityEngine.Random.Range(1, 100) <= calcAgi){
			return ConstantValue.BossPhase.CLAP_magnification;
		}	
		return 1.0f;
	}

	/// <summary>
	/// 値が取得したかったデータと異なったら-1を返す。
	/// </summary>
	private int pickupCharaEnemyStatus(int index, eActionType eActionT)
	{
		// Regeneration is based on the heal stat, and HP buffs on hitpointMAX from the status
		// data, not on the current max in fieldData.
		if(index < playerMaxCnt) {
			switch(eActionT) {
				case eActionType.AttackUpSelf:
				case eActionType.AttackUpAll:
					return charaStatuses[ index ].attack;
				case eActionType.DefenseUpSelf:
				case eActionType.DefenseUpAll:
				case eActionType.DefenseAll:
				case eActionType.Defense:
					return charaStatuses[ index ].defense;
				case eActionType.HealUpSelf:
				case eActionType.HealUpAll:
					return charaStatuses[ index ].heal;
				case eActionType.AgilityUpSelf:
				case eActionType.AgilityUpAll:
					return charaStatuses[ index ].agility;
				case eActionType.HpUpSelf:
				case eActionType.HpUpAll:
					return charaStatuses[ index ].hitpointMAX;
				case eActionType.Regeneration:
					return charaStatuses[ index ].heal;
				default:
					break;
			}
		} else {
			int offset = index - playerMaxCnt;
			switch(eActionT) {
				case eActionType.AttackUpSelf:
				case eActionType.AttackUpAll:
					return enemyStatuses[ offset ].attack;
				case eActionType.DefenseUpSelf:
				case eActionType.DefenseUpAll:
				case eActionType.DefenseAll:
				case eActionType.Defense:
					return enemyStatuses[ offset ].defense;
				case eActionType.HealUpSelf:
				case eActionType.HealUpAll:
					return enemyStatuses[ offset ].heal;
				case eActionType.AgilityUpSelf:
				case eActionType.AgilityUpAll:
					return enemyStatuses[ offset ].agility;
				case eActionType.HpUpSelf:
				case eActionType.HpUpAll:
					return enemyStatuses[ offset ].hitpointMAX;
				case eActionType.Regeneration:
					return enemyStatuses[ offset ].heal;
				default:
					break;
			}			
		}
		return -1;
	}

	/// <summary>
	/// 全員に状態異常を影響を記録する（状態異常処理）
	/// </summary>
	private void SetInputPartyDebuff(DungeonMultiData.BattleAction battleAction, bool argsDiceFlag)
	{
		for(int i = 0; i < playerMaxCnt; i++) {
			SetInputTargetBuff(battleAction, i, argsDiceFlag, currentTurnIndex);
		}
	}

	/// <summary>
	/// 全キャラへのバフをかける処理
	/// </summary>
	/// <param name="battleAction">パラメータ受け渡し用構造体</param>
	/// <param name="argTargetIndex">ターンのIndex</param>
	/// <param name="argsDiceFlag">クリティカルヒットかの判定結果</param>
	private void SetInputPartyBuff(DungeonMultiData.BattleAction battleAction, int argTargetIndex, bool argsDiceFlag)
	{
		// argTargetIndex is the caster. Its side decides the recipients, and every recipient's
		// value is computed from the caster's stats.
		if(argTargetIndex < playerMaxCnt) {
			for(int i = 0; i < playerMaxCnt; i++) {
				SetInputBuff(battleAction, i, argTargetIndex, argsDiceFlag);
			}
		} else {
			for(int i = playerMaxCnt; i < allUnitCnt; i++) {
				SetInputBuff(battleAction, i, argTargetIndex, argsDiceFlag);
			}
		}
	}

	/// <summary>
	/// 単一のキャラにバフをかける処理
	/// </summary>
	/// <param name="battleAction">パラメータ受け渡し用構造体</param>
	/// <param name="targetIndex">バフ状態をユーザー配列からみた配列番号</param>
	/// <param name="argsCLAPflag">会心の一撃の判定フラグ</param>
	/// <param name="playingCharaIndex">ターンのIndex</param>
	private void SetInputTargetBuff(DungeonMultiData.BattleAction battleAction, int targetIndex, bool argsCLAPflag, int playingCharaIndex)
	{
		// Poison is based on the target's max HP: max 200 with Percent 10 and drataniaCount 1
		// gives 20 per tick. Paralysis keeps maxHP 0, so only the Value point type gives it a
		// nonzero value.
		TurnActionData.StatusInfo.UnitInfo.BuffData buffInfo = new TurnActionData.StatusInfo.UnitInfo.BuffData();
		int maxHP = 0;
		switch((eActionType)battleAction.actionTypeId) {
		case eActionType.Poison:
			buffInfo.buffType = eBuffType.Poison;
			maxHP = fieldData.unitParams[targetIndex].maxHitpoint;
			// Marked while the action is built; AffectFieldData later recreates turnBuffAffects.
			turnBuffAffects.buffs[targetIndex].Add(eBuffType.Poison);
			break;
		case eActionType.Palsy:
			buffInfo.buffType = eBuffType.Paralysis;
			turnBuffAffects.buffs[targetIndex].Add(eBuffType.Paralysis);
			break;
		default:
			Debug.LogWarning("BattleControl::SetTargetBuff() invalid actionType=" + battleAction);
			break;
		}
		buffInfo.buffValue = CalcBuffValue(maxHP, battleAction.actionPointType, battleAction.actionPoint);
		if(argsCLAPflag) {
			buffInfo.buffValue = Mathf.FloorToInt(buffInfo.buffValue * ConstantValue.BossPhase.CLAP_magnification);
		}
		buffInfo.stayTurn = battleAction.turnCount;
		buffInfo.buffRootCharaIndex = playingCharaIndex;
		// An earlier entry of the same type for this target in this turn is removed, so the newest
		// one replaces it.
		for(int i = 0; i < turnAction.debuffStatusInfo.unitDataList[ targetIndex ].buffDataList.Count; i++) {
			if(buffInfo.buffType == turnAction.debuffStatusInfo.unitDataList[ targetIndex ].buffDataList[ i ].buffType) {
				turnAction.debuffStatusInfo.unitDataList[ targetIndex ].buffDataList.RemoveAt(i);
			}
		}
		turnAction.debuffStatusInfo.unitDataList[ targetIndex ].buffDataList.Add(buffInfo);
	}

	/// <summary>
	/// 行動の対象キャラの影響度RawIDを確認
	/// </summary>
	/// <returns>参照配列</returns>
	/// <param name="type">アクションの対象種別</param>
	private int[] SetInputActionTarget(eTargetType type)
	{
		// Returns unit indexes. Which side counts as own and which as other depends on
		// CheckPlayerTurn. SelfSideAll and TargetAll include dead units, and RandomAll can pick
		// any unit on either side.
		int[] targetIndex;
		int index = 0;

		switch (type){
		case eTargetType.Self:
			targetIndex = new int[1];
			targetIndex[ 0 ] = currentTurnIndex;
			break;
		case eTargetType.SelfSideAll:
			if (CheckPlayerTurn) {
				targetIndex = new int[playerMaxCnt];
				for (index = 0; index < playerMaxCnt; index++) {
					targetIndex [index] = index;
				}
			} else {
				targetIndex = new int[ enemyCnt ];
				for (index = 0; index < enemyCnt; index++) {
					targetIndex [index] = playerMaxCnt + index;
				}
			}
			break;
		case eTargetType.Target:
			if (CheckPlayerTurn) {
				targetIndex = new int[1];
				targetIndex [ 0 ] = targetEnemyIndex;
			} else {
				targetIndex = new int[1];
				targetIndex [ 0 ] = GetTargetPlayerUnitIndex();
			}
			break;
		case eTargetType.TargetAll:
			if (CheckPlayerTurn) {
				targetIndex = new int[enemyCnt];
				for (index = 0; index < enemyCnt; index++) {
					targetIndex [index] = playerMaxCnt + index;
				}
			} else {
				targetIndex = new int[playerMaxCnt];
				for (index = 0; index < playerMaxCnt; index++) {
					targetIndex [index] = index;
				}
			}
			break;
		case eTargetType.RandomAll:
			targetIndex = new int[1];
			targetIndex [ 0 ] = UnityEngine.Random.Range (0, allUnitCnt);
			break;
		case eTargetType.Suicide:
			// The actor comes first and the opponent second; CalcAffectedHp applies the same
			// damage to both.
			targetIndex = new int[2];
			targetIndex [ 0 ] = currentTurnIndex;
			if (CheckPlayerTurn) {
				targetIndex [ 1 ] = targetEnemyIndex;
			} else {
				targetIndex [ 1 ] = GetTargetPlayerUnitIndex();
			}
			break;
		default:
			targetIndex = new int[0];
			break;
		}
		
		return targetIndex;
	}

	/// <summary>
	/// 攻撃の計算を行う
	/// </summary>
	/// <returns>算出された値</returns>
	/// <param name="pointType">影響度の計算方式</param>
	/// <param name="baseValue">行動者のステータス</param>
	/// <param name="actionPoint">ステータスに対する影響度</param>
	/// <param name="weakJob">補正値</param>
	private int CalcAffectValue(DungeonMultiData.ePointType pointType, int baseValue, float actionPoint, int weakJob)
	{
		// An unknown point type gives 0.
		int result = 0;
		switch(pointType) {
			case DungeonMultiData.ePointType.Multiple:
				// For example, attack 40 with actionPoint 1.5 on a triple dratania (drataniaCount 3) gives
				// 180. weakJob is not applied in the Multiple branch.
				result = Mathf.RoundToInt(baseValue * actionPoint * drataniaCount);
				break;
			case DungeonMultiData.ePointType.Percent:
				// For example, base 80 with 25 percent and drataniaCount 2 gives
				// RoundToInt(80*25*0.01*1*2) = 40.
				result = Mathf.RoundToInt((baseValue * actionPoint * 0.01f) * weakJob * drataniaCount);
				break;
			case DungeonMultiData.ePointType.Value:
				// Value uses actionPoint alone, scaled by weakJob and drataniaCount: 15 with
				// drataniaCount 2 gives 30.
				result = Mathf.RoundToInt(actionPoint * weakJob * drataniaCount);
				break;
			default:
				break;
		}
		return result;
	}

	/// <summary>
	/// 敵ユニットの条件分岐を満たしているものがあるかどうか
	/// </summary>
	/// <returns>真ならそのインデックスを返す、偽なら'-1'を返す</returns>
	/// <param name="unitIndex">調べるユニットのインデックス</param>
	private int CheckConditionTrigger(int unitIndex)
	{
		int unitOffset = unitIndex - playerMaxCnt;
		if(enemyStatuses[ unitOffset ].battleConditions == null) {
			return -1;
		}

		List<int> checkCondition = new List<int>();
		for(int i = 0; i < enemyStatuses[ unitOffset ].battleConditions.Length; i++) {
			switch((eConditionType)enemyStatuses[ unitOffset ].battleConditions[i].conditionType) {
			case eConditionType.BossHp:
				// HP as a percentage: 30 of 120 is 25.0, which meets a conditionRate of 25 or
				// more. A condition also matches when HP is at or below its conditionValue.
				float hitpointRate = (float)fieldData.unitHitpoint[ unitIndex ] / (float)fieldData.unitParams[ unitIndex ].maxHitpoint * 100.0f;
				if(hitpointRate <= enemyStatuses[ unitOffset ].battleConditions[ i ].conditionRate) {
					checkCondition.Add(i);
				} else if(fieldData.unitHitpoint[ unitIndex ] <= enemyStatuses[ unitOffset ].battleConditions[ i ].conditionValue) {
					checkCondition.Add(i);
				} else {
					// 閾値を下回っていない場合は早期リターン（明示的に書いているので単なるelseでもでもOK）
				}
				break;
			case eConditionType.PartyHp:
				break;
			default:
				break;
			}
		}

		// A rate-based match with the lowest rate wins, and later ones win ties. A value-only
		// match (rate 0) wins when its value is at or below the current minimum, which starts at
		// 100 and only rate matches lower. Rate 50 matched, then value 40 matched, selects the
		// value condition.
		int min = 100;
		int calcIndex = -1;
		foreach(int index in checkCondition) {
			if(enemyStatuses[ unitOffset ].battleConditions[ index ].conditionRate != 0) {
				if(min >= enemyStatuses[ unitOffset ].battleConditions[ index ].conditionRate) {
					calcIndex = index;
					min = enemyStatuses[ unitOffset ].battleConditions[ index ].conditionRate;
				}
			} else if(enemyStatuses[ unitOffset ].battleConditions[ index ].conditionValue != 0 &&
							min >= enemyStatuses[ unitOffset ].battleConditions[ index ].conditionValue) {
				calcIndex = index;
			}
		}

		return calcIndex;
	}

	/// <summary>
	/// 影響度を権利する
	/// </summary>
	/// <returns>算出された値</returns>
	/// <param name="baseValue">支援者のステータス</param>
	/// <param name="pointType">影響度の計算方式</param>
	/// <param name="point">ステータスに対する影響度</param>
	private int CalcBuffValue(int baseValue, DungeonMultiData.ePointType pointType, float point)
	{
		// None and unknown point types give 0.
		int result = 0;
		switch(pointType) {
			case DungeonMultiData.ePointType.None:
				break;
			case DungeonMultiData.ePointType.Multiple:
				// Multiple stores only the gain above the base. For example, base 50 with point
				// 1.2 and drataniaCount 1 gives RoundToInt(50*0.2) = 10.
				result = Mathf.RoundToInt(baseValue * (point - 1.0f) * drataniaCount);
				break;
			case DungeonMultiData.ePointType.Percent:
				// Base 40 with point 25 and drataniaCount 2 gives 20.
				result = Mathf.RoundToInt(baseValue * point * 0.01f * drataniaCount);
				break;
			case DungeonMultiData.ePointType.Value:
				// Value ignores drataniaCount, unlike the Multiple and Percent branches.
				result = Mathf.RoundToInt(point);
				break;
		}
		return result;
	}

	/// <summary>
	/// バフ状態判定（毒と結婚以外は正の効果を認識する）
	/// </summary>
	/// <returns><c>true</c>プレイヤーに有益な効果なら<c>true</c></returns>
	/// <param name="buffType">行動種類</param>
	private bool CheckPositiveState(eBuffType buffType)
	{
		// Values 0 through 14, including None, count as positive.
		if((int)buffType < (int)eBuffType.PositiveBorderIndex) {
			return true;
		}
		return false;
	}
}
