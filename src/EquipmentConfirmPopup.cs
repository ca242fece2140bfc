/*
 * Confirms equipping the selected dice and sends the change to the server. Start caches the shared
 * data, the ServerRequest and the tagged loading panel, so it must run before ChangeAction. A
 * confirmed change shows the loading overlay, posts a friend-dice or deck-dice change, then
 * re-fetches the user's decks. Only once that fetch succeeds is the equipped id stored and the
 * lists refreshed. Either failure hides the overlay and runs the transition on the ServerRequest's
 * object instead of this popup's.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentConfirmPopup : MonoBehaviour {
    private ServerRequest serverRequest;

    [SerializeField]
    private Text selectDiceName;
    private LoadingPanelController loadingPanelController;
    private DataContainer dataContainer;
    /// <summary>
    /// Remembers the requested id because the success callbacks take no arguments;
    /// GetDecksSucceeded later writes it as the equipped dice.
    /// </summary>
    private int selectedDiceId;

    private void Start() {
        Debug.Log("EquipmentConfirmPopup::Start()");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        selectDiceName.text = dataContainer.diceListData.selectDiceName + "を\n装備しますか？";
    }

    public void OnclickYESButton() {
        ChangeAction(dataContainer.diceListData.selectDiceId);
    }


    public void ChangeAction(int changeDiceId) {
        selectedDiceId = changeDiceId;

        //ロード開始
        loadingPanelController.EnableLoadingIconAndBackground();
        // Friend dice need only the dice id; deck dice also send the selected deck and its slot as
        // selectDeckBaseNum + 1, so base 0 is sent as 1.
        if (dataContainer.diceListData.isFriend)
        {
            //サーバーに送信
            serverRequest.PostChangeFriendDice(changeDiceId, ChangeDiceSucceeded, ChangeDiceFailed);
        }
        else
        {
            //サーバーに送信
            serverRequest.PostChangeDeckDice(dataContainer.deckData.selectDeckId, dataContainer.deckData.selectDeckBaseNum + 1, changeDiceId, ChangeDiceSucceeded, ChangeDiceFailed);
        }
        

    }

    void ChangeDiceSucceeded() {
        Debug.Log("ChangeDiceAction::DiceBaseActionSucceeded()");

        //ダイス変更に成功したので、ユーザーのデッキ情報を再取得
        serverRequest.GetUserDecks(GetDecksSucceeded, GetDecksFailed);
    }

    /// <summary>
    /// Whether the code is "121" or anything else, the same transition runs.
    /// </summary>
    void ChangeDiceFailed(string errorCode) {
        Debug.Log("ChangeDiceAction::DiceBaseActionFailed() errorCode:" + errorCode);

        //ロード終了
        loadingPanelController.DisableLoadingIconAndBackground(false);

        if("121" == errorCode) {
            serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
        else
        {
            serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
    }

    void GetDecksSucceeded() {
        Debug.Log("ChangeDiceAction::GetDecksSucceeded()");

        //ロード終了
        loadingPanelController.DisableLoadingIconAndBackground(false);
        dataContainer.diceListData.equipmentDiceId = selectedDiceId;
        dataContainer.listWindowData.UpdateDiceListAction();

        //装備中のダイスがわかるようにするため
        GameObject.Find("ChangeDice").GetComponent<ShowChangeDiceWindow>().BeforeDiceFirstDisp();

        gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    void GetDecksFailed(string errorCode) {
        Debug.Log("ChangeDiceAction::GetDecksFailed()");

        //ロード終了
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

}
