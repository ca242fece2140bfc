/*
 * Holds the fixed values read across the game. These include PlayerPrefs key names, server and web
 * view base addresses with page paths, display size, currency and stat caps, party and battle
 * limits, multiplayer ID tables, shop age bands and tutorial guide keys. Everything is static
 * readonly or const, grouped into nested static classes by area, along with a few enums. Static
 * readonly fields are set by each nested class's static initializer on first use, so
 * Common.CacheResourceListFilePath is built from Application.temporaryCachePath at that moment.
 */
using System;
using UnityEngine;

public static class ConstantValue
{
	public static readonly int commonCharacterParamNum = 5;	//キャラの能力の数

	// AbilitiesDataContainer.cs - GetCommonInfo
	public enum enAbilitiesRounds
	{
		/// <summary>
		/// The explicit 1 makes the following members 2 through 9 in order, from Base1 = 2 to
		/// Mastery = 9. Inserting or reordering a member shifts every later value.
		/// </summary>
		Skill1 = 1,		//スキル１
		Base1,			//素材１
		Base2,			//素材２
		Evolution,		//進化
		Conversion,		//変換
		Skill2,			//スキル２
		After1,			//進化後１
		After2,			//進化後２
		Mastery,		//熟練度
	};

	// ポテンシャルレベル
	public enum potentialLevel
	{
		/// <summary>
		/// E to S map to 1 through 6, so comparing the numbers orders levels from E, the lowest, to
		/// S, the highest.
		/// </summary>
		LevelE = 1,
		LevelD = 2,
		LevelC = 3,
		LevelB = 4,
		LevelA = 5,
		LevelS = 6,
	}

	/// <summary>
	/// 共通
	/// </summary>
	public static class Common
	{
		public static readonly string basicId = "YOUR_BASIC_AUTH_ID";
		public static readonly string basicPass = "YOUR_BASIC_AUTH_PASSWORD";

		/// <summary>
		/// Portrait reference size of 1080 by 1920.
		/// </summary>
		public static readonly float DispWidth = 1080f;
		public static readonly float DispHeight = 1920f;

		public static readonly float KeyHoldTime = 0.4f;

		public static readonly float timeOut = 20;

		//PlayerPres
		public static readonly string KeyTutorial = "Tutorial";
		/// <summary>
		/// These strings are the names under which values sit in PlayerPrefs on the device.
		/// Changing one leaves previously saved values unreachable under the new name.
		/// </summary>
		public static readonly string KeyTutorialQuest = "TutorialQuest";
		public static readonly string KeyUID = "uid";
		public static readonly string KeyBGM = "BGMSetting";
		public static readonly string KeySE = "SESetting";
		public static readonly string keyVibrate = "VibrateSetting";
		public static readonly string KeySkill = "SkillSetting";
		public static readonly string KeyEffect = "EffectSetting";
		public static readonly string KeyBGMVolume = "BGMVolumeSetting";
		public static readonly string KeySEVolume = "SEVolumeSetting";
		public static readonly string KeyVoiceVolume = "VoiceVolumeSetting";
		public static readonly string TakeOverFlg = "TakeOver";
		public static readonly string KeyTitleTerms = "KeyTitleTerms";

		/// <summary>
		/// The Unix epoch in UTC; adding a count of seconds to it yields a UTC DateTime.
		/// </summary>
		public static readonly DateTime UTCDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static readonly string KeyDownloadTipsStartIndex = "DownloadTipsStartIndex";

		/// <summary>
		/// Evaluated once, when Common is first initialized, by appending a forward-slash path to
		/// Application.temporaryCachePath.
		/// </summary>
		public static readonly string CacheResourceListFilePath = Application.temporaryCachePath + "/DeployedResourceList";
	}
	/// <summary>
	/// サーバ接続
	/// </summary>
	public static class ServerUrl
	{
		public static readonly string ProductURL = "https://api.game.example/";
		public static readonly string StagingURL = "https://api-staging.game.example/";
		public static readonly string TestURL = "https://api-test.game.example/";
		public static readonly string DevURL = "https://api.dev2.game.example/";
		public static readonly string PreJudgeURL = "https://api-pre.game.example/";
	}

	/// <summary>
	/// WebViewパス
	/// </summary>
	public static class WebUrl
	{
		public static readonly string ProductURL = "https://webview.game.example/";
		public static readonly string StagingURL = "https://webview-staging.game.example/";
		public static readonly string TestURL = "https://webview-test.game.example/";
		public static readonly string DevURL = "https://webview.dev2.game.example/";
		public static readonly string PreJudgeURL = "https://webview-pre.game.example/";
		/// <summary>
		/// Paths carry no leading slash because each base address above already ends with one.
		/// </summary>
		public static readonly string InfoPath = "notice";
		public static readonly string CreditPath = "credit";
		public static readonly string PaymentLowPath = "info/asf";
		public static readonly string TermsPath = "info/tos";
		public static readonly string TransactionsLawPath = "info/asct";
		public static readonly string PrivacyPolicyPath = "info/pp";
	}

	public static class User
	{
		/// <summary>
		/// 999,999,999 stays below int.MaxValue (2,147,483,647), so the cap itself fits an int.
		/// </summary>
		public static readonly int maxCoin = 999999999;
		public static readonly int maxSapphire = 99999;     //最大所持数
	}
	/// <summary>
	/// クエスト
	/// </summary>
	public static class Quest
	{

		public static readonly int PlayerMaxNum = 4;    //盤面上に表示できる最大プレイヤー数
		public static readonly int maxMemberNum = 3;    //パーティーメンバーの最大数
		public static readonly int WorldMax = 6;		//ワールドの数
		public static readonly int DungeonMax = 6;      //ダンジョンの数
		public static readonly int StageMax = 8;        //ステージの数
		public static readonly int hardStageAddNum = 4;

		/// <summary>修練場でのみ使用。全員のキャラクター情報を作成する際に、</summary>
		/// <summary>誰がどのキャラクターを使用するのかを定義する二重配列</summary>
		/// <example>[1][-]-[-]-[-]</example>
		/// <example>[1][-]-[-]-[-]</example>
		/// <example>[1][-]-[-]-[-]</example>
		/// <example>[1][-]-[-]-[-]</example>
		public static readonly int[][] playerCharaOrder = {
			new int[] { 0, 1, 2, 3 },
			new int[] { 0, 2, 1, 3 },
			new int[] { 0, 3, 1, 2 },
			new int[] { 0, 1, 2, 3 },
		};

	}

	/// <summary>
	/// パーティー
	/// </summary>
	public static class Party
	{

		public static readonly int sellCharaMaxNum = 20;  //売却できるキャラの最大数
		public static readonly int sellItemMaxNum = 5;    //売却できるアイテムの最大数

		public static readonly int deckCharaMaxNum = 3;   //パーティに編成できるキャラ数
		public static readonly int diceStrengtheningMaxNum = 10;		//ダイス強化可能数
		public static readonly int diceLevelMaxNum = 30;			//ダイスレベル最大値

		public static readonly int columnNum = 4;             //キャラ選択列数

		/// <summary>
		/// Scale vectors keep z at 1, so only width and height shrink.
		/// </summary>
		public static readonly Vector3 centerCharaSize = new Vector3(0.7f, 0.7f, 1);//中央ｷｬﾗｻｲｽﾞ
		public static readonly Vector3 sideCharaSize = new Vector3(0.5f, 0.5f, 1);//外側ｷｬﾗｻｲｽﾞ
		public static readonly float maxScale = 0.85f; //要素の最大スケール
		public static readonly float minScale = 0.3f;//要素の最小スケール
		public static readonly float maxColor = 1f;//要素の最大色
		public static readonly float minColor = 0.3f;//要素の最小色

	}
	/// <summary>
	/// キャラ特性
	/// </summary>
	public static class CharaState
	{
		//長押し時間
		public static readonly float holdTime = 0f;
		//スキルスロット
		public static readonly int SkillsNum = 3;

		//基礎能力値
		public static readonly int hitpointLimit = 30000;
		/// <summary>
		/// Each of these four caps is 7500, a quarter of the 30000 hit point cap.
		/// </summary>
		public static readonly int attackLimit = 7500;
		public static readonly int defenceLimit = 7500;
		public static readonly int healLimit = 7500;
		public static readonly int agilityLimit = 7500;
	}
	/// <summary>
	/// Photon
	/// </summary>
	public static class Photon
	{
		/// <summary>
		/// Booleans represented as the strings "0" and "1".
		/// </summary>
		public static readonly string strFalse = "0";
		public static readonly string strTrue = "1";
		public static readonly float forcedUpdateTime = 5;                 //プレイヤー位置情報の強制更新間隔

		//各マルチ人数のプレイヤーID。配列の添え字は0:一人、1:二人(true)/三人(false)、2二人(false)三人(true)/四人
		public static readonly int[][] idOrder = {
			new[] { 0, 0, 0, 0 },
			new[] { 0, 1, 0, 1 },   //二人
			new[] { 0, 1, 2, 0 },   //三人
			new[] { 0, 1, 2, 3 },   //四人
		};
	}
	/// <summary>
	/// 発動フェーズ
	/// </summary>
	public static class ReleasePhase
	{
		//強制終了時間
		public static readonly float Timer = 90;

	}
	/// <summary>
	/// ボスフェーズ
	/// </summary>
	public static class BossPhase
	{
		public static readonly int EnemyMaxNum = 3;        //最大敗北回数
		public static readonly float resultShiftTime = 5;	//リザルトまでの待機時間
		/// <summary>
		/// targetAll, AllDone and PermanenceBuff share -1 because no valid index or turn count is
		/// negative, so -1 can't collide with a real target or duration.
		/// </summary>
		public static readonly int targetAll = -1;            //全体指定のタグ 対象の添え字だと持たないので-1
		public static readonly int AllDone = -1;        //ダイス全消しステータス
		public static readonly int PermanenceBuff = -1;    //永続デバフ 消すターン数を-1に
		public static readonly int CharaBuffMax = 6;          //キャラバフマックス
		public static readonly int EnemyBuffMax = 7;          // エネミーバフマックス

		public static readonly int battlePositionKind = 3;       //キャラ先滝ポジション種類
		public static readonly int ThrowingDiceMax =  7;        //投げられるダイス上限

		public static readonly int CLAP_AgilityDenominator = 100;	//クラップの追加アビリティの素早さの分母
		public static readonly float CLAP_magnification = 1.2f;		//クラップの追加アビリティの補正.

		public static readonly int CountinueSapphireCnt = 3;		//コンティニュー時に消費するサファイア数

		/// <summary>
		/// Positions are numbered 1 to 3 from nearest the boss to farthest, in the same member
		/// order as BattlePositionRate.
		/// </summary>
		public enum BattlePositionID : int //キャラクタの隊列場所
		{
			forward = 1,           //ボスの最も近い場所1人目
			middleward = 2,                   //ボスから2番目に近い場所2人目
			backward = 3,           //最も離れた場所3人目
		}
		/// <summary>
		/// The rates 60, 30 and 10 add up to 100 and shrink with distance from the boss. The first
		/// member is spelled forword here but forward in BattlePositionID, so the two enums share
		/// only middleward and backward by name.
		/// </summary>
		public enum BattlePositionRate : int //キャラクタの隊列場所に対応する補正値
		{
			forword = 60,          //ボスの最も近い場所補正
			middleward = 30,                   //ボスから2番目に近い場所補正
			backward = 10,          //最も離れた場所補正
		}
	}

    public static class Menu
    {
        //最新情報URL
        public static readonly string latestInfomationURL = "https://app.game.example/sp/";
        //ゲームの遊び方
        public static readonly string helpURL = "https://www.google.co.jp/";
        //利用規約
        public static readonly string termsOfServiceURL = "https://www.google.co.jp/";
        //クレジット
        public static readonly string creditURL = "https://www.google.co.jp/";
        public static class Option
        {
            /// <summary>
            /// Stored as ints in PlayerPrefs; ClientPrefs.OptionKey writes ON as the default for
            /// each toggle it exposes.
            /// </summary>
            public static readonly int OFF = 0;
            public static readonly int ON = 1;
        }

        public static class Volume
        {
            /// <summary>
            /// ClientPrefs.SetVolume clamps to these bounds. Default equals Max, so volumes start
            /// at full.
            /// </summary>
            public static readonly float Min = 0.0f;
            public static readonly float Max = 1.0f;
            public static readonly float Default = 1.0f;
        }
    }
    public static class Shop
    {
        public enum BuyLimitType
        {
            None = 0,
            Over20 = 1,
            Under20 = 2,
            Under16 = 3
        }
        /// <summary>
        /// Member names match BuyLimitType but the values don't: Under16 is 3 there and 5000 here.
        /// Converting between the two enums must therefore go by name, not by casting the number.
        /// </summary>
        public enum BuyLimitMoney
        {
            None = 0,
            Under16 = 5000,
            Under20 = 20000,
            Over20 = 99999
        }

		//ディスプレイ上のラベルへアップデートイベント時に表示させるキー
		public static readonly string PriceCoin = "PriceCoin";
		public static readonly string PriceSapphire = "PriceSapphire";
		public static readonly string PriceMoney = "PriceMoney";

	}

	/// <summary>
	/// チュートリアルガイド
	/// </summary>
	public static class TutorialGuide
	{
		/// <summary>
		/// These are const rather than static readonly, so the strings are copied into the code
		/// that uses them at compile time, and changing one requires recompiling that code. This
		/// class is a different type from ClientPrefs.TutorialGuide, whose IsUnread and SetRead
		/// take key names.
		/// </summary>
		public const string Home = "TutorialGuideHome";
		public const string Party = "TutorialGuideParty";
		public const string Deck = "TutorialGuideDeck";
		public const string AbilityBoard = "TutorialGuideAbilityBoard";
		public const string Quest = "TutorialGuideQuest";
		public const string Multi = "TutorialGuideMulti";
		public const string Trophy = "TutorialGuideTrophy";
		public const string Shop = "TutorialGuideShop";
		public const string Friend = "TutorialGuideFriend";
	}

}
