/*
 * Loads one dice's details from the server and then opens the dice detail popup. SetId takes the
 * owner uid and dice id either from the selected helper or from the player's own uid and a label.
 * It records the source in isHelper and shows the loading panel while the request runs. Succeeded
 * sets isConnected before the popup opens, while Failed passes control to the ServerRequest
 * object's transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetDeckDiceId : MonoBehaviour
{
    [SerializeField]
    private TransitionButton transitionButton;
    [SerializeField]
    private Text diceIdParam;
    [SerializeField]
    private bool isHelper;

    private DataContainer dataContainer;
    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;

    // Use this for initialization
    void Start()
    {
        Debug.Log("SetDeckDiceId::Start()");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    }

    public void SetId()
    {
        Debug.Log("SetDeckDiceId::SetId()");

        // Mode and path are set before the request, but the popup only opens from Succeeded.
        transitionButton.TransitionMode = TransitionMode.OpenPopup;
        transitionButton.Path = "SamplePanels/Main/Party/Popup/DiceDetailPopup";

        string tmpUid;
        int tmpDiceId;

        if (isHelper)
        {
            tmpUid = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].uid;
            tmpDiceId = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].userDiceId;
        }
        else
        {
            tmpUid = dataContainer.userData.Uid;
            // The label must hold an integer dice id, or int.Parse throws.
            tmpDiceId = int.Parse(diceIdParam.text);
        }

        dataContainer.diceListData.isHelper = isHelper;

        loadingPanelController.EnableLoadingIconAndBackground();
        serverRequest.GetDiceDetail(tmpUid, tmpDiceId, Succeeded, Failed);
    }

    private void Succeeded()
    {
        Debug.Log("SetDeckDiceId::Succeeded()");
        loadingPanelController.DisableLoadingIconAndBackground(false);                                       //ローディング表示済み

        // SetListDiceId sets this flag false when it opens the same popup without a request.
        dataContainer.diceListData.isConnected = true;

        transitionButton.DoTransition();
    }

    private void Failed(string errorCode)
    {
        Debug.Log("SetDeckDiceId::Failed() errorCode:" + errorCode);
        loadingPanelController.DisableLoadingIconAndBackground(false);                                       //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition(); //エラー処理
    }
}
