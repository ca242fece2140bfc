/*
 * Lists the rooms in DungeonMultiData.MultiRoomInfo as a scroll of MultiRoomLabel entries, with at
 * most six labels and a no-room text when nothing is found. SetScroll destroys any earlier labels,
 * builds new ones through CommonScroll.CreateScroll with UpdateList as its callback, and fills
 * them. UpdateList rewrites each label from headCount onward, or rebuilds through SetScroll when
 * the room count no longer matches. Picking a room stores its index and transitions, and
 * isPhaseShift decides whether OnDestroy disconnects Photon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>ランダムマッチングクラス</summary>
public class RandomMatching : MonoBehaviour {

    /// <summary>スクロールに表示する最大枚数.</summary>
    private const int listMaxCount = 6;
    [SerializeField]
    private TransitionButton backButton;
    [SerializeField]
    private CommonScroll commonScroll;
    [SerializeField]
    private GameObject roomNoneTextObj;
    /// <summary>DataContainer</summary>
    private DataContainer dataContainer;

    private PhotonController photonController;

    /// <summary>各MultiRoomLabelを参照する変数</summary>
    private MultiRoomLabel[] multiRoomLabel;

    /// <summary>MultiRoomLabelのオブジェクトを参照する変数</summary>
    private GameObject[] multiRoomLabelObject;

    /// <summary>リストの表示数.</summary>
    private int listViewCount;

    /// <summary>リストの総数.</summary>
    private int listAllCount;

    /// <summary> クエストの数の頭数</summary>
    private int headCount;

    /// <summary>次のシーンに行っているかどうか.</summary>
    private bool isPhaseShift;

    /// <summary>Start.</summary>
    void Start() {

        Debug.Log("RandomMatching::Start() ");

        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();

        //リストの表示数
        //スクロールを表示したい数
        listViewCount = listMaxCount;

        // Starts false, so leaving without picking a room or pressing back makes OnDestroy
        // disconnect Photon.
        isPhaseShift = false;

        //スクロール生成
        this.SetScroll();
    }

    /// <summary>Destroy</summary>
    private void OnDestroy() {

        Debug.Log("RandomMatching::OnDestroy() ");

        // Both the join and back handlers set the flag before their transition, which keeps the
        // connection when either one is used.
        if (isPhaseShift) {
            //ゲーム開始なら
            //切断しない
        } else {
            //今までのフェーズから移動するなら(交渉を中止した時)
            //切断する
            photonController.Disconnect();
        }
    }

    /// <summary>スクロールで出した部屋のうちの一つが押された</summary>
    public void OnClickJoinButton(int num) {

        Debug.Log("RandomMatching::OnClickJoinButton() ");

        //遷移する情報を作成
        isPhaseShift = true;
        // num is the MultiRoomInfo index the clicked label reported, kept in the data container
        // for the next screen.
        dataContainer.dungeonMultiData.RoomInfoNum = num;
        gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>「戻る」ボタンが押された時に遷移する処理(こっちは現状無い)</summary>
    public void OnClickBackButton() {

        Debug.Log("RandomMatching::OnClickBackButton() ");

        isPhaseShift = true;

        // backButton is serialized, so it is assigned on the object rather than looked up in code.
        backButton.DoTransition();
    }

    //部屋情報更新押した時
    public void OnClickRoomListUpdate() {

        Debug.Log("RandomMatching::OnClickRoomListUpdate() ");

        // The age is read before the update. The labels are redrawn, keeping the current head
        // index, only if RoomInfoAge has grown by the time UpdateRandomMatchingRoomList returns.
        int roomInfoAge = dataContainer.dungeonMultiData.RoomInfoAge;

        //MultiRoomInfoを更新
        photonController.UpdateRandomMatchingRoomList();

        //部屋情報が更新されたら
        if (roomInfoAge < dataContainer.dungeonMultiData.RoomInfoAge) {
            //それを反映
            UpdateList(headCount);
        }
    }

    /// <summary>スクロールを作る</summary>
    public void SetScroll() {

        Debug.Log("RandomMatching::SetScroll() ");

        // Labels from an earlier build are destroyed first, so a rebuild never stacks new labels
        // on old ones.
        if (multiRoomLabelObject != null) {
            for (int i = 0; i < multiRoomLabelObject.Length; i++) {
                Destroy(multiRoomLabelObject[i]);
            }
        }

        //インゲームで使えない問題があるので配列の有無チェック
        if (dataContainer.dungeonMultiData.MultiRoomInfo != null) {

            //部屋が空じゃない時
            if (dataContainer.dungeonMultiData.MultiRoomInfo.Length != 0) {
                //ルーム検索一つでもあればRoomNoneTextをOFF
                roomNoneTextObj.SetActive(false);
            }
            else {
                //ルーム検索一つもなければRoomNoneTextをON
                roomNoneTextObj.SetActive(true);
            }

            //リストの表示数
            listViewCount = listMaxCount;
            //リストの総数を数える
            listAllCount = dataContainer.dungeonMultiData.MultiRoomInfo.Length;

            //リストの表示数がリストの総数を超えていたら、合わせる
            if (listViewCount > listAllCount) {
                // The label count is capped at the room count. For example, 4 rooms give 4 labels
                // and 10 rooms give 6.
                listViewCount = listAllCount;
            }

            if (listMaxCount > listAllCount) {
                listViewCount = listAllCount;
            }

            //クエスト情報プレハブ作成
            multiRoomLabelObject = commonScroll.CreateScroll(
                 "SamplePanels/Main/Quest/MultiQuest/Window/MultiRoomLabel",
                 listViewCount,
                 listAllCount,
                 UpdateList);
            // Label components are gathered in the same order as their objects, so label i matches
            // object i.
            multiRoomLabel = new MultiRoomLabel[multiRoomLabelObject.Length];

            for (int num = 0; num < multiRoomLabelObject.Length; num++) {
                multiRoomLabel[num] = multiRoomLabelObject[num].GetComponent<MultiRoomLabel>();
            }

            //クエスト更新
            UpdateList(0);
        } else {
            // With no room array, an empty object array is kept, so the next SetScroll has nothing
            // to destroy.
            multiRoomLabelObject = new GameObject[0];
            //ルーム検索一つもなければRoomNoneTextをON
            roomNoneTextObj.SetActive(true);
        }
    }

    /// <summary>データコンテナを書き換える</summary>
    /// <param name="cnt">表示の先頭インデックス.</param>
    private void UpdateList(int cnt = 0) {

        // When SetScroll calls this, the labels exist and listAllCount has just been set to the
        // room count, so the rewrite branch runs instead of another rebuild.
        Debug.Log("RandomMatching::UpdateList() cnt:" + cnt + ", headCount:" + headCount);

        // headCount is kept so that OnClickRoomListUpdate can redraw from the same position.
        headCount = cnt;

        //ルームの数が変わった、またはラベルが未生成
        if(multiRoomLabel == null
            || listAllCount != dataContainer.dungeonMultiData.MultiRoomInfo.Length) {
            // When the room count no longer matches the scroll total, or no labels exist yet, the whole
            // scroll is rebuilt instead of rewriting labels.
            listViewCount = dataContainer.dungeonMultiData.MultiRoomInfo.Length;
            //リストを再生成
            SetScroll();
        }
        else {

            // Label i shows room i + headCount. For example, with headCount 2 and 6 labels, the
            // rooms at indices 2 to 7 are shown.
            for (int i = 0; i < listViewCount; i++) {
                multiRoomLabel[i].UpdateRoomLabel(
                    i + headCount,
                    dataContainer.dungeonMultiData.MultiRoomInfo,
                    OnClickJoinButton);
            }
        }
    }
}
