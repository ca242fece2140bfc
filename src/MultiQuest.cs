// ====================================================================== // 
//  node   MultiQuest.cs                                                      // 
//  @brief   マルチクエスト(マップ選択)                                        // 
// ====================================================================== //
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BeerTown2.0 - MultiQuest.
/// </summary>
public class MultiQuest : MonoBehaviour {

    /// <summary> コード入力された文字列. </summary>
    [SerializeField]
    private Text CodeText;
    /// <summary>コードでマルチロビーに参加ボタン</summary>
    [SerializeField]
    private GameObject CodeJoinButton;
    /// <summary> 友達部屋にこのぶジョインさせるボタン.</summary>
    [SerializeField]
    private TransitionButton SearchFriendRoomButton;
    /// <summary> ランダムマッチングボタン.</summary>
    [SerializeField]
    private TransitionButton RandomMatchingButton;
    /// <summary> 部屋を作るボタン.</summary>
    [SerializeField]
    private TransitionButton CreateRoomButton;
    /// <summary> コードでの部屋が見つからない時のボタン. </summary>
    [SerializeField]
    private TransitionButton RoomCodeFailedTransition;

    /// <summary> 友達がだれかなーの基盤のなんか. </summary>
    private string[] friendList;
    /// <summary> 次のシーンに行っているかどうか.</summary>
    private bool isPhaseShift;

    /// <summary>サーバリクエスト</summary>
    private ServerRequest serverRequest;

    /// <summary>データコンテナ</summary>
    private DataContainer dataContainer;
    /// <summary>トランジションソースクラス</summary>
    private TransitionSource transitionSource;
    /// <summary>フォトンコントローラークラス</summary>
    private PhotonController photonController;
    /// <summary>ローディングコントローラー</summary>
    private LoadingPanelController loadingPanelController;

/// <summary>スタート</summary>
    private void Start() {

        // Switches the background music to the main theme as soon as this screen starts.
        SingletonMonoBehaviour<AudioManager>.Instance.TransitionBGM("BGM/MainTheme", true, 0.3f, 0.3f);

        Debug.Log("MultiQuest::Start() ");

        // Every reference cached here is used later by the click handlers and coroutines, so they
        // depend on Start having run first.
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        //ヘッダーのトランジション描画オブジェクト
        transitionSource = GameObject.FindWithTag("TransitionSourceManager").GetComponent<TransitionSource>();

        //フォトン
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        //ローディング画面
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        //サーバー通信クラス
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        //現在いるクエストのトップ画面を保存
        SingletonMonoBehaviour<DataContainer>.Instance.questData.questTopButton = eQuestTopButton.multiButton;

        // Starts false, so OnDestroy disconnects Photon unless a successful join, friend search or
        // random match sets it before the screen goes.
        isPhaseShift = false;

        //友達情報
        friendList = new string[3];
        friendList[0] = "TesterDebug";
        friendList[1] = "tester2";
        friendList[2] = "tester3";

        // The multiplayer tutorial modal is requested once per Start, with this component passed
        // in.
        TutorialGuide.ShowModal(this, "TutorialGuideMulti");
    }

    /// <summary>フォトンに接続</summary>
    private void ConnectPhoton() {

        // If already connected, only a lobby player sitting in a room is handled, by leaving it;
        // any other connected state is only logged, and the caller's wait loop then keeps polling
        // until its time limit.
        if (!photonController.IsConnect) {
            //接続してないなら
            photonController.Connect();
        }
        else {
            //接続しているなら
            //そのステートがロビーであり、部屋に入っていないなら
            if (photonController.InsideLobby) {
                // Leaving the room is what lets CheckPhotonConnection turn true, because it
                // requires the lobby state without a room.
                if (photonController.InRoom) {
                    //部屋の時は、退室
                    photonController.LeaveRoom();
                }
                else {
                    //部屋じゃない、エラー
                    Debug.Log("MultiQuest::ConnectPhoton() photon status InsideLobby not InRoom");
                }
            }
            else {
                // In this state nothing else is done and Connect is not retried, so the caller's
                // wait loop only ends when it times out.
                Debug.Log("MultiQuest::ConnectPhoton() photon status error not InsideLobby");
            }
        }
    }

    /// <summary>Destroy</summary>
    private void OnDestroy() {

        // Runs when the screen is destroyed, including after any of the transitions below.
        Debug.Log("MultiQuest::OnDestroy() ");

        // A true flag means the next screen needs the Photon session, so the connection is kept.
        if (isPhaseShift) {
            //ゲーム開始なら
            //切断しない
        }
        else {
            //今までのフェーズから移動するなら(交渉を中止した時)
            //切断する
            photonController.Disconnect();
        }
    }

    /// <summary>入室ボタンが押された時</summary>
    public void OnClickCodeJoinButton() {

        Debug.Log("MultiQuest::OnClickCodeJoinButton() " );

        // The loading panel stays up until WaitCodeJoin hides it, either after the join attempt or
        // when PhotonConnectionTimedOut fires.
        loadingPanelController.EnableLoadingIconAndBackground();

        // A coroutine is used because the wait for the Photon lobby spans several frames.
        StartCoroutine(WaitCodeJoin());
    }

    /// <summary>入室ボタンが押された時からの一連の流れ</summary>
    /// <returns></returns>
    private System.Collections.IEnumerator WaitCodeJoin() {

        // After the lobby is reached, the typed code goes to SetCodeJoinRoom. True sets
        // isPhaseShift and runs the code-join transition, false runs the room-not-found
        // transition, and either way the loading panel is hidden afterwards.
        Debug.Log("MultiQuest::WaitCodeJoin() " );

        //フォトンに接続
        ConnectPhoton();

        //接続が出来たかどうかをチェック(接続出来たならtrue)
        float startTime = Time.realtimeSinceStartup;
        // The condition is the lobby state without a room, which ConnectPhoton works toward by
        // connecting or by leaving a room.
        while (!CheckPhotonConnection()){
            // Polls once per frame; after ConstantValue.Common.timeOut seconds without the lobby
            // it gives up with the connection error.
            if (PhotonConnectionTimedOut(startTime)) yield break;
            // Yielding null resumes the loop on the next frame.
            yield return null;
        }

        //コードから部屋に入る処理
        if (photonController.SetCodeJoinRoom(CodeText.text)) {

            //同じ画面なら遷移させない
            isPhaseShift = true;

            //遷移オブジェクトを取得
            CodeJoinButton.GetComponent<TransitionButton>().DoTransition();
        }
        else {

            //コードで部屋に入れなかったときのカベ
            RoomCodeFailedTransition.DoTransition();
        }

        //ロード画面非表示
        loadingPanelController.DisableLoadingIconAndBackground();
    }

    /// <summary>友達検索ボタンクリック</summary>
    public void OnClickSearchFriendRoomButton() {

        // The loading panel stays up through the server request and the Photon wait. It is hidden
        // by OnReceiveFriendList, by the failure callback, or by the timeout.
        Debug.Log("MultiQuest::OnClickSearchFriendRoomButton() " );

        loadingPanelController.EnableLoadingIconAndBackground();

        // One of the two callbacks is passed to handle the server's answer, success or failure.
        serverRequest.GetFriendData(GetFriendListSucceeded, GetFriendListFailed);
    }

    //GetFriendDataが成功
    private void GetFriendListSucceeded() {

        Debug.Log("MultiQuest::GetFriendListSucceeded() " );

        // Photon is only connected after the friend data has arrived from the server.
        StartCoroutine(WaitFriendSearching());
    }

    //GetFriendDataが失敗
    private void GetFriendListFailed(string errorCode) {

        Debug.Log("MultiQuest::GetFriendListFailed() " );

        // Runs the transition attached to the ServerRequest object, the same one used for the
        // Photon timeout.
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();

        loadingPanelController.DisableLoadingIconAndBackground();
    }

    //友達の部屋探索
    private System.Collections.IEnumerator WaitFriendSearching() {

        //フォトンに接続
        ConnectPhoton();

        //接続が出来たかどうかをチェック(接続出来たならtrue)
        float startTime = Time.realtimeSinceStartup;
        // Once the lobby is reached, FriendSearch is started with OnReceiveFriendList as its
        // callback, and this coroutine ends there.
        while (!CheckPhotonConnection()) {
            // Same per-frame wait, with the same time limit, as the code join.
            if (PhotonConnectionTimedOut(startTime)) yield break;
            yield return null;
        }

        //友達の部屋IDが取得が成功した時
        photonController.FriendSearch(OnReceiveFriendList);
    }

    /// <summary>友達の部屋IDが取得が成功した時に</summary>
    /// <param name="result">取得結果</param>
    public void OnReceiveFriendList(bool result) {

        Debug.Log("MultiQuest::OnReceiveFriendList() result:" + result);

        // A false result hides the loading panel and stays on this screen, and the connection is
        // left to OnDestroy.
        if (result) {
            //フェーズ移行
            isPhaseShift = true;

            //画面遷移
            SearchFriendRoomButton.DoTransition();
        }
        else {
            //フォトン周りでエラーが起きているとき
        }

        // Runs for both results, closing the panel that OnClickSearchFriendRoomButton opened.
        loadingPanelController.DisableLoadingIconAndBackground();
    }


    /// <summary>ランダムマッチングボタンが押された</summary>
    public void OnClickRandomMatchingButton() {

        Debug.Log("MultiQuest::OnClickRandomMatchingButton() " );

        // Unlike the other two flows, the loading panel for random matching is opened inside the
        // coroutine.
        StartCoroutine(WaitRandomMatching());
    }

    //ランダムマッチングボタンが押されてからの一連の流れ
    private System.Collections.IEnumerator WaitRandomMatching() {

        Debug.Log("MultiQuest::WaitRandomMatching() " );

        loadingPanelController.EnableLoadingIconAndBackground();

        //フォトンに接続
        ConnectPhoton();

        //接続が出来たかどうかをチェック(接続出来たならtrue)
        float startTime = Time.realtimeSinceStartup;
        // After the lobby is reached, the room list is refreshed and the transition runs whatever
        // the list holds. RandomMatching shows its no-room text when the list is empty.
        while (!CheckPhotonConnection()) {
            // Same per-frame wait, with the same time limit, as the code join.
            if (PhotonConnectionTimedOut(startTime)) yield break;
            yield return null;
        }

        //部屋の情報を取得
        photonController.UpdateRandomMatchingRoomList();

        //フェーズ移行
        isPhaseShift = true;

        //遷移オブジェクトを取得
        RandomMatchingButton.DoTransition();

        // Hidden only on the success path; the timeout path hides it through
        // PhotonConnectionTimedOut.
        loadingPanelController.DisableLoadingIconAndBackground();
    }

    /// <summary>フォトンロビーに入れたか</summary>
    private bool CheckPhotonConnection() {

        // The wait loops call this every frame, so this log repeats each frame until the lobby is
        // reached.
        Debug.Log("MultiQuest::CheckPhotonConnection() ");

        // True only in the lobby state and outside any room.
        bool result = false;

        //そのステートがロビーであり、部屋に入っていないなら
        if (photonController.InsideLobby && !photonController.InRoom) {
            //接続が出来た時
            result = true;
        }

        return result;
    }

    /// <summary>ロビーに入れないまま時間切れなら、通信エラーを出してロード画面を消す</summary>
    private bool PhotonConnectionTimedOut(float startTime) {

        // Elapsed real time is compared with ConstantValue.Common.timeOut in seconds. For example,
        // with a start of 10.0 s and a limit of 5 s, a check at 15.0 s still returns false because
        // the test is <=, and a later frame returns true.
        if (Time.realtimeSinceStartup - startTime <= ConstantValue.Common.timeOut) {
            return false;
        }

        Debug.Log("MultiQuest::PhotonConnectionTimedOut() ");

        // On timeout the error transition runs and the loading panel is hidden. Returning true
        // makes the caller yield break, leaving isPhaseShift false, so OnDestroy disconnects.
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
        loadingPanelController.DisableLoadingIconAndBackground();
        return true;
    }


    //部屋を作るボタンクリック
    public void OnClickCreateRoomButton() {

        Debug.Log("MultiQuest::OnClickCreateRoomButton() " );

        // Only the first map's first world is checked, and only against the string "0".
        if ("0" == dataContainer.questProgressData.maps[0].worlds[0].multiClearedFlag) {
            //クリアフラグが０の時
            //トランジション名のファイルパスを作成
            dataContainer.questData.MultiMapNum = 0;
            // Both map and world are reset to 0, so WorldPath becomes
            // ".../DungeonPrefab/Map0_World0".
            dataContainer.questData.MultiWorldNum = 0;
            transitionSource.MapPath = "SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest";
            // The map number is read back after being set to 0, so only 0 can be built into the
            // path here.
            transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/Map" +
                dataContainer.questData.MultiMapNum + "_World0";
            //書き換え
            CreateRoomButton.PathList[2] = transitionSource.WorldPath;
        }
        else {
            //クリアフラグが1の時
            //とりあえず初期値のトランジション名にしとく(仮)
            dataContainer.questData.MultiMapNum = 0;
            // In this branch only the map number is reset and MultiWorldNum keeps its earlier
            // value. MapPath becomes ".../DungeonPrefab/Map0".
            transitionSource.MapPath = "SamplePanels/Main/Quest/DungeonPrefab/Map" + dataContainer.questData.MultiMapNum;
            // Entry 2 of CreateRoomButton.PathList is overwritten, so that list needs at least
            // three entries.
            CreateRoomButton.PathList[2] = transitionSource.MapPath;
        }

        // isPhaseShift is not set on this path, so if the transition destroys this screen,
        // OnDestroy calls Disconnect.
        CreateRoomButton.DoTransition();
    }
}
