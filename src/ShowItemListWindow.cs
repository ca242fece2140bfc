/*
 * Shows the item list window as a TransitionPanel. Unlike the character window, PanelUpdate always
 * fetches the item list from the server behind the loading overlay, with no doConnect check. On
 * success it sizes the selection arrays, fills the scroll view through ItemList and reports
 * success; on failure it reports failure and opens the communication error modal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// アイテム一覧ウィンドウ表示(表示単一)
/// </summary>
public class ShowItemListWindow : TransitionPanel
{
	/// <summary>
	/// These references are set in the inspector; a null sellButtonTransition or
	/// multipleSelectClear makes its click handler only log a warning.
	/// </summary>
	[SerializeField]
	TransitionButton maxCoinOverPopupTransition = null;
	[SerializeField]
	TransitionButton sellButtonTransition = null; // 売却ボタン
	[SerializeField]
	MultipleSelectClear multipleSelectClear = null; // 複数選択用

	ServerRequest serverRequest;
	DataContainer dataContainer;
	/// <summary>
	/// This holds the tagged loading panel object itself, so each use has to fetch its
	/// LoadingPanelController component.
	/// </summary>
	GameObject loadingPanelController;
	ItemList updateItemList;

	Action succeeded;
	Action failed;

	[NonSerialized]
	public Transform itemList;
	[NonSerialized]
	public eShowListType showListType;

	void Awake()
	{
		// リストを取得
		itemList = transform.Find("ListMasterMask/ListMaster/ItemList");

		// データコンテナ取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		// リストタイプ初期化
		showListType = eShowListType.None;
	}

	/// <summary>
	/// ウインドウの処理を表示
	/// </summary>
	/// <param name="succeeded">ウィンドウ表示が成功したら呼ばれる</param>
	/// <param name="failed">失敗したら呼ばれる</param>
	protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
	{
		Debug.Log("ShowItemListWindow::GetItemListWindowData()");

		// ロード暗転用
		loadingPanelController = GameObject.FindWithTag("LoadingPanel");

		loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();

		// サーバーリクエスト取得
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

		this.succeeded = succeeded;
		this.failed = failed;
		serverRequest.GetItemList(GetItemListSucceeded, GetItemListFailed);
	}

	/// <summary>
	/// アイテム一覧のリストをスクロールビューの要素に追加
	/// </summary>
	void GetItemListSucceeded()
	{
		Debug.Log("ShowItemListWindow::GetItemListSucceeded()");

		// When the server returned no items, both arrays are left as they were, including their
		// previous lengths.
		if(null != dataContainer.itemListData.userItems)
		{
			dataContainer.listWindowData.isSelected = new bool[dataContainer.itemListData.userItems.Length];
			dataContainer.listWindowData.itemSelectedCount = new int[dataContainer.itemListData.userItems.Length];
			dataContainer.listWindowData.selectedLength = 0;
		}

		// Stored for the sell and clear-selection handlers, so those handlers need a successful
		// load first.
		updateItemList = GetComponent<ItemList>();
		GetComponent<ItemList>().SetScroll();

		loadingPanelController.GetComponent<LoadingPanelController>().DisableLoadingIconAndBackground(false);

		// 成功処理
		succeeded();
	}

	/// <summary>
	/// アイテム一覧の取得に失敗
	/// </summary>
	/// <param name="errorCode">エラーコード</param>
	void GetItemListFailed(string errorCode)
	{
		Debug.Log("ShowItemListWindow::GetItemListFailed()");

		// 失敗処理
		failed();

		// ロードOFF
		loadingPanelController.GetComponent<LoadingPanelController>().DisableLoadingIconAndBackground(false);

		// 通信エラーモーダルオープン
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	/// <summary>
	/// 売却ボタン押したとき
	/// </summary>
	public void OnClickSellButton()
	{
		Debug.Log("ShowItemListWindow::OnClickSellButton()");
		if(null != sellButtonTransition)
		{
			// 売却画面の説明モーダルにアイテムリストを持たせて、遷移
			dataContainer.listWindowData.isCharaSelectPopup = false;
			// The sell explanation modal reads the item list from listWindowData, so it is stored
			// before either transition.
			dataContainer.listWindowData.itemList = updateItemList; 
			// 上限オーバー時
			if(ConstantValue.User.maxCoin < dataContainer.listWindowData.totalPrice + dataContainer.userData.Coin)
			{
				// This runs when current coins plus the total sale price would exceed maxCoin.
				maxCoinOverPopupTransition.DoTransition();
			}
			else // 上限オーバーでない場合
			{
				sellButtonTransition.DoTransition();
			}
		}
		else
		{
			Debug.LogWarning("ShowItemListWindow::OnClickSellButton() sellButtonTransition is null");
		}
	}

	/// <summary>
	/// 複数選択解除のボタン押したとき
	/// </summary>
	public void OnClickMultipleSelectClearButton()
	{
		Debug.Log("ShowItemListWindow::OnClickMultipleSelectClearButton()");

		if(null != multipleSelectClear)
		{
			// Per-item selected counts are zeroed before the shared clear and the list refresh.
			// itemSelectedCount must already be allocated by a load that returned items.
			for(int i = 0; i < dataContainer.listWindowData.itemSelectedCount.Length; i++)
			{
				dataContainer.listWindowData.itemSelectedCount[i] = 0;
			}
			multipleSelectClear.OnClick();
			updateItemList.PublicUpdateList();
		}
		else
		{
			Debug.LogWarning("ShowItemListWindow::OnClickMultipleSelectClearButton() multipleSelectClear is null");
		}
	}
}
