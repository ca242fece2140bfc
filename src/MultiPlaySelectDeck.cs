/*
 * Joins the multiplayer room chosen on the room list once the player settles on a deck. Start
 * reconnects Photon if needed and builds, in code, a transition button to the multi quest top. The
 * decision button shows the loading panel, registers OnPhotonManagerCreate and asks Photon to join
 * the room by its id; that callback then moves on to the room. isPhaseShift tells OnDestroy
 * whether the screen is left through a transition, in which case the connection is kept.
 */
using UnityEngine;

public class MultiPlaySelectDeck : MonoBehaviour
{

    [SerializeField] private TransitionButton DecisionButton;         // 入室ボタン
    [SerializeField] private TransitionButton backButton;             // 戻るボタン
    private DataContainer dataContainer;
    private PhotonController photonController;
    private LoadingPanelController loadingPanelController;
    private TransitionButton multiQuestTopTransitionButton;
    /// <summary>
    /// Public and not serialized; true keeps the Photon connection when this object is destroyed.
    /// </summary>
    [System.NonSerialized] public bool isPhaseShift;    // フェイズシフト中

    private void Start()
    {
        Debug.Log("MultiPlaySelectDeck::Start() ");

        isPhaseShift = false;
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        // Added at runtime with the header, footer and multi quest window as its targets.
        this.multiQuestTopTransitionButton = this.gameObject.AddComponent<TransitionButton>();
        multiQuestTopTransitionButton.TransitionMode = TransitionMode.Transition;
        multiQuestTopTransitionButton.PathList = new System.Collections.Generic.List<string>();
        multiQuestTopTransitionButton.PathList.Add("SamplePanels/Main/Header");
        multiQuestTopTransitionButton.PathList.Add("SamplePanels/Main/Footer");
        multiQuestTopTransitionButton.PathList.Add("SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest");

        //　切断していた場合だけ再接続
        if (!photonController.IsConnect)
        {
            // Skips the connect call when a connection carried over from the previous screen.
            photonController.Connect();
        }
    }

    private void OnDestroy()
    {
        Debug.Log("MultiPlaySelectDeck::OnDestroy() ");
        // Disconnects unless a transition is under way. The create-event handler is removed in
        // both cases, so it cannot fire after this object is gone.
        if (isPhaseShift)
        {
            // 遷移中
        }
        else
        {
            // 非遷移中
            photonController.Disconnect();
        }
        //　仮置きでここでデリゲートを削除しています。
        photonController.DelPhotonManagerCreatEvent();
    }

    /// <summary>
    /// 戻るボタンを押した場合の処理
    /// </summary>
    public void OnClickBackButton()
    {
        Debug.Log("MultiPlaySelectDeck::OnClickBackButton() ");
        isPhaseShift = true;
        // Rewrites the back button's path through its ReplaceTransitionPath before moving.
        this.backButton.gameObject.GetComponent<ReplaceTransitionPath>().ReplacePath();
        this.backButton.DoTransition();
    }

    /// <summary>
    /// 　Photonマネージャー作成時
    /// </summary>
    private void OnPhotonManagerCreate()
    {
        // Reached through the create event registered in OnClickDecisionButton.
        Debug.Log("MultiPlaySelectDeck::OnPhotonManagerCreate() ");

        ShiftRoom();
    }

    /// <summary>
    /// 入室作用
    /// </summary>
    void ShiftRoom()
    {
        // Marks the transition before DoTransition so OnDestroy keeps the connection, and removes
        // the loading panel shown at join time.
        isPhaseShift = true;
        loadingPanelController.DisableLoadingIconAndBackground(false);
        this.DecisionButton.DoTransition();
    }

    /// <summary>
    /// 部屋参加ボタンのクリック処理
    /// </summary>
    public void OnClickDecisionButton()
    {
        // num comes from RoomInfoNum, which the room list sets on join; it must be inside
        // MultiRoomInfo or the lookup throws.
        Debug.Log("MultiPlaySelectDeck::OnclickJoinRoomButton() ");
        //　選択した部屋番号
        int num = dataContainer.dungeonMultiData.RoomInfoNum;
        //　入室成功を返す変数
        bool bRet = false;
        //　入室しようとしている部屋の名前
        string roomCode = dataContainer.dungeonMultiData.MultiRoomInfo[num].roomId;

        //　入室開始表示
        loadingPanelController.EnableLoadingIconAndBackground();

        //　イベントに追加するデリゲートを追加する為の処理　
        photonController.SetPhotonManagerCreatEvent(OnPhotonManagerCreate);

        //　入室処理
        bRet = photonController.JoinRoomByNumber(roomCode);
        Debug.Log("MultiPlaySelectDeck::ShiftReleasePhase() roomCode:" + roomCode + ", bRet:" + bRet);

        // A false result keeps this screen and removes the loading panel. On success the panel
        // stays until ShiftRoom runs.
        if (!bRet)
        {
            Debug.Log("MultiPlaySelectDeck::ShiftReleasePhase() roomName:" + roomCode + ", is not found error");

            //　ローディング表示を解除
            loadingPanelController.DisableLoadingIconAndBackground(false);
        }
    }
}
