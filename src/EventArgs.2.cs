using ExitGames.Client.Photon;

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
