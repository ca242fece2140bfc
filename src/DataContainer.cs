/*
 * Keeps one persistent MonoBehaviour that owns every screen's shared data holder, reached through
 * SingletonMonoBehaviour<DataContainer>.Instance. Awake keeps only the instance that Instance
 * returns, marks it to survive scene loads and calls Init, which builds fresh holders and then
 * restores the user ID from ClientPrefs. Holders reach each other through this singleton, as
 * CharaStatusData does in its constructor.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DataContainer : SingletonMonoBehaviour<DataContainer>
{
	public UserData						userData;						//ユーザーデータ.
	public MenuData						menuData;						// メニュー
	public QuestStartData				questStartData;					//クエスト出発画面で使用するデータ
	public TutorialQuestStartData tutorialQuestStartData;
	public QuestData					questData;						//クエストデータ
	public QuestProgressData			questProgressData;				//進行情報
	public DungeonMultiData				dungeonMultiData;				//コロシアムのデータ.
	public ResultData					resultData;						//リザルト情報
	public HelperData					helperData;						//ヘルパーのデータ.
	public DeckData						deckData;						//デッキ情報
	public DiceListData					diceListData;					//ダイス情報受け渡し用
	public CharaInfoData				charaInfoData;					//キャラ一覧(図鑑)
	public CharaDetailData				charaDetailData;				//キャラの詳細
	public CharaListData				charaListData;					//キャラ一覧
	public CharaStatusData				charaStatusData;				//キャラのステータス
	public AbilityboardData				abilityboardData;				//アビボ共通パラメータ
	public AbilityBoardTransitionData   abilityBoardTransitionData;
	public GachaData					gachaData;						//ガチャデータ(押したガチャの種類、残りポイントなど)
	public GachaInfoData				gachaInfoData;					//ガチャ結果
	public GachaTransitionData			gachaTransitionData;			//各アニメーションのステート
	public FriendData					friendData;						//フレンド情報
	public ItemListData					itemListData;					//アイテム情報
	public ShopData						shopData;						//ショップ情報
	public WindowUpdateData				windowUpdateData;				//ウィンドウ情報
	public DailyBonusData				dailyBonusData;					//ログインボーナスの情報
	public SpecialDailyBonusData		specialDailyBonusData;			//クエストによるログインボーナスの情報
	public MateStatusData				mateStatusData;					//ゾロ目、TV等で活躍するキャラデータ
	/// <summary>
	/// Init does not create this callback; it stays null until other code assigns it.
	/// </summary>
	public UnityAction					SortUpdateAction;
	public ListWindowData				listWindowData;					//リスト系window用ウインドウ情報
	public PresentBoxData				presentBoxData;					//プレゼントボックス
	public AchievementListData			achievementListData;			//アチーブメント情報
	public BadgeData					badgeData;						//バッジ制
	public HelpListData					helpListData;					//ヘルプ情報
	public EventQuestListData			eventQuestListData;				//期間限定クエスト
	public MaintenanceData				maintenanceData;				//メンテナンス情報

	/// <summary>
	/// Any other copy destroys its whole GameObject and returns before Init, so the existing
	/// holders are not replaced.
	/// </summary>
	private void Awake()
	{
		// インスタンスがアプリに一個であるかどうかチェック.
		if (this != SingletonMonoBehaviour<DataContainer>.Instance)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		Init();
	}

	/// <summary>
	/// Copies the stored uid into userData only when ClientPrefs' CheckUID returns true; otherwise
	/// Uid keeps what the new UserData set. It reads userData, so it must run after Init creates
	/// it.
	/// </summary>
	private void CheckUid()
	{
		if (SingletonMonoBehaviour<ClientPrefs>.Instance.userDataKey.CheckUID()) {
			this.userData.Uid = SingletonMonoBehaviour<ClientPrefs>.Instance.userDataKey.uid;
		}
	}

	/// <summary>
	/// Replaces every holder with a new instance, so calling it again discards all in-memory data;
	/// PlayerPrefs-backed values such as the badge times and the last deck number are reloaded by
	/// the constructors.
	/// </summary>
	public void Init ()
	{
		Debug.Log("DataContainer::Init()");
		this.userData          = new UserData();
		this.menuData          = new MenuData();
		this.questStartData    = new QuestStartData();
		this.questData         = new QuestData();
		this.questData.RegistPlayerPrefs();
		this.questProgressData = new QuestProgressData();
		this.dungeonMultiData = new DungeonMultiData();
		this.resultData        = new ResultData();
		this.helperData        = new HelperData();
		this.deckData          = new DeckData();
		this.diceListData      = new DiceListData();
		this.charaInfoData     = new CharaInfoData();
		this.charaDetailData   = new CharaDetailData();
		this.charaListData     = new CharaListData();
		// CharaStatusData caches Instance in its constructor; this works because Awake only
		// reaches Init once Instance is this object.
		this.charaStatusData   = new CharaStatusData();
		this.abilityboardData  = new AbilityboardData();
		this.abilityBoardTransitionData = new AbilityBoardTransitionData();
		this.gachaData         = new GachaData();
		this.gachaInfoData     = new GachaInfoData();
		this.gachaTransitionData      = new GachaTransitionData();
		this.friendData        = new FriendData();
		this.itemListData      = new ItemListData();
		this.shopData          = new ShopData ();
		this.windowUpdateData  = new WindowUpdateData();
		this.specialDailyBonusData = new SpecialDailyBonusData();
		this.dailyBonusData    = new DailyBonusData();
		this.mateStatusData    = new MateStatusData();
		this.listWindowData    = new ListWindowData();
		this.presentBoxData    = new PresentBoxData();
		this.achievementListData = new AchievementListData();
		this.tutorialQuestStartData = new TutorialQuestStartData();
		this.badgeData         = new BadgeData();
		this.helpListData      = new HelpListData();
		this.eventQuestListData = new EventQuestListData();
		this.maintenanceData      = new MaintenanceData();

		// Runs last because it writes into the freshly created userData.
		this.CheckUid();
	}
}
