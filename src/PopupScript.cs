/*
 * Handles the present box and reward popups. PresentBoxList clears the scroll, builds up to ten
 * pooled PresentLabel objects from the presents in DataContainer and fills them from a head index.
 * A PresentLabel claims one present, while PresentGetAllConfirmPopup sends the ids of every
 * present in one request; both record their choice in presentBoxData.SelectAllGetFlg. The result
 * popups show the received and over-limit item texts stored in presentBoxData. The receive popup
 * moves on to the over-limit popup only when that text is non-empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PresentBoxList : MonoBehaviour {

	[System.NonSerialized]
	public GameObject[] obj;
	public GameObject Content;
	[SerializeField]
	private CommonScroll commonScroll;
	// プレゼント個数が0の時に表示
	[SerializeField]
	private GameObject presentNoneText;

	PresentLabel[] presentLabel;
	DataContainer dataContainer;

	int allCount;
	int headCount;
	/// <summary>
	/// This is the number of pooled labels. It is shrunk to allCount on a short list, and is
	/// recomputed on each SetScroll call.
	/// </summary>
	const int maxViewCount = 10;
	int viewCount = maxViewCount;

	void Init(){
		Debug.Log("PresentBoxList::Init() ");
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		// ClearScroll runs at the start of every SetScroll, before CreateScroll builds the new
		// labels.
		commonScroll.ClearScroll();
	}

	public void SetScroll (){
		Debug.Log("PresentBoxList::SetScroll() ");
		Init();
		if(dataContainer.presentBoxData.userPresents != null) {
			if(dataContainer.presentBoxData.userPresents.Length != 0) {
				presentNoneText.SetActive(false);
				allCount = dataContainer.presentBoxData.userPresents.Length;
				// For 4 presents the pool has 4 labels; for 25 it has 10.
				viewCount = Mathf.Min(maxViewCount, allCount);
				var prefabPath = "SamplePanels/Main/Home/Window/PresentLabel";
				obj = commonScroll.CreateScroll(prefabPath, viewCount, allCount, UpdateList);
				presentLabel = new PresentLabel[obj.Length];
				for (int i = 0; i< obj.Length ; i++) {
					presentLabel[i] = obj[i].GetComponent<PresentLabel>();
				}
				UpdateList();
			} else {
				Debug.Log("PresentBoxList::SetScroll() present is none");
				presentNoneText.SetActive(true);
			}
		} else {
			Debug.Log("PresentBoxList::SetScroll() present is none");
			presentNoneText.SetActive(true);
		}
    }

	/// <summary>
	/// Label i shows present i + cnt; headCount keeps cnt so PublicUpdataList can redraw at the
	/// same position.
	/// </summary>
	void UpdateList(int cnt = 0) {
		Debug.Log("PresentBoxList::UpdateList() cnt:" + cnt);
		headCount = cnt;
		for (int i = 0; i < viewCount ; i++) {
			presentLabel[i].UpdatePresent(i + headCount, dataContainer.presentBoxData, allCount);
		}
	}

	public void PublicUpdataList() {
		UpdateList(headCount);
	}
}

public class AchievementRewardConfirmPopup : MonoBehaviour {
	[SerializeField]
	private Text achievementRewardName;
	// Use this for initialization
	void Start () {
		// Shows the text stored by AchievementLabel.OnClickGetRewardButton, which is the
		// achievement's description.
		achievementRewardName.text = SingletonMonoBehaviour<DataContainer>.Instance.achievementListData.achievementRewardName;
	}
}

public class PresentLabel : MonoBehaviour {
	[SerializeField]
	private Image presentIcon;
	[SerializeField]
	private Text presentName;
	[SerializeField]
	private TMPro.TextMeshProUGUI presentCount;
	[SerializeField]
	private Text presentDescription;
	[SerializeField]
	private Text presentLimit;

	/// <summary>
	/// Id of the present this label currently shows; it changes whenever PresentBoxList refills the
	/// label.
	/// </summary>
	int presentId;

	public void UpdatePresent(int count, PresentBoxData presentBoxData, int allCount) {
		Debug.Log("PresentLabel::UpdatePresent()");
		presentId = presentBoxData.userPresents[count].id;
		presentName.text = presentBoxData.userPresents[count].name;
		presentCount.text = presentBoxData.userPresents[count].count.ToString();
		presentDescription.text = presentBoxData.userPresents[count].description;
		// The limit is shown as its raw string followed by "まで".
		presentLimit.text = presentBoxData.userPresents[count].timeLimit + "まで";
		// With no image name, the icon keeps whatever sprite it already had.
		if(presentBoxData.userPresents[count].image != null) {
			presentIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(presentBoxData.userPresents[count].image);
		} else {
			Debug.Log("PresentLabel::UpdatePresent() image is None");
		}
	}

	//報酬受取ボタン押下時処理
	public void OnClickGetPresentButton() {
		Debug.Log("PresentLabel::OnClickGetPresentButton()");
		// Clearing SelectAllGetFlg marks a single-present claim before
		// ShowPresentBoxWindow.GetPresent runs.
		SingletonMonoBehaviour<DataContainer>.Instance.presentBoxData.sendPresentId = presentId;
		SingletonMonoBehaviour<DataContainer>.Instance.presentBoxData.SelectAllGetFlg = false;
		GameObject.Find("PresentList").GetComponent<ShowPresentBoxWindow>().GetPresent();
	}
}

public class PresentGetAllConfirmPopup : MonoBehaviour {
	[SerializeField]
	private TransitionButton closeTransition;

	ServerRequest serverRequest;
	LoadingPanelController loadingPanelController;
	DataContainer dataContainer;
	// Use this for initialization
	void Start () {
		// Caches the request sender, loading panel and data container that OnClickOKButton uses.
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	//すべて受取ボタン押下時処理
	public void OnClickOKButton() {
		//宛先情報取得
		dataContainer.presentBoxData.sendPresentIds = new string[dataContainer.presentBoxData.userPresents.Length];
		// One id string is made per present, in list order; ids 3, 7 and 9 become "3,7,9", and an
		// empty list gives an empty string.
		for(int i = 0; i < dataContainer.presentBoxData.sendPresentIds.Length; i++) {
			dataContainer.presentBoxData.sendPresentIds[i] = dataContainer.presentBoxData.userPresents[i].id.ToString();
		}
		//CSVに変換
		string presentIds = string.Join(",", dataContainer.presentBoxData.sendPresentIds, 0, dataContainer.presentBoxData.sendPresentIds.Length);
		//ローディングアイコン表示
		loadingPanelController.EnableLoadingIconAndBackground();
		//すべて取得フラグオン
		dataContainer.presentBoxData.SelectAllGetFlg = true;
		//プレゼントボックス取得APIをリクエストし報酬受取
		serverRequest.PostPresentGet(presentIds, Succeeded, Failed);
	}

	/// <summary>
	/// On either result, the list window is told first and this popup is closed afterwards.
	/// </summary>
	void  Succeeded() {
		Debug.Log("PresentGetAllConfirmPopup::Succeeded()");
		GameObject.Find("PresentList").GetComponent<ShowPresentBoxWindow>().PresentGetSucceeded();
		closeTransition.DoTransition();
	}

	void Failed(string errorCode) {
		Debug.Log("PresentGetAllConfirmPopup::Failed()");
		GameObject.Find("PresentList").GetComponent<ShowPresentBoxWindow>().GetPresentFailed(errorCode);
		closeTransition.DoTransition();
	}
}

public class PrecentRecieve : MonoBehaviour {
	[SerializeField]
	private Text getListText;
	//プレゼント受取個数が上限を超えてた時の遷移
	[SerializeField]
	private TransitionButton LimitTransition;
	[SerializeField]
	private TransitionButton CloseTransition;

	void Start () {
		// Unlike the other classes here, this finds DataContainer by its tag rather than through
		// the singleton.
		DataContainer dataContainer = GameObject.FindWithTag("DataContainer").GetComponent<DataContainer>();
		getListText.text = dataContainer.presentBoxData.receivedItemString;
	}

	public void closeButton() {
		StartCoroutine(callTransition());
	}

	/// <summary>
	/// Polls once per frame until no transition is running, then picks the next popup: the
	/// over-limit list if limitItemString has text, otherwise the close transition.
	/// </summary>
	IEnumerator callTransition() {
		DataContainer dataContainer = GameObject.FindWithTag("DataContainer").GetComponent<DataContainer>();
		TransitionManager transitionManager= GameObject.Find("TransitionManager").GetComponent<TransitionManager>();
		while (transitionManager.IsTransitioning) {
			yield return null;
		}
		if(dataContainer.presentBoxData.limitItemString.Length > 0) {
			LimitTransition.DoTransition();
		} else {
			CloseTransition.DoTransition();
		}
	}
}

public class PrecentLimit : MonoBehaviour {
	[SerializeField]
	private Text getListText;
	[SerializeField]
	private TransitionButton CloseTransition;
	// Use this for initialization
	void Start () {
		DataContainer dataContainer = GameObject.FindWithTag("DataContainer").GetComponent<DataContainer>();
		getListText.text = dataContainer.presentBoxData.limitItemString;
	}

	public void closeButton() {
		CloseTransition.DoTransition();
	}
}
