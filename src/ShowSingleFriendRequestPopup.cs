/*
 * Fills the single-play friend-request popup from resultData.helperInfo: name, rank, level,
 * portrait, potential frame and job icon. It also adds a pending-approval note and a flash
 * animation depending on the helper. Start fills it only when the quest type is single; any other
 * type only logs and leaves the scene values in place.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一人ダンジョンでのフレンド申請確認用のポップアップ
/// </summary>
public class ShowSingleFriendRequestPopup : MonoBehaviour {

    /// <summary>
    /// 表示するフレンドのフレンド名を格納する変数
    /// </summary>
    [SerializeField]
    private Text friendNameParam;
    /// <summary>
    /// 表示するフレンドのキャラのレベルを格納する変数
    /// </summary>
    [SerializeField]
    private Text friendCharaLevel;
    /// <summary>
    /// 表示するフレンドのフレンドのランクを格納する変数
    /// </summary>
    [SerializeField]
    private Text friendRank;
    /// <summary>
    /// 表示するフレンドのキャラのアイコンを格納する変数
    /// </summary>
    [SerializeField]
    private Image friendCharaIcon;
    /// <summary>
    /// 表示するフレンドの潜在フレームを格納する変数
    /// </summary>
    [SerializeField]
    private Image friendFlameIcon;
    /// <summary>
    /// 非活性のときに表示されるテキスト
    /// </summary>
    [SerializeField]
    private Text descriptionText;
    /// <summary>
    /// 表示するフレンドの職業アイコンを格納する変数
    /// </summary>
    [SerializeField]
    private Image jobImage;
    /// <summary>
    /// エモートが発生したことを示すアニメーションを格納する変数
    /// </summary>
    [SerializeField]
    private GameObject flashAnime;

    /// <summary>
    /// データクラスのインスタンス
    /// </summary>
    private DataContainer dataContainer;

    /// <summary>
    /// FriendRequestPopup画面を出したときに呼ばれる初期処理
    /// </summary>
    void Start() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        switch (dataContainer.questData.questType) {
            case eQuestType.single:
                // Everything is filled in one pass at start, so later changes to helperInfo are
                // not reflected.
                ShowFriendRequestParam();
                break;
            default:
                Debug.Log("ShowFriendRequestPopup::Start() eQuestType is None");
                break;
        }
    }

    /// <summary>
    /// フレンド申請ポップアップの、ユーザの流れる情報＆非アクティブ表示
    /// </summary>
    private void ShowFriendRequestParam() {
        //表示する情報が入ったダータフィールドをDataContainerから取得
        Debug.Log("ShowFriendRequestPopup::ShowFriendRequestParam()");

        //ユーザ名の表示
        friendNameParam.text = dataContainer.resultData.helperInfo.userName;
        //ランクの表示
        friendRank.text = dataContainer.resultData.helperInfo.rank.ToString();
        //レベルの表示
        friendCharaLevel.text = dataContainer.resultData.helperInfo.level.ToString();
        //界放ハンターならSSSSで表示
        friendCharaLevel = ListCharaBase.getLevel(friendCharaLevel, dataContainer.resultData.helperInfo.level, dataContainer.resultData.helperInfo.characterType);
        //キャラのアイコン
        friendCharaIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.helperInfo.image2);
        //潜在フレーム
        friendFlameIcon.sprite = ListCharaBase.getFlame(dataContainer.resultData.helperInfo.potentialLevelId.ToString());
        //AFのアイコン
        jobImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.helperInfo.jobImage);
        //申請済みで承認待ちの場合は説明文を表示する
        if (dataContainer.resultData.helperInfo.friendRequestable == 0 && dataContainer.resultData.helperInfo.isFriend == 0) {
            // The serialized descriptionText reference is replaced by a Find on the
            // DescriptionText child, so the child with that name gets the text. The lookup happens
            // only when the helper cannot be requested (friendRequestable 0) and is not a friend
            // (isFriend 0); e.g. friendRequestable 0 with isFriend 1 leaves the description
            // unchanged.
            descriptionText = transform.Find("DescriptionText").GetComponent<Text>();
            descriptionText.text = "フレンド承認待ちです";
        }

        //描画しているキャラが界放ハンターかそうでないか
        if (dataContainer.resultData.helperInfo.characterType <= 1) {
            // characterType 0 or 1, or lower, hides the flash animation and 2 or above shows it,
            // the same threshold the multi-play list uses.
            flashAnime.SetActive(false);
        } else {
            flashAnime.SetActive(true);
        }
    }
}
