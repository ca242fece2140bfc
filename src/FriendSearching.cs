/*
 * Shows the friend room list and refreshes it on request. Start gathers the Photon controller,
 * loading panel and server request, then builds the list. The refresh button fetches friend data
 * from the server, then asks Photon for friend rooms, and redraws only when the room info age
 * counter grew. UpdateList rebuilds the whole scroll when the room count changed. isPhaseShift
 * marks that the screen is being left through a transition, in which case OnDestroy keeps the
 * Photon link for the next screen.
 */
using UnityEngine;
using UnityEngine.Events;

public class FriendSearching : MonoBehaviour
{
    /// <summary>
    /// Upper bound on the rows created at once.
    /// </summary>
    private const int listMaxCount = 6;
    [SerializeField] private TransitionButton backButton;
    [SerializeField] private CommonScroll commonScroll; // クエストリストスクロール
    [SerializeField] private GameObject roomNoneTextObj;        // 本日の部屋なし

    private DataContainer dataContainer;
    private PhotonController photonController;
    private MultiRoomLabel[] multiRoomLabel;
    private GameObject[] multiRoomLabelObject;
    private ServerRequest serverRequest;
    private LoadingPanelController loadingPanelController;
    private int listViewCount;      // 一度に表示する数
    private int listAllCount;       // 全体数
    private int headCount;
    /// <summary>
    /// RoomInfoAge before a refresh; a larger value afterwards means the room info was replaced.
    /// </summary>
    private int prevAge;            // 更新前の世代数
    /// <summary>
    /// Set before each transition out, so OnDestroy leaves the Photon connection open.
    /// </summary>
    private bool isPhaseShift;    // フェイズシフト中

    private void Start()
    {
        Debug.Log("FriendSearching::Start() ");

        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        // Needs objects tagged PhotonController and LoadingPanel. FindWithTag returns null when
        // none exists, and GetComponent on that null then throws.
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        listViewCount = listMaxCount;
        isPhaseShift = false;
        SetScroll();
    }

    private void OnDestroy()
    {
        Debug.Log("FriendSearching::OnDestroy() ");
        // Leaving by the back or join buttons keeps the connection; any other destruction
        // disconnects.
        if (isPhaseShift)
        {
            // 遷移中
        }
        else
        {
            // 非遷移中
            photonController.Disconnect();
        }
    }

    /// <summary>
    /// 部屋参加ボタンのクリック処理
    /// </summary>
    /// <param name="num"></param>
    public void OnClickJoinButton(int num)
    {
        Debug.Log("FriendSearching::OnclickJoinRoomButton() num:" + num);
        isPhaseShift = true;
        // Index into MultiRoomInfo that the deck select screen later reads to get the room id.
        dataContainer.dungeonMultiData.RoomInfoNum = num;

        //　シーン切り替えまではPhotonを切断せずに引き継ぐ
        GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// 戻るボタンのクリック処理
    /// </summary>
    public void OnClickBackButton()
    {
        Debug.Log("FriendSearching::OnClickBackButton() ");
        isPhaseShift = true;
        this.backButton.DoTransition();
    }

    /// <summary>
    /// 部屋情報一覧更新
    /// </summary>
    public void OnClickRoomListUpdate()
    {
        // Input stays blocked by the loading panel until a handler releases it. The server friend
        // request runs first, then the Photon search.
        Debug.Log("FriendSearching::OnClickRoomListUpdate() ");

        // 更新前の世代数を記録
        prevAge = dataContainer.dungeonMultiData.RoomInfoAge;

        //　イベント停止
        loadingPanelController.EnableLoadingIconAndBackground();

        //フレンドリスト取得
        serverRequest.GetFriendData(GetFriendListSucceeded, GetFriendListFailed);
    }

    /// <summary>
    /// フレンドリスト取得成功ハンドラ
    /// </summary>
    private void GetFriendListSucceeded()
    {
        // Runs only after the server returned friend data; the Photon search result arrives in
        // OnReceiveFriendList.
        Debug.Log("FriendSearching::GetFriendListSucceeded() ");

        //フレンド取得
        photonController.FriendSearch(OnReceiveFriendList);
    }

    /// <summary>
    /// フレンドリスト取得失敗ハンドラ
    /// </summary>
    /// <param name="errorCode">エラーコード</param>
    private void GetFriendListFailed(string errorCode)
    {
        // isPhaseShift stays false here, so this screen's OnDestroy disconnects Photon after the
        // transition away.
        Debug.Log("MultiRoomLabel::GetFriendListFailed() ");

        //メニューに戻る
        this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();

        //イベント開放
        loadingPanelController.DisableLoadingIconAndBackground(false);
    }


    /// <summary>
    /// フレンド取得完了
    /// </summary>
    public void OnReceiveFriendList(bool result)
    {
        // Input is released whether or not the search succeeded. The list is redrawn only on
        // success with a newer age, for example age 3 before and 4 after.
        Debug.Log("FriendSearching::OnReceiveFriendList() result:" + result);

        // 結果
        if (result)
        {
            // RenewRoom関数起きた時に外から変更があった可能性がる
            if (prevAge < dataContainer.dungeonMultiData.RoomInfoAge)
            {
                // 部屋情報欄の更新
                UpdateList(headCount);
            }
        }

        //　イベント開放
        this.loadingPanelController.DisableLoadingIconAndBackground(false);
    }

    /// <summary>
    /// 　スクロール作用
    /// </summary>
    public void SetScroll()
    {
        // Destroys the old rows first so repeated calls do not stack rows in the scroll.
        Debug.Log("FriendSearching::SetScroll() ");

        // 以前のスクロールが残っていればそれを一度消す
        if (multiRoomLabelObject != null)
        {
            for (int i = 0; i < multiRoomLabelObject.Length; ++i)
            {
                Destroy(multiRoomLabelObject[i]);
            }
        }

        // 部屋リスト存在確認
        if (dataContainer.dungeonMultiData.MultiRoomInfo != null)
        {
            // 部屋リストに何か入っていたら非表示
            if (0 != dataContainer.dungeonMultiData.MultiRoomInfo.Length)
            {
                // An empty array leaves the none text in whatever state it already had.
                roomNoneTextObj.SetActive(false);
            }

            // （再設定）
            listViewCount = listMaxCount;

            // 部屋リスト数取得
            listAllCount = dataContainer.dungeonMultiData.MultiRoomInfo.Length;

            // 表示数が総数を超えないための制限付け
            if (listViewCount > listAllCount)
            {
                // Together with the next check this caps the rows at the room count: 4 rooms give
                // 4 rows, 10 rooms give 6.
                listViewCount = listAllCount;
            }

            // （とりあえず）クライアント側で最大6件表示する
            if (listMaxCount > listAllCount)
            {
                listViewCount = listAllCount;
            }

            // スクロールの作成
            multiRoomLabelObject = commonScroll.CreateScroll("SamplePanels/Main/Quest/MultiQuest/Window/MultiRoomLabel", listViewCount, listAllCount, UpdateList);
            multiRoomLabel = new MultiRoomLabel[multiRoomLabelObject.Length];

            // スクロール内オブジェクトの初期化
            for (int i = 0; i < multiRoomLabelObject.Length; i++)
            {
                multiRoomLabel[i] = multiRoomLabelObject[i].GetComponent<MultiRoomLabel>();
            }

            // Fills the new rows from head 0.
            UpdateList();
        }
        else
        {
            // 部屋リストがなければ部屋リストは作らない
            multiRoomLabelObject = new GameObject[0];
            // An empty array lets the destroy loop run safely on the next call.
            roomNoneTextObj.SetActive(true);
        }

    }

    /// <summary>
    ///　リストの表示更新
    /// </summary>
    /// <param name="cnt">表示開始位置</param>
    private void UpdateList(int cnt = 0)
    {
        Debug.Log("FriendSearching::UpdateList() cnt:" + cnt +", headCount:" + headCount);
        // Stored before the rebuild check so that OnReceiveFriendList refreshes the same page.
        headCount = cnt;

        //　部屋数が変わった、またはラベルが未生成ならスクロールを作り直す
        if (multiRoomLabel == null || listAllCount != dataContainer.dungeonMultiData.MultiRoomInfo.Length)
        {
            // A changed room count, for example 5 before and 7 now, rebuilds through SetScroll.
            // SetScroll then calls UpdateList with head 0 and matching counts, so this branch does
            // not repeat.
            listViewCount = dataContainer.dungeonMultiData.MultiRoomInfo.Length;
            SetScroll();

        }
        else
        {
            // スクロールの更新処理
            for (int i = 0; i < listViewCount; i++)
            {
                //　リストの更新(リストの更新、その他)
                multiRoomLabel[i].UpdateRoomLabel(i + headCount, dataContainer.dungeonMultiData.MultiRoomInfo, OnClickJoinButton);
            }
        }

    }
}
