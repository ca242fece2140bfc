/*
 * Shows the character list window as a TransitionPanel. PanelUpdate either fetches the character
 * list from the server or, when windowUpdateData.doConnect is false, reuses the data already in
 * DataContainer. The success path resets selection state, fills the scroll view through CharaList,
 * looks up the optional child buttons and reports success. The sort, clear and sell handlers
 * depend on the components found on that path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// キャラクター一覧ウィンドウ表示(表示単一)
/// </summary>
public class ShowCharaListWindow : TransitionPanel
{
	[SerializeField]
	TransitionButton maxCoinOverPopupTransition = null;

	ServerRequest serverRequest;

	Action succeeded;
	Action failed;

	LoadingPanelController loadingPanelController;

	[NonSerialized]
	public Transform itemList;

	DataContainer dataContainer;
	CharaList charaList;
	TransitionButton sortButtonTransition; // ソート用ボタンのトランジション
	TransitionButton sellButtonTransition; // 売却ボタンのトランジション
	MultipleSelectClear multipleSelectClear; // 複数選択で売却するための選択解除
	[NonSerialized]
	public eShowListType showListType;
	Transform childTransform;

	/// <summary>
	/// 起動時処理
	/// </summary>
	void Awake()
	{
		Debug.Log("ShowCharaListWindow::Awake()");

		// リストを取得
		itemList = transform.Find("ListMasterMask/ListMaster/CharaList");

		// ロード暗転用
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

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
	/// <param name="obj">トランジションを呼んだオブジェクト(通信エラー結果表示で使用)</param>
	protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
	{
		Debug.Log("ShowCharaListWindow::GetCharaListWindowData()");

		this.succeeded = succeeded;
		this.failed = failed;

		// When doConnect is true, the list is fetched from the server behind the loading overlay.
		// When it is false, the data is already loaded, so success is called at once with no
		// overlay.
		if(dataContainer.windowUpdateData.doConnect)
		{
			loadingPanelController.EnableLoadingIconAndBackground();

			// 初回接続時
			serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
			serverRequest.GetCharaList(GetCharaListSucceeded, GetCharaListFailed);
		}
		else
		{
			// バトル勝利から遷移した時など
			GetCharaListSucceeded();
		}
	}

	/// <summary>
	/// データ表示
	/// </summary>
	void GetCharaListSucceeded()
	{
		Debug.Log("ShowCharaListWindow::GetCharaListSucceeded()");

		// キャラクターの数だけbool列を作る
		dataContainer.listWindowData.isSelected = new bool[dataContainer.charaListData.userCharacters.Length];

		// Together with the line above, this rebuilds the selection array with one entry per
		// character and resets the count, so every open starts with nothing selected.
		dataContainer.listWindowData.selectedLength = 0;

		// キャラクターをスクロールビューに設定
		charaList = GetComponent<CharaList>();
		charaList.SetScroll();

		// The overlay was shown only when doConnect was true, so only then is it hidden. Otherwise
		// the flag is set back to true so the next open fetches from the server again.
		if(dataContainer.windowUpdateData.doConnect)
		{
			loadingPanelController.DisableLoadingIconAndBackground(false);
		}
		else
		{
			dataContainer.windowUpdateData.doConnect = true;
		}

		// コンポーネント取得
		ComponentGetter();

		succeeded();
	}

	/// <summary>
	/// データ取得失敗
	/// </summary>
	void GetCharaListFailed(string errorCode)
	{
		Debug.Log("ShowCharaListWindow::GetCharaListFailed()");

		// The caller's failure action runs first, followed by the same overlay and flag handling
		// as the success path.
		failed();

		if(dataContainer.windowUpdateData.doConnect)
		{
			loadingPanelController.DisableLoadingIconAndBackground(false);
		}
		else
		{
			dataContainer.windowUpdateData.doConnect = true;
		}

		// 通信エラーモーダルオープン
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	/// <summary>
	/// トランジション等に使うコンポーネント取得
	/// </summary>
	void ComponentGetter()
	{
		// Both buttons are optional children; a missing one leaves its field null, and the
		// matching click handler then logs a warning instead of transitioning.
		childTransform = transform.Find("CharaOrderSelectButton");
		if(null != childTransform)
		{
			sortButtonTransition = childTransform.GetComponent<TransitionButton>();
		}

		childTransform = transform.Find("SellCharaRunButton");
		if(null != childTransform)
		{
			sellButtonTransition = childTransform.GetComponent<TransitionButton>();
		}

		multipleSelectClear = GetComponent<MultipleSelectClear>();
	}

	/// <summary>
	/// ソートボタン
	/// </summary>
	public void OnClickSortButton()
	{
		Debug.Log("ShowCharaListWindow::OnClickSortButton()");

		if(null != sortButtonTransition)
		{
			// The sort screen receives this list's refresh method through DataContainer so it can
			// redraw the list after sorting.
			dataContainer.SortUpdateAction = new UnityAction(GetComponent<CharaList>().PublicUpdateList);
			sortButtonTransition.DoTransition();
		}
		else
		{
			Debug.LogWarning("ShowCharaListWindow::OnClickSortButton() sortButtonTransition is null");
		}
	}

	/// <summary>
	/// 複数選択解除のボタン押したとき
	/// </summary>
	public void OnClickMultipleSelectClearButton()
	{
		Debug.Log("ShowCharaListWindow::OnClickMultipleSelectClearButton()");

		if(null != multipleSelectClear)
		{
			multipleSelectClear.OnClick();
			// charaList is set only in GetCharaListSucceeded, so this needs a successful load
			// first.
			charaList.PublicUpdateList();
		}
		else
		{
			Debug.LogWarning("ShowCharaListWindow::OnClickMultipleSelectClearButton() multipleSelectClear is null");
		}
	}

	/// <summary>
	/// 売却ボタン押したとき
	/// </summary>
	public void OnClickSellButton()
	{
		Debug.Log("ShowCharaListWindow::OnClickSellButton()");
		if(null != sellButtonTransition)
		{
			// 売却画面の説明モーダルにキャラリストを持たせて、遷移
			dataContainer.listWindowData.isCharaSelectPopup = false;
			// The sell explanation modal reads the list from listWindowData, so it is stored
			// before either transition.
			dataContainer.listWindowData.charaList = charaList;

			// 上限オーバー時
			if(ConstantValue.User.maxCoin < dataContainer.listWindowData.totalPrice + dataContainer.userData.Coin)
			{
				// This runs when the sale would push coins past maxCoin. For example, with a limit
				// of 1000, 900 coins held and a total price of 150, the sum of 1050 exceeds the
				// limit and this popup opens instead of the sell screen.
				maxCoinOverPopupTransition.DoTransition();
			}
			else // 上限オーバーでない場合
			{
				sellButtonTransition.DoTransition();
			}
		}
		else
		{
			Debug.LogWarning("ShowCharaListWindow::OnClickSellButton() sellButtonTransition is null");
		}
	}
}
