/*
 * Confirm popup for restoring stamina with sapphire. Start picks one of two layouts. When stamina
 * is above its maximum, it shows the lack text with a single OK button. Otherwise it shows the
 * confirm text with yes and cancel buttons. Pressing yes with a positive sapphire balance posts
 * the recovery, then refetches user data, refreshes the on-screen user values and fires the yes
 * button's own transition. With no sapphire, it goes to the sapphire purchase transition. A
 * failure in either request clears the loading overlay and shows the shared error transition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecoveryStaminaConfirmPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject yesButton;

    [SerializeField]
    private GameObject cancelButton;

    [SerializeField]
    private GameObject maxStaminaOKButton;

    [SerializeField]
    private GameObject confirmText;

    [SerializeField]
    private GameObject LackText;

    [SerializeField]
    private TransitionButton buySapphireTransition;

    // サーバー通信クラス
    private ServerRequest serverRequest;

    private LoadingPanelController loadingPanelController;

    private DataContainer dataContainer;

    // Use this for initialization
    void Start()
    {
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        // サーバリクエスト
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        // データコンテナ
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        // The comparison is strict, so stamina exactly at the maximum still shows the confirm
        // layout.
        if (dataContainer.userData.Stamina > dataContainer.userData.MaxStamina)
        {
            confirmText.SetActive(false);
            LackText.SetActive(true);
            maxStaminaOKButton.SetActive(true);
            yesButton.SetActive(false);
            cancelButton.SetActive(false);
        }
        else
        {
            confirmText.SetActive(true);
            LackText.SetActive(false);
            maxStaminaOKButton.SetActive(false);
            yesButton.SetActive(true);
            cancelButton.SetActive(true);
        }
    }

    // スタミナ回復を行う
    public void OnClickRecovStamina()
    {
        Debug.Log("RecoveryStaminaConfirmPopup::OnClickRecovStamina()");

        // Only checks that the balance is above zero, not that it covers a particular cost. The
        // server call decides the result.
        if (0 < SingletonMonoBehaviour<DataContainer>.Instance.userData.Sapphire)
        {
            loadingPanelController.EnableLoadingIconAndBackground();
            serverRequest.PostRecovStamina(RecovSucceeded, Failed);
        }
        else
        {
            buySapphireTransition.DoTransition();
        }
    }

    private void RecovSucceeded()
    {
        Debug.Log("RecoveryStaminaConfirmPopup::RecovSucceeded()");
        // The user-data fetch is chained after recovery so the display refreshed in
        // UserDataSucceeded shows the server's new values.
        serverRequest.GetUserData(UserDataSucceeded, Failed);
    }

    private void UserDataSucceeded()
    {
        Debug.Log("RecoveryStaminaConfirmPopup::UserDataSucceeded()");
        GameObject.FindWithTag("UserParam").GetComponent<DispUserData>().DispUserDataRun();
        loadingPanelController.DisableLoadingIconAndBackground(false);
        // The yes button needs its own TransitionButton, which drives the move away after success.
        yesButton.GetComponent<TransitionButton>().DoTransition();
    }

    private void Failed(string errorCode)
    {
        Debug.Log("RecoveryStaminaConfirmPopup::Failed()");
        // プレイヤーのステータス取得に失敗
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
