/*
 * Shows the detail panel for one dice and saves its favorite setting. Start collects the
 * singletons, builds the per-slot text table and picks one of two display modes. In the static
 * mode, DispDetail shows the dice's skills once. In the limit-break mode, a coroutine switches
 * every two seconds between the current-level and next-level skills. The favorite toggle only
 * records a choice; ChangeFavoriteStateAndTransition sends it to the server when it differs from
 * the stored flag, and either outcome ends in ExecuteTransition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// サイコロの詳細表示するスクリプト
/// </summary>
public class DispDiceDetail : MonoBehaviour
{
	/// <summary>
	/// Each entry is one skill slot; slot i shows numbers[i] of the selected dice, and Start looks
	/// up its children Param0, Param1 and Param2.
	/// </summary>
	[SerializeField]	private	GameObject[]	descriptionObj;			//スキル説明オブジェクト
	[SerializeField]	private	Text			diceName;				//サイコロ名
	[SerializeField]	private	Image			diceImage;				//サイコロイメージ
	[SerializeField]	private	Image			diceFrameImage;			//サイコロ枠イメージ
	[SerializeField]	private	Text			diceLevelText;			//サイコロのレベルテキスト
	[SerializeField]	private	Text			diceLevel;				//サイコロレベル
	[SerializeField]	private	Toggle			favoriteState;			//お気に入りチェックボタン
	[SerializeField]	private	TransitionButton	backButton;			//戻るボタン
	/// <summary>
	/// Passed to UpdateDiceDisplay from Start: true runs the alternating current/next-level
	/// coroutine, false the single static view.
	/// </summary>
	[SerializeField]	private	bool			isStrengtheningConfirm;	//限界突破で使われる物か
	[SerializeField]	private	Sprite			diceFrameNormal;		//通常枠
	[SerializeField]	private	Sprite			diceFrameJob;			//jobサイコロ枠
	[SerializeField]	private	Text			diceLevelBefore;		//サイコロレベル(前回)


	private DataContainer dataContainer;						//データコンテナ
	private	LoadingPanelController	loadingPanelController;		//ローディングパネルコントローラー
	private	ServerRequest	serverRequest;						//サーバリクエスト
	private	DiceListSorter	diceListSorter;						//サイコロリストソートクラス
	
	private	UserDices		selectedUserDice;						//選択中のサイコロ
	/// <summary>
	/// Working copy of the favorite state, 1 for on and 0 for off; it is compared with
	/// selectedUserDice.favoriteFlag to decide whether a server request is needed.
	/// </summary>
	private	int			favoriteFlag;							//お気に入りフラグ

	/// <summary>
	/// When true the skills come from diceActions, the current level; when false they come from
	/// nextLevelActions. The coroutine flips it on every cycle.
	/// </summary>
	private	bool		isBefore;								//今のサイコロレベルの説明を表示するか
	/// <summary>
	/// Indexed [slot][param] in step with descriptionParamObject and filled once in Start.
	/// </summary>
	private	Text[][]	descriptionParam;						//説明パラメータ
	private	GameObject[][]	descriptionParamObject;				//説明パラメータのオブジェクト

	/// <summary>
	/// Kept so that a later UpdateDiceDisplay or PublicStopCoroutine can stop the running loop
	/// before another one starts.
	/// </summary>
	private	IEnumerator diceDetailCoroutine;					//限界突破説明コルーチン

	//Start
	void Start ()
	{
		Debug.Log("DispDiceDetail::Start()");

		//データコンテナの取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		//サーバリクエストの取得
		serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();

		//ローディングパネルコントローラーの取得
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		//サイコロリストソートクラスの取得
		diceListSorter = dataContainer.GetComponent<DiceListSorter>();

		//説明文配列の作成
		isBefore = true;
		// Both display paths index these arrays, so they must be built before UpdateDiceDisplay
		// runs.
		descriptionParam = new Text[descriptionObj.Length][];
		descriptionParamObject = new GameObject[descriptionObj.Length][];
		for(int i = 0;i < descriptionObj.Length;i++){//配置数回
			descriptionParamObject[i] = new GameObject[3];
			descriptionParam[i] = new Text[3];
			for(int j = 0;j < 3;j++){
				// Transform.Find returns null for a missing child, so every slot object needs
				// children named exactly Param0 to Param2, or this line throws.
				descriptionParamObject[i][j] = descriptionObj[i].transform.Find("Param" + j).gameObject;
				descriptionParam[i][j] = descriptionParamObject[i][j].transform.GetComponent<Text>();
			}
		}
		UpdateDiceDisplay(isStrengtheningConfirm);
	}

	//表示更新
	public void UpdateDiceDisplay(bool isStrengthening)
	{
		if(isStrengthening){//限界突破の場合
			// Stops any earlier loop so that two coroutines never write to the same Text objects.
			PublicStopCoroutine();
			diceDetailCoroutine	= DispStrengtheningDiceDetail();
			StartCoroutine(diceDetailCoroutine);
		}else{
			DispDetail();
		}
	}


	//サイコロ詳細表示
	private void DispDetail()
	{
		Debug.Log("DispDiceDetail::DispDetail()");
		// When the dice came from a server fetch, diceDetail holds it; otherwise it is taken from
		// the local list at selectDiceListNum.
		if(dataContainer.diceListData.isConnected){
			selectedUserDice = dataContainer.diceListData.diceDetail;
		}else{
			//選択中サイコロを取得
			selectedUserDice = dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum];
		}

		//サイコロ名表示
		diceName.text = selectedUserDice.name;
		
		//サイコロ画像表示
		diceImage.sprite = ResourceManager.Instance.GetSprite(selectedUserDice.image1);

		//枠付き画像の枠変更対応
		if(selectedUserDice.jobId != 0){//ジョブ枠有りの場合
			diceFrameImage.sprite = diceFrameJob;
		} else{
			diceFrameImage.sprite = diceFrameNormal;
		}
		
		//通常サイコロはLv無し
		if(selectedUserDice.diceTypeId == 1){//通常
			diceLevelText.text = string.Empty;
			diceLevel.text = string.Empty;
		}else{
			diceLevelText.text = "Lv.";
			//サイコロレベル
			diceLevel.text = selectedUserDice.level.ToString();
		}

		// For helper dice the toggle is hidden, but favoriteFlag is still copied.
		// ChangeFavoriteStateAndTransition then sees no change and goes straight to the
		// transition.
		if(dataContainer.diceListData.isHelper){//お助けサイコロ確認の場合
			//お気に入り非表示
			favoriteState.gameObject.SetActive(false);
			favoriteFlag = selectedUserDice.favoriteFlag;
		}else{
			//お気に入りフラグ
			favoriteFlag = selectedUserDice.favoriteFlag;
			//お気に入り状態
			favoriteState.isOn	= (favoriteFlag == 1 ? true : false);
		}

		//スキル表示
		for(int i = 0;i < descriptionObj.Length;i++){//配置数回
			// numbers needs at least descriptionObj.Length entries; a slot whose diceActions is
			// null keeps whatever text and visibility it already had.
			if(selectedUserDice.numbers[i].diceActions != null){
				for(int j = 0;j < descriptionParamObject[i].Length;j++){
					// Example: with two actions and three Param objects, Param0 and Param1 show
					// the action names and Param2 is hidden.
					if(j < selectedUserDice.numbers[i].diceActions.Length){
						descriptionParamObject[i][j].SetActive(true);
						descriptionParam[i][j].text = selectedUserDice.numbers[i].diceActions[j].actionName;
					}else{
						descriptionParamObject[i][j].SetActive(false);
					}
				}
			}
		}

	}

	//限界突破サイコロ詳細表示
	IEnumerator DispStrengtheningDiceDetail()
	{
		Debug.Log("DispDiceDetail::DispDetail()");

		//現在選択しているサイコロの番号を元にサイコロ情報を取得
		selectedUserDice = dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum];

		//サイコロ名表示
		diceName.text = selectedUserDice.name;
		
		//サイコロ画像表示
		diceImage.sprite = ResourceManager.Instance.GetSprite(selectedUserDice.image1);

		//枠付き画像の枠変更対応
		if(selectedUserDice.jobId != 0){//ジョブ枠有りの場合
			diceFrameImage.sprite = diceFrameJob;
		} else{
			diceFrameImage.sprite = diceFrameNormal;
		}
		
		//LvをlvBeforeに表示
		diceLevelBefore.text = "Lv." + selectedUserDice.level.ToString();

		//サイコロレベル
		diceLevel.text = "Lv." + (selectedUserDice.level + 1).ToString();

		Debug.Log("DispDiceDetail::DispDetail()isBefore:" + isBefore);
		// Runs until PublicStopCoroutine stops it. Each pass shows one level, waits two seconds,
		// flips isBefore and blanks the texts.
		while(true){
			//スキル表示
			for(int i = 0; i < descriptionObj.Length; i++){//配置数回
				DiceActions[] dispDiceActions;

				//今回表示するスキル情報取得(isBeforeがtrueなら今のサイコロレベルの説明)
				if(isBefore){//isBeforeがtrueなら今のサイコロレベル
					dispDiceActions = selectedUserDice.numbers[i].diceActions;
				}else{//限界突破後
					dispDiceActions = selectedUserDice.numbers[i].nextLevelActions;
				}

				if(dispDiceActions != null)
				{
					for(int j = 0; j < descriptionParamObject[i].Length; j++){
						//スキル数分表示
						if(j < dispDiceActions.Length){
							descriptionParamObject[i][j].SetActive(true);

							//スキル内容表示
							descriptionParam[i][j].text = dispDiceActions[j].actionName;

							//前回と内容が違うものは色を変える
							if(selectedUserDice.numbers[i].diceActions != null && selectedUserDice.numbers[i].nextLevelActions != null
								&& j < selectedUserDice.numbers[i].diceActions.Length && j < selectedUserDice.numbers[i].nextLevelActions.Length
								&& selectedUserDice.numbers[i].diceActions[j].actionPoint != selectedUserDice.numbers[i].nextLevelActions[j].actionPoint){
								if(isBefore){
									descriptionParam[i][j].color = Color.white;
								}else{
									descriptionParam[i][j].color = Color.yellow;
								}
							}

						}else{//スキル数を超えた場合は非表示
							descriptionParamObject[i][j].SetActive(false);
						}
					}
				}
			}

			// After the pause the view switches to the other level, so the display runs current,
			// next, current and so on.
			yield return new WaitForSeconds(2f);

			isBefore = !isBefore;

			//表示消去
			Debug.Log("DispDiceDetail::DispDetail()isBefore:" + isBefore);
			// Only the texts are cleared; the visibility of each Param object is set again on the
			// next pass.
			for(int i=0;i<descriptionObj.Length;i++){
				for(int j=0;j<descriptionParam[i].Length;j++){
					descriptionParam[i][j].text = string.Empty;
				}
			}
		}
	}

	//サイコロの詳細表示コルーチンを停止
	public void PublicStopCoroutine()
	{
		if(diceDetailCoroutine != null){
			// Because isBefore becomes false here, a coroutine restarted after a stop shows the
			// next-level skills first. On the call from Start nothing is running yet, so isBefore
			// stays true.
			isBefore = false;
			StopCoroutine(diceDetailCoroutine);
		}
	}
	
	//お気に入りボタン押下時
	public void OnClickFavoriteState(bool changed)
	{
		Debug.Log("DispDiceDetail::OnClickFavoriteState() changed:" + changed.ToString());
		// Bound to the toggle; the server is updated later, in ChangeFavoriteStateAndTransition.
		favoriteFlag	= (changed ? 1 : 0);
	}
	
	//お気に入り登録状態変更と遷移
	public void ChangeFavoriteStateAndTransition(int isBack)
	{
		Debug.Log("DispDiceDetail::ChangeFavoriteStateAndTransition()");
		//変更のあった時だけ
		if(selectedUserDice.favoriteFlag != favoriteFlag){
			// Reached only when the toggle differs from the stored flag; Succeeded or Failed then
			// finishes with ExecuteTransition.
			int setflag = favoriteFlag;
			//ローディング開始
			loadingPanelController.EnableLoadingIconAndBackground();
			//リクエスト送信
			serverRequest.PostDiceFavorite(selectedUserDice.id, setflag, Succeeded, Failed);
		}else{
			ExecuteTransition();
		}
	}
	
	//成功処理
	private void Succeeded()
	{
		Debug.Log("DispDiceDetail::Succeeded()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		OnClickFavoriteState(favoriteFlag == 1 ? true : false);
		//前のパネルから遷移開始していた場合は無理なので
		if(dataContainer.listWindowData.isUpdateListAction){
			//表示を変更
			dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum].favoriteFlag	= favoriteFlag;
			//リストソート
			diceListSorter.DoSort(dataContainer.windowUpdateData.DiceSortType);
			//リスト表示更新アクション発行
			dataContainer.listWindowData.UpdateDiceListAction();
		}else{
			dataContainer.diceListData.diceDetail.favoriteFlag = favoriteFlag;
		}
		//遷移
		ExecuteTransition();
	}
	
	//失敗処理
	private void Failed(string errorCode)
	{
		Debug.Log("DispDiceDetail::Failed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		Debug.Log("DispDiceDetail::Failed() errorCode=" + errorCode);
		// A failed request marks the server connection as disconnected, but the panel still leaves
		// through the back button.
		ServerConnectionManager.Instance.ServerStatus	= eServerStatus.disconnect;
		//遷移
		ExecuteTransition();
	}
	
	//遷移処理
	private void ExecuteTransition()
	{
		// Clears the list-update request before leaving so that the next panel does not inherit
		// it.
		dataContainer.listWindowData.isUpdateListAction = false;
		backButton.DoTransition();
	}
}
