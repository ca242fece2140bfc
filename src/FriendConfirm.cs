/*
 * Fills a friend confirmation panel on start from the helper entry of the shared DataContainer's
 * result data. Icon, name, level, frame, rank and job image all come from that one record, and a
 * flash effect is toggled by character type. Start must run first so dataContainer is set before
 * ShowFriendParam reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendConfirm : MonoBehaviour
{
	// パラメータ
	[SerializeField]
	private Text friendNameParam;

	[SerializeField]
	private Text friendCharaLevel;

	[SerializeField]
	private Text friendRank;

	[SerializeField]
	private Image friendCharaIcon;

	[SerializeField]
	private Image friendFlameIcon;

	[SerializeField]
	private Image jobImage;

	[SerializeField]
	private GameObject flashAnime;

	// -----------------------------------------------------------------------
	// プライベートメソッド
	// -----------------------------------------------------------------------

    private DataContainer dataContainer;

	// 初期化
	void Start()
	{
        //フレンドに表示するセーブデータの情報を取得する
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        ShowFriendParam();
 	}

	// フレンド情報表示
	private void ShowFriendParam()
	{
		// アイコン画像表示
		friendCharaIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.helperInfo.image2);

		// ネーム表示
		friendNameParam.text = dataContainer.resultData.helperInfo.userName;

		// LV表示
		friendCharaLevel.text = dataContainer.resultData.helperInfo.level.ToString();
        // The label first gets the plain level number. ListCharaBase.getLevel then receives that
        // Text with the level and character type, and the Text it returns replaces the field.
        friendCharaLevel = ListCharaBase.getLevel(friendCharaLevel, dataContainer.resultData.helperInfo.level, dataContainer.resultData.helperInfo.characterType);

        // Flame表示
        friendFlameIcon.sprite = ListCharaBase.getFlame(dataContainer.resultData.helperInfo.potentialLevelId.ToString());

        // Rank表示
        friendRank.text = dataContainer.resultData.helperInfo.rank.ToString();

		jobImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.helperInfo.jobImage);

        // The flash shows only for character types above 1; types 1, 0 or lower hide it.
        if (1 >= dataContainer.resultData.helperInfo.characterType) {
            flashAnime.SetActive(false);
        } else {
            flashAnime.SetActive(true);
        }
	}
}
