/*
 * Shows a confirmation panel for the characters marked for sale and sends the sale to the server.
 * Start creates one frame prefab per selected character, and DispSellCharaFrame fills the frames
 * in list order with images, level, background and the id to send. SellCharaRun posts the ids. On
 * success it chains a character list request and a user data request, then clears the shared
 * selection, rebuilds the list scroller and transitions away. A failure at any step hides the
 * loading panel and runs the transition on the ServerRequest object for error handling.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SellChara : MonoBehaviour
{
    [SerializeField] private Text sellCoinParam;
    [SerializeField] private Transform sellCharaFrame;
    private DataContainer dataContainer;
    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;
    private DispUserData userParam;
    private Text charaIdText;
    private CharaSelectPopup charaSelectPopup;
    private GameObject[] sellCharaBase;
    private string ucids;
    private string[] sendCharaId;
    /// <summary>
    /// Next free slot in sellCharaBase and sendCharaId; it counts up from zero as selected entries
    /// are found.
    /// </summary>
    private int selectedCount;

    // Use this for initialization
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        // Both arrays are sized from selectedLength, so that count must equal the number of true
        // entries in isSelected. Otherwise filling the slots goes out of range or leaves ids
        // unset.
        sellCharaBase = new GameObject[dataContainer.listWindowData.selectedLength];     //選択数だけフレームベースを作る
        sendCharaId = new string[dataContainer.listWindowData.selectedLength];          //サーバーに送る変数
        sellCoinParam.text = dataContainer.listWindowData.totalPrice.ToString();

        for (int i = 0; i < dataContainer.listWindowData.selectedLength; i++)
        {
            sellCharaBase[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Party/Popup/SellCharaBase", transform.position, Quaternion.identity);
            sellCharaBase[i].transform.SetParent(sellCharaFrame, false);
        }

        DispSellCharaFrame();
    }

    private void DispSellCharaFrame()
    {
        Debug.Log("SellChara::DispSellCharaFrame()");
        for (int i = 0; i < dataContainer.listWindowData.isSelected.Length; i++)
        {
            if (dataContainer.listWindowData.isSelected[i]) //ユーザがキャラを選択していたらこの処理を通る
            {
                //背景に売却用キャラ画像表示
                sellCharaBase[selectedCount].transform.Find("ImageMask/SellCharaImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaListData.userCharacters[i].image2);
				sellCharaBase[selectedCount].transform.Find("JobImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaListData.userCharacters[i].jobImage1);
				sendCharaId[selectedCount] = dataContainer.charaListData.userCharacters[i].id.ToString();	//交換ポイントをサーバーに送信するためユーザ使用キャラクターIDを格納
                //売却用キャラのレベル
                Text level = sellCharaBase[selectedCount].transform.Find("LevelParam").GetComponent<Text>();
                level.text = dataContainer.charaListData.userCharacters[i].level.ToString();
                // getLevelJobId gets both the level and baseJobId to colour the label, and its
                // return value replaces the local reference.
                level = ListCharaBase.getLevelJobId(level, dataContainer.charaListData.userCharacters[i].level, dataContainer.charaListData.userCharacters[i].baseJobId);//レベルの色を決める

				// A baseJobId of 1 or less hides the back pattern; higher values show it.
				if(dataContainer.charaListData.userCharacters[i].baseJobId <= 1){
					sellCharaBase[selectedCount].transform.Find("ImageMask/BackPattern").gameObject.SetActive(false);
				}else{
					sellCharaBase[selectedCount].transform.Find("ImageMask/BackPattern").gameObject.SetActive(true);
			    }
				// The background frame sprite is chosen by the potential level id in string form.
				sellCharaBase[selectedCount].transform.Find("CharaBackground").GetComponent<Image>().sprite = ListCharaBase.getFlame(dataContainer.charaListData.userCharacters[i].potentialLevelId.ToString());//キャラ背景
				selectedCount++;
            }
        }
    }

    public void SellCharaRun()
    {
        Debug.Log("SellChara::SellCharaRun()");

        loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();

        // Ids are joined in frame order, so two selected characters with ids 12 and 34 give
        // "12,34".
        ucids = string.Join(",", sendCharaId, 0, sendCharaId.Length);

        // The loading panel stays up until one of the chained requests ends in a success or
        // failure callback.
        serverRequest.PostSellChara(ucids, SellCharaSucceeded, SellCharaFailed);
    }

    private void SellCharaSucceeded()
    {
        Debug.Log("SellChara::SellCharaSucceeded()");
        // Refetches the character list, then the user data, before any UI is reset.
        serverRequest.GetCharaList(GetCharaListSucceeded, GetCharaListFailed);
    }

    private void SellCharaFailed(string errorCode)
    {
        Debug.Log("SellChara::SellCharaFailed()");
        // Each failure handler hides the loading panel and hands over to the TransitionButton on
        // the ServerRequest object; errorCode is only received, not used.
        loadingPanelController.DisableLoadingIconAndBackground(false);   //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition(); //エラー処理
    }

    private void GetCharaListSucceeded()
    {
        Debug.Log("SellChara::SellCharaSucceeded()");
        serverRequest.GetUserData(GetUserDataSucceeded, GetUserDataFailed);
    }

    private void GetCharaListFailed(string errorCode)
    {
        Debug.Log("SellChara::SellCharaFailed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);   //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition(); //エラー処理
    }

    private void GetUserDataSucceeded()
    {
        Debug.Log("SellChara::GetUserDataSucceeded()");

        userParam = GameObject.FindWithTag("UserParam").GetComponent<DispUserData>();
        userParam.DispUserDataRun();
        loadingPanelController.DisableLoadingIconAndBackground(false);             //ローディング表示済み

        //データ更新
        dataContainer.listWindowData.isSelected = new bool[dataContainer.charaListData.userCharacters.Length];    //売却一覧を更新
        dataContainer.listWindowData.selectedLength = 0;                    //選択数を0へ

        // Every list object is destroyed and the head counters are zeroed, so SetScroll starts the
        // list again from the top.
        for (int i = 0; i < dataContainer.listWindowData.charaList.obj.Length; i++)
        {
            Destroy(dataContainer.listWindowData.charaList.obj[i]);   //生成したオブジェクトを全削除
        }
        dataContainer.listWindowData.charaList.Content.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f); //スクローラの位置をリセット

        dataContainer.listWindowData.charaList.beforeheadCount = 0;
        dataContainer.listWindowData.charaList.headCount = 0;

        // The SellCharaWindow refresh that follows sees selectedLength at zero and shows disabled
        // buttons and a zero total. It needs an active object with that name.
        dataContainer.listWindowData.charaList.SetScroll();                 //スクローラバーの長さ更新

		//売却枚数表示
		GameObject.Find("SellCharaWindow").GetComponent<SellButtonStateSwitching>().SwicthRunPublic();

        this.GetComponent<TransitionButton>().DoTransition();
    }

    private void GetUserDataFailed(string errorCode)
    {
        Debug.Log("SellChara::GetUserDataFailed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);             //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition(); //エラー処理
    }
}
