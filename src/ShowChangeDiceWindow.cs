/*
 * Dice exchange panel. When shown, PanelUpdate raises a loading overlay and requests the dice list
 * from the server. On success it shows the equipped dice in both the before and after slots, marks
 * which dice suit the selected character, refreshes the DiceList and calls the caller's success
 * callback. On failure it calls the failure callback and runs the server object's transition.
 * AfterDiceChange later shows the chosen dice and enables the change button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowChangeDiceWindow : TransitionPanel
{
    [System.NonSerialized]
    public Transform itemList;

    [System.NonSerialized]
    public eShowListType showListType;

    [SerializeField]
    private Image beforeDiceImage;

    [SerializeField]
    private Image afterDiceImage;

    [SerializeField]
    private Image beforeDiceFrame;

    [SerializeField]
    private Image afterDiceFrame;

    [SerializeField]
    private TransitionButton sortButtonTransition;

    [SerializeField]
    private GameObject disableImage;

    [SerializeField]
    private Button changeButton;

	private ServerRequest serverRequest;

	private DataContainer dataContainer;

    /// <summary>
    /// Callbacks handed to PanelUpdate, kept until the server request answers.
    /// </summary>
    private System.Action succeeded;

    private System.Action failed;

    private GameObject loadingPanelController;

    void Awake() {
        // Requires a child at ListMasterMask/ListMaster/DiceList, and a ServerRequest on the
        // ServerConnectionManager object.
        itemList = transform.Find("ListMasterMask/ListMaster/DiceList");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        showListType = eShowListType.None;
    }

    protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj) {
        Debug.Log("ShowChangeDiceWindow::PanelUpdate()");
        loadingPanelController = GameObject.FindWithTag("LoadingPanel");
        loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();

        this.succeeded = succeeded;
        this.failed = failed;

        // The panel is completed only when one of the two handlers below calls succeeded or
        // failed.
        serverRequest.GetDiceList(GetDiceListSucceeded, GetDiceListFailed);
    }

    private void GetDiceListSucceeded()
    {
        Debug.Log("ShowChangeDiceWindow::GetDiceListSucceeded()");

		//初期パネル表示
        BeforeDiceFirstDisp ();

        //サーバーから取得したUserDiceData情報を再構成
        dataContainer.diceListData.equipNum = 0;
        dataContainer.diceListData.equipSelectCount = 0;
        // Rules in order: diceTypeId 1 or jobId 0 always counts as equipped; otherwise the dice
        // must match the selected character's job or base job. Example: with job 3 and base job 3,
        // dice (type 1, job 5), (type 2, job 0) and (type 2, job 7) give true, true, false and
        // equipNum 2.
        for(int i=0; i<dataContainer.diceListData.userDices.Length; i++){
            if (dataContainer.diceListData.userDices[i].diceTypeId == 1) {
                //ノーマルサイズは装備済扱いにしておく
                dataContainer.diceListData.userDices[i].isEquip = true;
                dataContainer.diceListData.equipNum += 1;
            } else if (dataContainer.diceListData.userDices[i].jobId == 0) {
                //全職装備はEquip扱い
                dataContainer.diceListData.userDices[i].isEquip = true;
                dataContainer.diceListData.equipNum += 1;
            } else if(dataContainer.diceListData.userDices[i].jobId == dataContainer.diceListData.selectCharaJobId ||
             dataContainer.diceListData.userDices[i].jobId == dataContainer.diceListData.selectCharaBaseJobId){
                dataContainer.diceListData.userDices[i].isEquip = true;
                dataContainer.diceListData.equipNum += 1;
            }else{
                //いずれにも該当しない
                dataContainer.diceListData.userDices[i].isEquip = false;
            }
        }

        // DiceList情報更新
        GetComponent<DiceList>().SetEquipScroll ();

        // The overlay is hidden before succeeded runs; on failure the order is reversed.
        loadingPanelController.GetComponent<LoadingPanelController>().DisableLoadingIconAndBackground(false);
		
        succeeded();
    }

    private void GetDiceListFailed(string errorCode)
    {
        Debug.Log("ShowChangeDiceWindow::GetDiceListFailed()");

        failed();

        loadingPanelController.GetComponent<LoadingPanelController>().DisableLoadingIconAndBackground(false);

        // After the failure callback, the ServerRequest object's own TransitionButton runs, so
        // that object must carry one.
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    // ソートボタン ===========================================
    public void OnClickSortButton()
    {
        Debug.Log("ShowChangeDiceWindow::OnClickSortButton()");

		if(null != sortButtonTransition) {
            // Stores DiceList.PublicUpdateList as the sort callback before opening the sort
            // screen.
            dataContainer.SortUpdateAction = GetComponent<DiceList>().PublicUpdateList;
			sortButtonTransition.DoTransition();
		} else {
			Debug.LogError("ShowCharaListWindow::OnClickSortButton() sortButtonTransition is null");
		}
    }

    //交換ボタン===========================================
    public void OnClickChangeButton()
    {
        Debug.Log("ShowChangeDiceWindow::OnClickChangeButton()");
        changeButton.GetComponent<TransitionButton>().DoTransition();
    }

    //交換前の状態になるように調整する===========================================
    public void BeforeDiceFirstDisp()
    {
        Debug.Log("ShowChangeDiceWindow::BeforeDiceFirstDisp()");
        // Picks the first dice whose id or diceId equals equipmentDiceId and shows it in both
        // slots. The frame is the job frame when jobId is non-zero and the normal one otherwise.
        // The change button stays disabled and the disable image shown until AfterDiceChange. With
        // no match nothing changes, and beforeDiceNum and selectDiceListNum keep earlier values.
        for(int i=0; i<dataContainer.diceListData.userDices.Length; i++){
            if(dataContainer.diceListData.userDices[i].id == dataContainer.diceListData.equipmentDiceId || dataContainer.diceListData.userDices[i].diceId == dataContainer.diceListData.equipmentDiceId){
                dataContainer.diceListData.beforeDiceNum = i;//取ったリストのデータ番号
                beforeDiceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.diceListData.userDices[dataContainer.diceListData.beforeDiceNum].image1);
                afterDiceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.diceListData.userDices[dataContainer.diceListData.beforeDiceNum].image1);

                //背景表示するファイルが異なるので、最初に分岐
                if(dataContainer.diceListData.userDices[dataContainer.diceListData.beforeDiceNum].jobId != 0){
                    beforeDiceFrame.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceBaseFrameJob");
                    afterDiceFrame.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceBaseFrameJob");
                }else{
                    beforeDiceFrame.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceBaseFrameNormal");
                    afterDiceFrame.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceBaseFrameNormal");

                }
                disableImage.SetActive(true);
                changeButton.interactable = false;
                dataContainer.diceListData.selectDiceListNum = i;// 交換用変数に記録
                break;
            }
        }
    }
    // 交換後の状態を表示
    public void AfterDiceChange()
    {
        Debug.Log("ShowChangeDiceWindow::AfterDiceChange()");
        //交換用変数からデータを取る
        afterDiceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.diceListData.userDices[dataContainer.diceListData.afterDiceNum].image1);

        if(dataContainer.diceListData.userDices[dataContainer.diceListData.afterDiceNum].jobId != 0){
            afterDiceFrame.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceBaseFrameJob");
        }else{
            afterDiceFrame.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceBaseFrameNormal");

        }
        disableImage.SetActive(false);
        changeButton.interactable = true;

    }
}
