/*
 * Shows the selected item's name, image, count, description and lock toggle, and saves a changed
 * lock state. The toggle only records a choice, and ChangeLockStateAndTransition posts it to the
 * server when it differs from the stored flag. Either result ends in ExecuteTransition, which goes
 * through the use button or the back button depending on the stored argument and the item type.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム詳細スクリプト
/// </summary>
public class DispItemDetail : MonoBehaviour
{
	[SerializeField]	private	Text					description;		// アイテム説明
	[SerializeField]	private	Text					itemName;			// アイテム名
	[SerializeField]	private	Text					itemCount;			// アイテム所持数
	[SerializeField]	private	Image					itemImage;			// アイテム画像
	[SerializeField]	private	Toggle					lockState;			// ロック状態
	[SerializeField]	private	TransitionButton		backButton;			// 前遷移ボタン
	[SerializeField]	private	TransitionButton		useButton;			// 使用遷移ボタン

	private DataContainer dataContainer;					// データコンテナ
	private	LoadingPanelController	loadingPanelController;	// ローディングパネルコントローラー
	private	ServerRequest	serverRequest;					// サーバリクエスト

	private	UserItems		selectedUserItem;				// 選択中のアイテム
	private	int				lockFlag;						// 鍵flag
	/// <summary>
	/// Set from the isBack argument of ChangeLockStateAndTransition; the value 1 sends
	/// ExecuteTransition through useButton, and any other value through backButton.
	/// </summary>
	private	int				isBackButton;					// 戻るボタンが押されたか 0以外でバックボタン

	//Start
	void Start()
	{
		Debug.Log("DispItemDetail::Start()");

		//データコンテナの取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		//サーバリクエストの取得
		serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();

		//ローディングパネルコントローラーの取得
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		DispDetail();
	}
	
	//アイテム詳細表示
	private void DispDetail()
	{
		Debug.Log("DispItemDetail::DispDetail()");

		//現在選択しているアイテムの番号を元にアイテム情報を取得
		selectedUserItem = dataContainer.itemListData.userItems[dataContainer.itemListData.selectItemListNum];
		
		//アイテム名表示
		itemName.text = selectedUserItem.name;

		//アイテム画像表示
		itemImage.sprite = ResourceManager.Instance.GetSprite(selectedUserItem.image1);
			
		//アイテム所持数表示
		itemCount.text = selectedUserItem.count.ToString();

		//アイテム説明表示
		description.text = selectedUserItem.description;

		//ロックフラグ
		lockFlag = selectedUserItem.lockedFlag;
		//ロック中
		if(null != lockState){
			// The lock toggle is optional; when it is unassigned, only lockFlag is kept.
			lockState.isOn	= (lockFlag == 1 ? true : false);
		}
	}

	//ロックボタン押下時
	public void OnClickLockState(bool changed)
	{
		Debug.Log("DispItemDetail::OnClickLockState() changed:" + changed.ToString());
		// Bound to the toggle; the server is updated later, in ChangeLockStateAndTransition.
		lockFlag	= (changed ? 1 : 0);
	}

	//ロック状態変更と遷移
	public void ChangeLockStateAndTransition(int isBack)
	{
		Debug.Log("DispItemDetail::ChangeLockStateAndTransition()");
		// Stored before any request so that ExecuteTransition, reached from Succeeded or Failed,
		// still knows which button was chosen.
		isBackButton = isBack;
		//変更のあった時だけ
		if(selectedUserItem.lockedFlag != lockFlag){
			// Reached only when the toggle differs from the stored lockedFlag; unchanged items go
			// straight to ExecuteTransition.
			int setflag = lockFlag;
			//ローディング開始
			loadingPanelController.EnableLoadingIconAndBackground();
			//リクエスト送信
			serverRequest.PostItemLock(selectedUserItem.id, setflag, Succeeded, Failed);
		}else{
			ExecuteTransition();
		}
	}
	
	//成功処理
	private void Succeeded()
	{
		Debug.Log("DispItemDetail::Succeeded()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// The list entry is updated and the list refresh fired only when the list screen asked for
		// it.
		OnClickLockState(lockFlag == 1 ? true : false);
		//前のパネルから遷移開始していた場合は無理なので
		if(dataContainer.listWindowData.isUpdateListAction){
			//表示を変更
			dataContainer.itemListData.userItems[dataContainer.itemListData.selectItemListNum].lockedFlag = lockFlag;
			//リスト表示更新アクション発行
			dataContainer.listWindowData.UpdateItemListAction();
		}
		//遷移
		ExecuteTransition();
	}
	
	//失敗処理
	private void Failed(string errorCode)
	{
		Debug.Log("DispItemDetail::Failed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// On failure the loading panel is hidden and the panel moves on, leaving the stored
		// lockedFlag unchanged.
		Debug.Log("DispItemDetail::Failed() errorCode=" + errorCode);
		//遷移
		ExecuteTransition();
	}
	
	//遷移処理
	private void ExecuteTransition()
	{
		// With no use button, or when isBackButton is not 1, the list-update request is cleared
		// and the back button runs.
		if(null != useButton){//使用ボタンが存在する場合
			if(1 == isBackButton){//前遷移ボタンが押されたか
				//アイテム種別によって対応を変える
				switch(selectedUserItem.itemTypeId){
					// Type 1 closes this popup and opens the footer, header and
					// character-selection window listed in PathList, and clears the list-update
					// request.
					case 1://スキルチケット(キャラ選択シーン)
						useButton.TransitionMode = TransitionMode.ClosePopupAndTransition;
						useButton.ClosePopup = this.gameObject;
						useButton.PathList = new System.Collections.Generic.List<string>();
						useButton.PathList.Add("SamplePanels/Main/Footer");
						useButton.PathList.Add("SamplePanels/Main/Header");
						useButton.PathList.Add("SamplePanels/Main/Party/Window/ItemUseCharaSelect");
						dataContainer.listWindowData.isUpdateListAction = false;
						break;
					case 2://経験値アイテム(確認ポップアップへ)
						// Type 2 closes this popup and opens the use-confirmation popup; the
						// list-update request stays set.
						useButton.TransitionMode = TransitionMode.TransitionPopup;
						useButton.ClosePopup = this.gameObject;
						useButton.Path = "SamplePanels/Main/Party/Popup/UseItemConfirmPopup";
						break;
					default:
						// Unknown types are logged, and useButton still transitions with whatever
						// settings it already holds.
						Debug.LogError("DispItemDetail::ExecuteTransition() itemTypeId=" + selectedUserItem.itemTypeId);
						break;
				}
				useButton.DoTransition();
			}else{//それ以外
				dataContainer.listWindowData.isUpdateListAction = false;
				//遷移
				backButton.DoTransition();
			}
		}else{
			dataContainer.listWindowData.isUpdateListAction = false;
			//遷移
			backButton.DoTransition();
		}
	}
}
