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
