using ExitGames.Client.Photon;

/// <summary>
/// extStatus 中のイベント：モード：
/// </summary>
public enum eDeckType{
    /// <summary>
    /// Primary is 0, so an unset deck type reads as Primary.
    /// </summary>
    Primary,
    Secondary
}

/// <summary>
/// extStatus 中のイベント：リスト画面の種類。
/// </summary>
public enum eListType {
    /// <summary>
    /// None is 0 and the later members have no fixed numbers, so add new ones at the end.
    /// </summary>
    None,           //なにもない
    helper,         //ヘルパーセレクト
    chara,          //キャラ選択
    item,           //アイテム選択
    dice,           //ダイス選択
    friend,         //ユーザー選択
    friendApproval, //ユーザー承認
};

/// <summary>
/// extStatus 中のイベント：次の画面
/// </summary>
public enum eTransitionSource {
    /// <summary>
    /// Implicit values: Deck is 1 and ListWindow 19. Adding a member in the middle shifts every
    /// later number.
    /// </summary>
    None,                               //なし
    Deck,                               //カード一覧
    DiceList,                           //ダイス一覧
    Quest,                              //クエスト選択　シングルボタン
    MultiQuest,                         //クエスト選択　マルチボタン
    HelperSelect,                       //ヘルパー選択
    SinglePlayStandby,                  //シングルクエスト挑戦待機
    MultiPlayStandby,                   //マルチクエスト挑戦待機
    MultiPlaySelectDeck,                //マルチクエスト挑戦待機　デッキ選択
    MultiQuestAccept,                   //マルチクエスト受注
    MultipleCharaSelect,                //キャラ選択　（複数枠）
    CharaStatus,                        //キャラステータス
    Party,                              //パーティ画面
    AbilityBoard,                       //アビリティボード画面
    ChangeDice,                         //ダイス変更画面
    StrengtheningSelect,                //強化選択
    SingleCharaSelect,                  //キャラ選択（単体）
    RandomMatching,                     //ランダムマッチ
    FriendSearching,                    //フレンド検索
    ListWindow                          //リストウィンドウ
};

/// <summary>
/// extStatus 中のイベント：ウィンドウの基本タイプ。
/// </summary>
public enum eBaseType {
    /// <summary>
    /// The default is None, so a window with no base type set reads as None.
    /// </summary>
    None,                               //なし
    list,                               //リストウィンドウ
    Strengthening,                      //強化選択
    Sell,                               //売却
    SingleDeckCharaSelect,              //シングルデッキ＿キャラ選択
    MultipleDeckCharaSelect,            //デッキ＿キャラ選択
    DiceSelect,                         //ダイス選択
    UseFriendCharaSelect,               //フレンドキャラ選択
    ItemUseCharaSelect,                 //アイテム適用キャラ選択
}

/// <summary>
/// extStatus 中のイベント：移動方向
/// </summary>
public enum deckMoveDirrection
{
    /// <summary>
    /// NONE is the default and means no move.
    /// </summary>
    NONE,
    RIGHT,
    LEFT
};

/// <summary>
/// 画面遷移の方法
/// </summary>
public enum TransitionMode
{
    /// <summary>
    /// Transition is 0, so an unset mode is a plain transition.
    /// </summary>
    Transition,                         //遷移
    OpenPopup,                          //ポップアップを開く
    TransitionPopup,                    //ポップアップ遷移
    ClosePopupAndTransition,            //ポップアップを閉じて遷移
    ClosePopup                          //ポップアップを閉じる
}

public enum ePauseActionType
{
    None,
    suspend,            // 受け取り＿休止
    resume              // 受け取り＿再開
}

public enum userOperationType
{
    /// <summary>
    /// Explicit numbers 0 to 7; keep them fixed when adding states.
    /// </summary>
    playerTurn             = 0,    // プレイヤー操作状態
    otherPlayerTurn        = 1,    // 他プレイヤー操作状態
    enemyTurn              = 2,    // 敵キャラ操作状態
    playerLose             = 3,    // プレイヤー敗北状態
    bossPhaseFinished      = 4,    // 現在のロールのフェイズ終了時の状態
    tutorialOperationOnce  = 5,    // チュートリアル移動ダイス選択状態
    tutorialOperationUnLock= 6,    // チュートリアル移動ダイス選択状態
    userOperationStop      = 7,    // ネットワーク切断等のために操作を許可しない
}

/// <summary>
/// 課金データ元
/// </summary>
public enum ePurchaseType
{
    /// <summary>
    /// None, 0, marks no purchase source.
    /// </summary>
    None,
    Sapphire,       // サファイア購入データ
    Coin,           // コイン購入データ
    Dice,           // ダイス購入データ
    Extension       // 拡張購入データ
};

/// <summary>
/// extStatus 中のイベント：クエストタイプ。選択時のボタン別用
/// </summary>
[System.SerializableAttribute]
public enum eQuestType {     // クエストタイプ：
    /// <summary>
    /// Serializable, so Unity stores it by number; reordering changes the meaning of saved values.
    /// </summary>
    None,       // データなし
    single,     // シングルクエスト：
    multi       // マルチクエスト：
};

/// <summary>
/// extStatus 中のイベント：クエストタイプ。選択時のボタン別用
/// </summary>
[System.SerializableAttribute]
public enum eQuestTopButton
{     // クエストタイプ：
    /// <summary>
    /// The same rule applies: reordering changes what stored values mean.
    /// </summary>
    None,           // データなし
    singleButton,   // シングルクエスト：
    multiButton     // マルチクエスト：
};

/// <summary>
/// extStatus 中のイベント：表示するデッキの種類。ゲーム内でのもの。
/// </summary>
public enum eShowDeckType {     // 表示するデッキの種類。ゲーム内でのもの。
    None,       // 未設定
    single,     // シングルプレイ：1PCのみ
    multiHost,  // マルチプレイ：ホストのみ
    party,      // シングルプレイ以外：パーティ
    multiMember,  // マルチプレイ：メンバー
};

/// <summary>
/// extStatus 中のイベント：表示する道具リストの種類。ゲーム内でのもの。
/// </summary>
public enum eShowListType {     // 表示する道具リストの種類。ゲーム内でのもの。
    None,       // 未設定
    chara,      // キャラリスト＿デフォルト
    item,       // アイテムリスト
    dice,       // ダイスリスト
};

/// <summary>
/// extStatus 中のイベント：表示するUIの種類。
/// </summary>
public enum eScrollTarget {     // 表示するUIの種類。
    /// <summary>
    /// Shares names with ePurchaseType but not numbers: Dice is 2 here and 3 there, Coin 3 here and
    /// 2 there. Convert by name, not by cast.
    /// </summary>
    None,           // 未設定
    Sapphire,       // サファイア
    Dice,           // ダイス
    Coin,           // コイン
    Extension       // 拡張
};

/// <summary>
/// アクションアイコンが押された場合の反応一覧
/// </summary>
public enum PanelState
{
    /// <summary>
    /// Close is 0 and the default.
    /// </summary>
    Close,          // 閉じた
    Opened,         // 開いた
    FlagOn,         // 国旗オン
    FlagOff,        // 国旗オフ
    Number,         // 数字オン
    TigersEye,      // とらめオン
    Item,           // アイテムオン
    Mine            // マインスイッパー
}

/// <summary>
/// イベント結果
/// </summary>
public enum eResult
{
    /// <summary>
    /// None, 0, is the unset default and is distinct from success.
    /// </summary>
    None,                               // 未設定・何もない
    success,                            // 成功
    accessTokenExpired,                 // アクセストークン期限切れ
    accessTokenInvalid,                 // アクセストークン不正
    beforeTransfer,                     // データ引継ぎ前
    changeDate,                         // 日付変更
    maintenance                         // メンテナンス中
};

/// <summary>
/// Photonサーバーの接続状態
/// </summary>
public enum eServerStatus
{
    /// <summary>
    /// None, 0, is the default; the other values mark connection trouble.
    /// </summary>
    None,
    connecting,     // 待機時間経過のため接続画面表示
    disconnect,     // 接続切断
    timeout,        // 接続切れ
    failed          // 接続失敗
}

/// <summary>
/// クエストの確認対象
/// </summary>
internal enum eCheckQuestPath
{
    /// <summary>
    /// Internal. None, 0, means no target.
    /// </summary>
    None,           // 未設定
    Map,            // マップ
    World,          // ワールド
    Dungeon         // ダンジョン
}
