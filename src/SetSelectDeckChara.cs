/*
 * Drives the bulk deck-editing screen: it mirrors the shared deckData multiple-select slot arrays
 * into per-slot UI images and texts, toggles selections through callbacks it registers on
 * deckData, and posts the final lineup to the server. Start resets selectedLength, registers
 * UpdateSelectChara and UpdateSelectCharaAdd, then FirstDisplay counts the slots already filled.
 * Each slot index i addresses the same position in every serialized UI array and every deckData
 * array, so all of them need at least deckCharaMaxNum entries. CallSetDeck sends the slot ids; on
 * success the screen closes through MultipleCharaSelect, on failure the server object's transition
 * button is triggered.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetSelectDeckChara : MonoBehaviour {
	//-選択キャラボタン
	[SerializeField] private Button[] selectChara  = null;
	//-選択画像
	[SerializeField] private Image[] selectCharaImage = null;
	//-選択画像背景
	[SerializeField] private Image[] selectCharaBackImage = null;
	//-選択画像背景フレーム
	[SerializeField] private Image[] selectFlameImage = null;
	//-選択ジョブ画像
	[SerializeField] private Image[] selectJobImage = null;
	//-選択フラッシュ
	[SerializeField] private GameObject[] selectFlash = null;
	//-選択LVtext
	[SerializeField] private Text[] selectLevelText = null;
	//-選択LVパラメータ
	[SerializeField] private Text[] selectLevelParam = null;
	//キャラリスト
	[SerializeField] private CharaList charaList = null;
	//複数
	[SerializeField] private MultipleCharaSelect multipleCharaSelect = null;
	//OKボタン
	[SerializeField] private Button okButton = null;
	//クリック用ボタンブロッカー
	[SerializeField] private GameObject disableImage = null;

	private DataContainer dataContainer;
	private LoadingPanelController loadingPanelController;
	private ServerRequest serverRequest;
	/// <summary>
	/// Comma-joined slot ids built by CallSetDeck for the deck organize request.
	/// </summary>
	private string sendDeckCharaId;

	private void Start()
	{
		Debug.Log("SetSelectDeckChara::Start()");
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		// 選択数初期化.
		dataContainer.deckData.selectedLength = 0;
		// コールバック設定	
		dataContainer.deckData.CharaSelectAction = UpdateSelectChara;
		dataContainer.deckData.CharaSelectAddAction = UpdateSelectCharaAdd;

		// The blocker starts hidden, and FirstDisplay shows it again if any slot is empty.
		disableImage.SetActive(false);

		// FirstDisplay must run after selectedLength is zeroed, since it adds one per filled slot;
		// with any empty slot the OK button stays disabled and the click blocker is shown.
		FirstDisplay();
	}

	private void FirstDisplay()
	{
		Debug.Log("SetSelectDeckChara::FirstDisplay()");
		for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			// A slot counts as empty when its character id is the empty string, as written by
			// SetMultipleSelectChara, AllRemove and the removal branch of UpdateSelectChara.
			if (string.Empty == dataContainer.deckData.multipleSelectChara[i])
			{
				okButton.interactable = false;
				selectCharaImage[i].gameObject.SetActive(false);
				selectCharaBackImage[i].gameObject.SetActive(false);
				selectJobImage[i].gameObject.SetActive(false);
				selectFlameImage[i].gameObject.SetActive(false);
				selectLevelText[i].gameObject.SetActive(false);
				selectLevelParam[i].gameObject.SetActive(false);
				selectFlash[i].gameObject.SetActive(false);
				disableImage.SetActive(true);
			}
			else
			{
				selectCharaImage[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.deckData.multipleSelectCharaImage[i]);
				selectFlameImage[i].GetComponent<Image>().sprite = ListCharaBase.getFlame(dataContainer.deckData.multipleSelectCharaPotential[i]);
				selectJobImage[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.deckData.multipleSelectJobImage[i]);
				selectLevelParam[i].GetComponent<Text>().text = dataContainer.deckData.multipleSelectCharaLevel[i]+string.Empty;
				// The Text returned by ListCharaBase.getLevelJobId replaces this array entry, so
				// later updates act on whatever object it returns.
				selectLevelParam[i] = ListCharaBase.getLevelJobId(selectLevelParam[i], dataContainer.deckData.multipleSelectCharaLevel[i], dataContainer.deckData.multipleSelectBaseJobId[i]);
				dataContainer.deckData.selectedLength++;
				// The flash marker is shown only for slots whose base job id is nonzero.
				if (dataContainer.deckData.multipleSelectBaseJobId[i] == 0) {
					selectFlash[i].SetActive(false);
				} else {
					selectFlash[i].SetActive(true);
				}
			}
		}		
	}

	/// <summary>
	/// Rebuilds every slot from the deckData arrays, refreshes the character list, then enables OK
	/// only when selectedLength has reached deckCharaMaxNum.
	/// </summary>
	public void UpdateDisplay()
	{
		Debug.Log("SetSelectDeckChara::UpdateDisplay()");
		for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			// Here emptiness is judged by the image id rather than the character id; every
			// clearing path in this file resets both together.
			if (string.Empty != dataContainer.deckData.multipleSelectCharaImage[i])
			{
				selectCharaImage[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.deckData.multipleSelectCharaImage[i]);
				selectFlameImage[i].GetComponent<Image>().sprite = ListCharaBase.getFlame(dataContainer.deckData.multipleSelectCharaPotential[i]);
				selectJobImage[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.deckData.multipleSelectJobImage[i]);
				selectLevelParam[i].GetComponent<Text>().text = dataContainer.deckData.multipleSelectCharaLevel[i]+string.Empty;
				selectLevelParam[i] = ListCharaBase.getLevelJobId(selectLevelParam[i], dataContainer.deckData.multipleSelectCharaLevel[i], dataContainer.deckData.multipleSelectBaseJobId[i]);
				if (dataContainer.deckData.multipleSelectBaseJobId[i] == 0) {
					selectFlash[i].SetActive(false);
				} else {
					selectFlash[i].SetActive(true);
				}
				selectCharaImage[i].gameObject.SetActive(true);
				selectCharaBackImage[i].gameObject.SetActive(true);
				selectFlameImage[i].gameObject.SetActive(true);
				selectLevelText[i].gameObject.SetActive(true);
				selectLevelParam[i].gameObject.SetActive(true);
				selectJobImage[i].gameObject.SetActive(true);
			}
			else
			{
				selectCharaImage[i].gameObject.SetActive(false);
				selectCharaBackImage[i].gameObject.SetActive(false);
				selectFlameImage[i].gameObject.SetActive(false);
				selectLevelText[i].gameObject.SetActive(false);
				selectLevelParam[i].gameObject.SetActive(false);
				selectJobImage[i].gameObject.SetActive(false);
				selectFlash[i].gameObject.SetActive(false);
			}
		}
		charaList.PublicUpdateList();
		// ★入力待ち.
		if (ConstantValue.Party.deckCharaMaxNum > dataContainer.deckData.selectedLength) {
			okButton.interactable = false;
			disableImage.SetActive(true);
		} else {
			okButton.interactable = true;
			disableImage.SetActive(false);
		}
	}

	/// <summary>
	/// Toggles a character: if its id already occupies a slot, that slot is cleared and the display
	/// refreshed; otherwise the id and images go into the first empty slot without refreshing.
	/// </summary>
	private void UpdateSelectChara(int charaId, string charaImageId, string jobImage)
	{
		Debug.Log("SetSelectDeckChara::UpdateSelectChara() charaId:"+charaId+", charaImageId:"+charaImageId);
		// 選択キャラを除去.
		for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			if (charaId.ToString() == dataContainer.deckData.multipleSelectChara[i])
			{
				dataContainer.deckData.multipleSelectChara[i] = string.Empty;
				dataContainer.deckData.multipleSelectCharaImage[i] = string.Empty;
				dataContainer.deckData.multipleSelectCharaPotential[i] = string.Empty;
				dataContainer.deckData.multipleSelectCharaLevel[i] = 0;
				dataContainer.deckData.multipleSelectJobImage[i] = string.Empty;
				dataContainer.deckData.multipleSelectBaseJobId[i] = 0;
				UpdateDisplay();
				return;
			}
		}
		// 選択キャラを追加.
		for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			// Potential, level and base job are left for UpdateSelectCharaAdd, which matches this
			// id and refreshes the display; if no slot is empty the character is not added.
			if (string.Empty == dataContainer.deckData.multipleSelectChara[i])
			{
				dataContainer.deckData.multipleSelectChara[i] = charaId.ToString();
				dataContainer.deckData.multipleSelectCharaImage[i] = charaImageId;
				dataContainer.deckData.multipleSelectJobImage[i] = jobImage;
				return;
			}
		}
	}
	
	/// <summary>
	/// Fills potential, level and base job for the slot holding charaId and refreshes; an id that
	/// is in no slot changes nothing.
	/// </summary>
	private void UpdateSelectCharaAdd(int charaId, int potentialLevelId, int level, int baseJob)
	{
		Debug.Log("SetSelectDeckChara::UpdateSelectChara() potential:" + potentialLevelId + ", level:" + level);
		// 選択キャラの情報を更新.
		for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			if (charaId.ToString() == dataContainer.deckData.multipleSelectChara[i])
			{
				dataContainer.deckData.multipleSelectCharaPotential[i] = potentialLevelId.ToString();
				dataContainer.deckData.multipleSelectCharaLevel[i] = level;
				dataContainer.deckData.multipleSelectBaseJobId[i] = baseJob;
				UpdateDisplay();
				return;
			}
		}
	}


	public void AllRemove()
	{
		Debug.Log("SetSelectDeckChara::AllRemove()");
		// 選択キャラをすべて除去.
		for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			dataContainer.deckData.multipleSelectChara[i] = string.Empty;
			dataContainer.deckData.multipleSelectCharaImage[i] = string.Empty;
			dataContainer.deckData.multipleSelectCharaPotential[i] = string.Empty;
			dataContainer.deckData.multipleSelectCharaLevel[i] = 0;
			dataContainer.deckData.multipleSelectJobImage[i] = string.Empty;
			dataContainer.deckData.multipleSelectBaseJobId[i] = 0;
		}
		// The count is reset together with the cleared slots so UpdateDisplay disables OK.
		dataContainer.deckData.selectedLength = 0;
		UpdateDisplay();
	}

	public void CallSetDeck()
	{
		// Joins exactly deckCharaMaxNum slot ids in slot order, keeping empty slots as empty
		// entries; with three slots holding "12", "" and "34" the result is "12,,34".
		sendDeckCharaId = string.Join(",", dataContainer.deckData.multipleSelectChara, 0, ConstantValue.Party.deckCharaMaxNum);


		// The loading overlay stays up until one of the two callbacks hides it.
		loadingPanelController.EnableLoadingIconAndBackground();
		//-デッキ並び替え
		serverRequest.PostDeckOrganize(dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].id, sendDeckCharaId, CallSetDeckSucceeded, CallSetDeckFailed);
	}

	private void CallSetDeckSucceeded()
	{
		Debug.Log("SetSelectDeckChara::CallSetDeckSucceeded()");
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// 一括編成画面を閉じる
		this.GetComponent<MultipleCharaSelect>().isPhaseShift = true;
		// The flag is set on the MultipleCharaSelect attached to this object before the serialized
		// one handles the back action.
		multipleCharaSelect.OnClickBackButton();
	}

	private void CallSetDeckFailed(string errorCode)
	{
		Debug.Log("SetSelectDeckChara::CallSetDeckFailed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// On failure the screen is left through the TransitionButton on the server request object.
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
