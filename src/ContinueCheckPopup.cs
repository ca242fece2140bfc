/*
 * Handles the popup that offers to continue a quest for sapphire. Start fills the message with the
 * player's sapphire count. OnClickContinue posts a continue request when the balance covers
 * ConstantValue.BossPhase.CountinueSapphireCnt. Otherwise it checks the maintenance status and
 * then moves to the shop guide or the maintenance popup. Each callback hides the loading overlay
 * that OnClickContinue shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueCheckPopup : MonoBehaviour
{
    [SerializeField]
    private Text messageText;

    private ServerRequest serverRequest;    //　サーバーにリクエストを送るため

    private LoadingPanelController loadingPanelController;

    private TransitionButton QuestShopTransitionBtn;
    private TransitionButton ShopMeintenanceBtn;

    void Start()
    {
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        // Both transition targets are found by child paths under Window/YesButton, so those
        // objects must exist in the popup prefab.
        QuestShopTransitionBtn = transform.Find("Window/YesButton/GotoSappireEmptyGuide").GetComponent<TransitionButton>();
        ShopMeintenanceBtn = transform.Find("Window/YesButton/GotoMaintenancePopup").GetComponent<TransitionButton>();

        int amount = SingletonMonoBehaviour<DataContainer>.Instance.userData.Sapphire;

        // Replaces the "XX" placeholder in the authored text with the current sapphire count, for
        // example 25 gives "25". This happens once at Start.
        messageText.text =  messageText.text.Replace("XX", amount.ToString("0"));
    }

    public void OnClickContinue()
    {
        // The balance must be at least the continue cost. When it is short, the popup checks
        // maintenance before sending the player to the shop guide.
        if(ConstantValue.BossPhase.CountinueSapphireCnt <= SingletonMonoBehaviour<DataContainer>.Instance.userData.Sapphire)
        {
            loadingPanelController.EnableLoadingIconAndBackground();
            serverRequest.PostQuestContinue(SingletonMonoBehaviour<DataContainer>.Instance.questStartData.questCode, SuccessContinue, FailedContinue);
        }
        else
        {
            ServerRequest serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
            serverRequest.GetMaintenanceStatus(maintenanceSuccess, maintenanceStatusFailed, true, false);
            // The overlay is shown after the request is issued; both maintenance callbacks hide it
            // again.
            loadingPanelController.EnableLoadingIconAndBackground();
        }
    }

    private void maintenanceStatusFailed(string error)
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);

        // Only the exact error string "maintenance" leads to the maintenance popup. Any other
        // error uses the TransitionButton on the server connection object.
        if("maintenance" == error)
        {
            ShopMeintenanceBtn.DoTransition();
        }
        else
        {
            serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
    }

    private void maintenanceSuccess()
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);
        QuestShopTransitionBtn.DoTransition();
    }

    /// <summary>
    /// コンテニュー成功時の挙動
    /// </summary>
    private void SuccessContinue()
    {
        // The balance is reduced locally only after the server confirms. The overlay is then
        // hidden, and the quest's continue event fires last.
        SingletonMonoBehaviour<DataContainer>.Instance.userData.Sapphire -= ConstantValue.BossPhase.CountinueSapphireCnt;
        loadingPanelController.DisableLoadingIconAndBackground(false);
        SingletonMonoBehaviour<DataContainer>.Instance.questStartData.countinueEvent.Invoke();
    }

    /// <summary>
    /// コンテニュー失敗時の挙動
    /// </summary>
    /// <param name="error">エラー内容文字列</param>
    private void FailedContinue(string error)
    {
        // A failed continue only hides the overlay and logs the error. The sapphire and the popup
        // stay as they were.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        Debug.Log("ContinuePopup::FailedContinue() error=" + error);
    }
}
