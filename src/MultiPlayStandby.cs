/*
 * Runs the multiplayer room waiting screen. Start puts Photon in a fresh state, creates a room as
 * master when no Photon manager exists, and waits until the room name is known; it then shows the
 * room id and both recruit tags. The random and friend buttons flip the recruit flags through
 * PhotonController and redraw the tags. The static isPhaseShift flag, shared by every instance,
 * tells Start whether the previous screen handed over a live connection and tells OnDestroy
 * whether to dissolve the room and disconnect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayStandby : MonoBehaviour
{
    [SerializeField] private Image DispAroundImg;     // 目的表示枠
    [SerializeField] private Image DispFriendImg;     // 目的表示枠
    [SerializeField] private Text RoomCodeText;       // ルームID表示
    [SerializeField] private GameObject StartQuestButton;   // マルチ開始ボタン
    [SerializeField] private TransitionButton backButton;            // 戻る（トップへの遷移）ボタン
    [SerializeField] private SetMultipleSelectChara deckEditButton;        // デッキ選択ボタン

    private DungeonMultiData dungeonMultiData;  // マルチ情報
    private PhotonController photonController;  // フォトン参照
    /// <summary>
    /// Static, so a value set before the previous instance was destroyed is what the next Start
    /// reads; Start then resets it to false.
    /// </summary>
    [System.NonSerialized] public static bool isPhaseShift;   // フェイズシフト中

    private IEnumerator Start()
    {
        Debug.Log("MultiPlayStandby::Start() ");

        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        dungeonMultiData = SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData;

        // 通常解放画面を経由して本画面に来る
        // 通常解放画面を経由せずに本画面に来る

        // 通常解放画面を経由した場合
        if (!isPhaseShift)
        {
            Debug.Log(PhotonNetwork.connectionState.ToString());
            // Without a handover, any live connection is dropped and the manager renewed, so the
            // session starts fresh.
            if(ConnectionState.Disconnected != PhotonNetwork.connectionState)
            {
                Debug.Log("<color=red> force Disconnect </color>");
                PhotonNetwork.Disconnect();
                photonController.RenewPhotonManager();
            }

            // Waits frame by frame until Photon reports Disconnected, then renews the manager
            // again for the new session.
            yield return new WaitWhile(() => PhotonNetwork.connectionState != ConnectionState.Disconnected);

            photonController.RenewPhotonManager();
        }

        // 通常解放画面を経由しなかった場合
        isPhaseShift = false;

        // 部屋新規作成
        if (null == photonController.photonManager)
        {
            // No manager means no room yet, so this client becomes master and connects to create
            // one. With a manager, the handed-over room is kept.
            photonController.SetRoomMaster(true);
            photonController.Connect();
        }

        // ルームID変わらない
        bool isLoop = true;
        // Polls once per frame until the client is in a room and the label differs from RoomName,
        // then fills the screen once.
        while (isLoop)
        {
            if (photonController.InRoom)
            {
                if (RoomCodeText.text != dungeonMultiData.RoomName)
                {
                    isLoop = false;
                }
            }
            yield return null;
        }
        RoomCreateInitialize();
    }

    /// <summary>
    /// ルーム作成時の初期化処理
    /// </summary>
    private void RoomCreateInitialize()
    {
        Debug.Log("MultiPlayStandby::RoomCreateInitialize() ");
        RoomCodeText.text = "部屋ID:" + dungeonMultiData.RoomName;
        DispRandomImgColor();
        DispFriendImgColor();
    }

    private void OnDestroy()
    {
        Debug.Log("MultiPlayStandby::OnDestroy() ");
        // A handover keeps the room. Otherwise the master sends the dissolve request before
        // disconnecting.
        if (isPhaseShift)
        {
            // 遷移中
        }
        else
        {
            // 非遷移中

            //　マスタークライアントの場合、部屋削除パケットを送信する
            if (photonController.IsMasterClient)
            {
                photonController.photonManager.SndDissolutionRoom();
            }

            // 受けるパケットを削除させる
            photonController.Disconnect();
        }
    }

    /// <summary>
    /// 周囲募集ボタンのクリック処理
    /// </summary>
    public void OnDispRandomButton()
    {
        Debug.Log("MultiPlayStandby::OnDispAroundButton() " + dungeonMultiData.IsDispRandom);
        if (photonController.InRoom)
        {
            // Flags change only while in a room. DispRandomImgColor reads dungeonMultiData right
            // after the call, so the tag shows whatever value it holds then.
            photonController.SetRandomMatching(!dungeonMultiData.IsDispRandom);
            DispRandomImgColor();
        }
    }

    /// <summary>
    /// フレンド募集ボタンのクリック処理
    /// </summary>
    public void OnDispFriendButton()
    {
        Debug.Log("MultiPlayStandby::OnDispFriendButton() " + dungeonMultiData.IsDispFriend);
        if (photonController.InRoom)
        {
            // Same handling as the random recruit button, applied to the friend flag.
            photonController.SetFriendSearch(!dungeonMultiData.IsDispFriend);
            DispFriendImgColor();
        }
    }

    /// <summary>
    /// マルチステージケンスト開始ボタンのクリック処理
    /// </summary>
    public void OnClickStarQuestButton()
    {
        // isPhaseShift is set before the transition so OnDestroy keeps the room and connection for
        // the quest.
        photonController.changeStatus();
        isPhaseShift = true;
        this.StartQuestButton.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// 周囲募集のタグ表示を制御する
    /// </summary>
    private void DispRandomImgColor()
    {
        Debug.Log("MultiPlayStandby::DispRandomImgColor() dungeonMultiData.IsDispRandom:" + dungeonMultiData.IsDispRandom);
        if (dungeonMultiData.IsDispRandom)
        {
            this.DispAroundImg.gameObject.SetActive(true);
        }
        else
        {
            this.DispAroundImg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// フレンド募集のタグ表示を制御する
    /// </summary>
    private void DispFriendImgColor()
    {
        Debug.Log("MultiPlayStandby::DispFriendImgColor() dungeonMultiData.IsDispFriend:" + dungeonMultiData.IsDispFriend);
        if (dungeonMultiData.IsDispFriend)
        {
            this.DispFriendImg.gameObject.SetActive(true);
        }
        else
        {
            this.DispFriendImg.gameObject.SetActive(false);
        }
    }

    public void OnClickBackButton()
    {
        Debug.Log("MultipleCharaSelect::OnClickBackButton() ");
        // isPhaseShift is not set here, so leaving by back runs the dissolve and disconnect in
        // OnDestroy.
        this.backButton.DoTransition();
    }

    public void OnClickDeckEditButton()
    {
        Debug.Log("MultiPlaySelectDeck::OnClickDeckEditButton() ");
        // Deck editing keeps the room, and the next Start skips the forced reconnect.
        isPhaseShift = true;
        this.deckEditButton.SetAndTransition();
    }
}
