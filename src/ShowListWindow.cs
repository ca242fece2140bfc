/*
 * Shows the shared list window with character, dice and item tabs. On the connected path,
 * PanelUpdate chains server requests in order: characters, then dice, then items, skipping dice
 * and items when their list transform is null. When doConnect is false, it jumps straight to the
 * final step with the data already held. That final step sizes the selection arrays, fills each
 * present list, switches to the requested tab and reports success, while any failed request
 * reports failure and opens the communication error modal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// リスト一覧ウィンドウ表示(キャラ・アイテム・サイコロリストで共通)
/// </summary>
public class ShowListWindow : TransitionPanel
{
	[SerializeField]
	GameObject touchBlocker = null;
	[SerializeField]
	GameObject listMaster = null;
	[SerializeField]
	Image charaTabButton = null;
	[SerializeField]
	Image diceTabButton = null;
	[SerializeField]
	Image itemTabButton = null;
	[SerializeField]
	public ShiftListWindow shiftListWindow = null;

	DataContainer dataContainer;
	ServerRequest serverRequest;

	Action succeeded;
	Action failed;

	LoadingPanelController loadingPanelController;

	/// <summary>
	/// A null list transform means this window has no such tab; the dice and item fetches and each
	/// list's scroll setup are skipped for a null transform.
	/// </summary>
	public Transform charaList;
	public Transform diceList;
	public Transform itemList;
	/// <summary>
	/// This is the tab currently shown; it starts as chara in Awake and decides the sort target and
	/// the tab sprites.
	/// </summary>
	public eShowListType nowType;

	/// <summary>
	/// Active and inactive tab sprites are loaded once in Awake and swapped by TabButtonDisable.
	/// </summary>
	Sprite charaActiveImage;
	Sprite diceActiveImage;
	Sprite itemActiveImage;
	Sprite charaInactiveImage;
	Sprite diceInactiveImage;
	Sprite itemInactiveImage;

	/// <summary>
	/// 起動時処理
	/// </summary>
	void Awake()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		nowType = eShowListType.chara;

		charaActiveImage = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_CharaActiveButton");
		diceActiveImage = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceActiveButton");
		itemActiveImage = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_ItemActiveButton");
		charaInactiveImage = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_CharaInactiveButton");
		diceInactiveImage = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceInactiveButton");
		itemInactiveImage = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_ItemInactiveButton");

		// The coroutine waits until TransitionManager finishes the current transition before it
		// checks the popup flag.
		StartCoroutine(WaitTransition());
	}

	IEnumerator WaitTransition()
	{
		Debug.Log("ListWindowUpdate::WaitTransition() ");

		// シャドウなどを待つ
		yield return new WaitWhile(() => { return SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning; });

		// キャラ選択の説明モーダルとシャドウの後にフラグを確認して1枚だけ挟む
		if(dataContainer.listWindowData.isOpenCharaSelectPopup)
		{
			// The flag is cleared before the transition so the extra panel is shown only once.
			dataContainer.listWindowData.isOpenCharaSelectPopup = false;
			GetComponent<TransitionButton>().DoTransition();
		}
	}

	/// <summary>
	/// ウインドウの処理を表示
	/// </summary>
	/// <param name="succeeded">ウィンドウ表示が成功したら呼ばれる</param>
	/// <param name="failed">失敗したら呼ばれる</param>
	protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
	{
		Debug.Log("ShowListWindow::GetListWindowData()");

		// タッチブロッカーの設定
		SetTouchBlocker(false);

		this.succeeded = succeeded;
		this.failed = failed;

		// On the connected path, the character list is always requested first, even when charaList
		// is null; the dice and item requests follow from its callbacks.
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
			GetItemListSucceeded();
		}
	}

	/// <summary>
	/// キャラクター一覧のリストをスクロールビューの要素に追加
	/// </summary>
	void GetCharaListSucceeded()
	{
		Debug.Log("ShowListWindow::GetCharaListSucceeded()");

		// The dice list is fetched only when this window has a dice tab; otherwise the chain moves
		// straight on to the item step.
		if(null != diceList)
		{
			// サイコロ一覧取得
			serverRequest.GetDiceList(GetDiceListSucceeded, GetDiceListFailed);
		}
		else
		{
			GetDiceListSucceeded();
		}
	}

	/// <summary>
	/// サイコロ一覧のリストをスクロールビューの要素に追加
	/// </summary>
	void GetDiceListSucceeded()
	{
		Debug.Log("ShowListWindow::GetDiceListSucceeded()");

		if(null != itemList)
		{
			// アイテム一覧取得
			serverRequest.GetItemList(GetItemListSucceeded, GetItemListFailed);
		}
		else
		{
			GetItemListSucceeded();
		}
	}

	/// <summary>
	/// アイテム一覧のリストをスクロールビューの要素に追加
	/// </summary>
	void GetItemListSucceeded()
	{
		Debug.Log("ShowListWindow::GetItemListSucceeded()");

		// This runs at the end of the fetch chain or directly from PanelUpdate. Selection state is
		// reset here: isSelected is sized to the character count, and itemSelectedCount is sized
		// only when items were returned.
		dataContainer.listWindowData.selectedLength = 0;

		if(null != charaList)
		{
			dataContainer.listWindowData.isSelected = new bool[dataContainer.charaListData.userCharacters.Length];

			GetComponent<CharaList>().SetScroll();
		}

		if(null != itemList)
		{
			if(null != dataContainer.itemListData.userItems)
			{
				dataContainer.listWindowData.itemSelectedCount = new int[dataContainer.itemListData.userItems.Length];
			}
			GetComponent<ItemList>().SetScroll();
		}

		if(null != diceList)
		{
			GetComponent<DiceList>().SetScroll();
		}

		// The overlay was shown only on the connected path, so it is hidden only then. Otherwise
		// doConnect is restored to true so the next open fetches again.
		if(dataContainer.windowUpdateData.doConnect)
		{
			loadingPanelController.DisableLoadingIconAndBackground(false);
		}
		else
		{
			dataContainer.windowUpdateData.doConnect = true;
		}

		// Chooses the starting tab: chara stays as it is, while dice and item shift the window to
		// that list. Any other value logs an error, but success is still reported.
		switch(dataContainer.listWindowData.showListType)
		{
		case eShowListType.chara:
			// キャラ一覧
			break;
		case eShowListType.dice:
			shiftListWindow.ShiftDiceList();
			break;
		case eShowListType.item:
			shiftListWindow.ShiftItemList();
			break;
		default:
			Debug.LogError("ShowListWindow::GetItemListSucceeded() showListtype:" + dataContainer.listWindowData.showListType);
			break;
		}

		// 成功処理
		succeeded();
	}

	/// <summary>
	/// キャラクター一覧の取得に失敗
	/// </summary>
	/// <param name="errorCode">エラーコード</param>
	void GetCharaListFailed(string errorCode)
	{
		// Each failure handler reports failure first, then does the same overlay and flag handling
		// as success. A failure ends the chain, so later lists are not requested.
		Debug.Log("ShowListWindow::GetCharaListFailed()");

		// 失敗処理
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
	/// サイコロ一覧の取得に失敗
	/// </summary>
	/// <param name="errorCode">エラーコード</param>
	void GetDiceListFailed(string errorCode)
	{
		Debug.Log("ShowListWindow::GetDiceListFailed()");

		// 失敗処理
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
	/// アイテム一覧の取得に失敗
	/// </summary>
	/// <param name="errorCode">エラーコード</param>
	void GetItemListFailed(string errorCode)
	{
		Debug.Log("ShowListWindow::GetItemListFailed()");

		// 失敗処理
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
	/// ソートボタン
	/// </summary>
	public void OnClickSortButton()
	{
		Debug.Log("ShowListWindow::OnClickSortButton() nowType:" + nowType);
		// Only the character and dice lists can be sorted; their refresh method is stored for the
		// sort screen and flicking is stopped. For any other type an error is logged, yet the sort
		// transition below still runs.
		switch(nowType)
		{
		case eShowListType.chara:
			dataContainer.SortUpdateAction = new UnityEngine.Events.UnityAction(GetComponent<CharaList>().PublicUpdateList);
			shiftListWindow.SetFlickStop(true);
			break;
		case eShowListType.dice:
			dataContainer.SortUpdateAction = new UnityEngine.Events.UnityAction(GetComponent<DiceList>().PublicUpdateList);
			shiftListWindow.SetFlickStop(true);
			break;
		default:
			Debug.LogError("ShowListWindow::OnClickSortButton() nowType is error");
			break;
		}

		// This needs a child named OrderSelectButton that has a TransitionButton.
		transform.Find("OrderSelectButton").GetComponent<TransitionButton>().DoTransition();
	}

	/// <summary>
	/// スクロール中はタッチブロッカーON
	/// </summary>
	public void SetTouchBlocker(bool bSet)
	{
		touchBlocker.SetActive(bSet);
	}

	/// <summary>
	/// 表示する一覧のボタンが押せないように
	/// </summary>
	public void TabButtonDisable()
	{
		Debug.Log("ShowListWindow::TabButtonDisable() showListType:" + nowType);
		// The tab matching nowType gets its inactive sprite and the other two get their active
		// sprites. For example, on the dice tab, chara is active, dice is inactive and item is
		// active. Null tab images are skipped.
		switch(nowType)
		{
		case eShowListType.chara:
			if(null != charaTabButton)
			{
				charaTabButton.sprite = charaInactiveImage;
			}
			if(null != diceTabButton)
			{
				diceTabButton.sprite = diceActiveImage;
			}
			if(null != itemTabButton)
			{
				itemTabButton.sprite = itemActiveImage;
			}
			break;
		case eShowListType.dice:
			if(null != charaTabButton)
			{
				charaTabButton.sprite = charaActiveImage;
			}
			if(null != diceTabButton)
			{
				diceTabButton.sprite = diceInactiveImage;
			}
			if(null != itemTabButton)
			{
				itemTabButton.sprite = itemActiveImage;
			}
			break;
		case eShowListType.item:
			if(null != charaTabButton)
			{
				charaTabButton.sprite = charaActiveImage;
			}
			if(null != diceTabButton)
			{
				diceTabButton.sprite = diceActiveImage;
			}
			if(null != itemTabButton)
			{
				itemTabButton.sprite = itemInactiveImage;
			}
			break;
		default:
			Debug.LogError("ShowListWindow::TabButtonDisable() showListType:" + dataContainer.listWindowData.showListType);
			break;
		}
	}

	/// <summary>
	/// Resets the requested tab so the next window opened starts on the character list unless
	/// something sets showListType again.
	/// </summary>
	void OnDestroy()
	{
		// リストタイプを初期化
		dataContainer.listWindowData.showListType = eShowListType.chara;
	}
}
