/*
 * Fills the multi-play friend-request list from resultData.membersInfo, one pre-wired list item
 * per member. Every serialized array is indexed by the same slot number, so listItem,
 * friendButton, the text and image arrays and flashAnime must line up slot for slot. Start fills
 * the list only for a multi quest; any other type only logs and leaves the items as set in the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カジノでのフレンド申請確認用のポップアップ
/// </summary>
public class ShowMultiFriendRequestPopup : MonoBehaviour {

    /// <summary>
    /// フレンド申請を送ることができるアイテム一覧。
    /// </summary>
    [SerializeField]
    private GameObject[] listItem;
    /// <summary>
    /// フレンドリクエストボタン格納
    /// </summary>
    [SerializeField]
    private GameObject[] friendButton;
    /// <summary>
    /// 表示するフレンドアイテムのフレンド名を格納する変数
    /// </summary>
    [SerializeField]
    private Text[] friendNameParam;
    /// <summary>
    /// 表示するフレンドアイテムのキャラのレベルを格納する変数
    /// </summary>
    [SerializeField]
    private Text[] friendCharaLevel;
    /// <summary>
    /// 表示するフレンドアイテムのフレンドのランクを格納する変数
    /// </summary>
    [SerializeField]
    private Text[] friendRank;
    /// <summary>
    /// 表示するフレンドアイテムのキャラのアイコンを格納する配列
    /// </summary>
    [SerializeField]
    private Image[] friendCharaIcon;
    /// <summary>
    /// 表示するフレンドアイテムの潜在フレームのを格納する配列
    /// </summary>
    [SerializeField]
    private Image[] friendFlameIcon;
    /// <summary>
    /// 表示するフレンドアイテムの職業アイコンを格納する配列
    /// </summary>
    [SerializeField]
    private Image[] jobImage;
    /// <summary>
    /// エモートが発生したことを示すアニメーションを格納する配列
    /// </summary>
    [SerializeField]
    private GameObject[] flashAnime;

    private DataContainer dataContainer;

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        switch (dataContainer.questData.questType) {
            case eQuestType.multi:
                ShowFriendRequestParam();
                break;
            default:
                Debug.Log("ShowFriendRequestPopup::Start() eQuestType is None");
                break;
        }
    }

    /// <summary>
    /// フレンド申請ポップアップの、ユーザの流れる情報＆ボタンアクティブ表示
    /// </summary>
    private void ShowFriendRequestParam() {
        //表示する情報が入ったダータフィールドをDataContainerから取得
        Debug.Log("ShowFriendRequestPopup::ShowFriendRequestParam()");

        //フレンドを表示するフィールドをいったんすべて非表示にする
        for(int i = 0; i < dataContainer.resultData.isSendRequestButton.Length; i++) {
            // Every slot covered by isSendRequestButton is hidden first, so listItem must be at
            // least that long; each member then re-shows its own slot, and any leftover slot stays
            // hidden.
            listItem[i].SetActive(false);
        }

        for (int i = 0; i < dataContainer.resultData.membersInfo.Length; i++) {
            // Member i always uses slot i, so membersInfo must be no longer than any of the
            // serialized arrays.
            listItem[i].SetActive(true);
            //ユーザ名の表示
            friendNameParam[i].text = dataContainer.resultData.membersInfo[i].userName;
            //レベルの表示
            friendCharaLevel[i].text = dataContainer.resultData.membersInfo[i].level.ToString();
            //界放ハンターならSSSS
            friendCharaLevel[i] = ListCharaBase.getLevel(friendCharaLevel[i], dataContainer.resultData.membersInfo[i].level, dataContainer.resultData.membersInfo[i].characterType);
            //ランクの表示
            friendRank[i].text = dataContainer.resultData.membersInfo[i].rank.ToString();
            //キャラのアイコン表示
            friendCharaIcon[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.membersInfo[i].image2);
            //潜在フレーム表示
            friendFlameIcon[i].sprite = ListCharaBase.getFlame(dataContainer.resultData.membersInfo[i].potentialLevelId.ToString());
            //AFのアイコン表示
            jobImage[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.membersInfo[i].jobImage);

            //活性化＆非活性化の分岐
            if (dataContainer.resultData.membersInfo[i].friendRequestable == 0 || dataContainer.resultData.membersInfo[i].isFriend == 1) {
                // The request button is hidden when the member cannot receive a request
                // (friendRequestable 0) or is already a friend (isFriend 1); e.g.
                // friendRequestable 1 with isFriend 0 shows it.
                friendButton[i].SetActive(false);
            }else {
                friendButton[i].SetActive(true);
            }

            //描画しているキャラが界放ハンターかそうでないか
            if (dataContainer.resultData.membersInfo[i].characterType <= 1) {
                // characterType 0 or 1, or any lower value, hides the flash animation; 2 or above
                // shows it.
                flashAnime[i].SetActive(false);
            } else {
                flashAnime[i].SetActive(true);
            }
        }
    }
}
