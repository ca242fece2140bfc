/*
 * Carries the settings a ListWindow scene needs: which list to show, the list objects, selection
 * state, popup flags and callbacks. The constructor sets showListType to chara and diceBaseType to
 * None, and clears the flags and totals. The list objects, arrays and UnityAction callbacks stay
 * null until the caller assigns them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ListWindowシーンを呼び出す際に必要なデータ
/// </summary>
public class ListWindowData
{
    public eBaseType diceBaseType;                                      //!< キャラクター性格によって上昇するベースタイプ
    public CharaList charaList;                                         //!< あったらキャラ一覧
    public FriendList friendList;                                       //!< フレンド一覧
    public ItemList itemList;                                           //!< アイテム一覧
    public FriendApprovalPendingList friendApprovalPendingList;         //!< フレンド承認待ち一覧
    public EventQuestList eventQuestList;                               //!< イベント一覧

    /// <summary>
    /// These callbacks are null unless assigned, and invoking a null UnityAction throws, so each
    /// one must be checked or assigned before Invoke.
    /// </summary>
    public UnityAction SellButtonSwitchAction;                          //!< 売却ボタンの表示切り替え処理
    public UnityAction UpdateListAction;                                //!< リスト更新処理

    public UnityAction UpdateDiceListAction;                            //!< ダイスリスト更新処理
    public UnityAction UpdateItemListAction;                            //!< アイテムリスト更新処理
    public UnityAction UpdateFriendListAction;                          //!< フレンド一覧更新処理
    public UnityAction UpdateHelperListAction;                          //!< ヘルパー一覧更新処理
    public UnityAction UpdateFriendApprovalPendingListAction;           //!< フレンド承認待ち一覧更新処理
    public UnityAction UpdateSelectPopupAction;                         //!< 売却確認ポップアップ更新処理
    public UnityAction UpdateEventQuestListAction;                      //!< イベント一覧更新処理

    public eShowListType showListType;                                  //!< 表示する一覧の種類
    /// <summary>
    /// isSelected and itemSelectedCount are null until assigned; nothing here sizes them to the
    /// list being shown.
    /// </summary>
    public bool[] isSelected;                                           //!< 選択中フラグ
    public bool isCharaSelectPopup;                                     //!< キャラクター選択ポップアップ表示中
    public bool isItemSelectPopup;                                      //!< アイテム選択ポップアップ表示中
    public bool isUpdateListAction;                                     //!< リスト更新アクション
    public bool isOpenCharaSelectPopup;                                 //!< キャラクター選択ポップアップを開くかどうか

    public int[] itemSelectedCount;                                     //!< 選択してるアイテムの数
    
    /// <summary>
    /// selectedLength and totalPrice start at 0, and nothing in this class recomputes them from
    /// isSelected or itemSelectedCount. Code that changes the selection must update them as well.
    /// </summary>
    public int selectedLength;                                          //!< 選択してる数の合計
    public int totalPrice;                                              //!< 選択してるアイテム群の合計価格

    public ListWindowData()
    {
        this.isCharaSelectPopup = false;
        this.isItemSelectPopup = false;
        this.isUpdateListAction = false;
        this.isOpenCharaSelectPopup = false;

        this.selectedLength = 0;
        this.totalPrice = 0;

        this.diceBaseType = eBaseType.None;
        this.showListType = eShowListType.chara;
    }
}
