/*
 * Builds the scrolling achievement list. AchievementList takes the achievements from
 * DataContainer, has CommonScroll create a pool of at most ten AchievementLabel objects, and fills
 * each label with the entry at its index plus the scroll's head index. Each label shows a name,
 * description, progress and reward button. Pressing the button stores the entry's id and
 * description in DataContainer and asks ShowAchievementListWindow to claim the reward. A null or
 * empty list shows the placeholder text instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementLabel : MonoBehaviour {
	[SerializeField]
	private Text achievementName;
	[SerializeField]
	private Text achievementCount;
	[SerializeField]
	private Text achievementNowCount;

	[SerializeField]
	private Text achievementDescription;

	[SerializeField]
	private Image progressGauge;

	[SerializeField]
	private GameObject disableImage;

	[SerializeField]
	private Button getButton;

	/// <summary>
	/// An id of zero marks an entry that cannot be claimed: the disabled overlay is shown and the
	/// button is turned off.
	/// </summary>
	int achievementId;
	float progressLength;

	// initialize each achievement label
	public void UpdateAchievement(int count, AchievementListData achievementListData, int allCount) {
		achievementId = achievementListData.achievements[count].userAchievementId;
		achievementName.text = achievementListData.achievements[count].name;
		achievementDescription.text = achievementListData.achievements[count].description;

		//現在の達成回数が目標の達成回数を超えていたら目標の達成回数に統一する
		if(achievementListData.achievements[count].count <= achievementListData.achievements[count].nowCount) {
			achievementListData.achievements[count].nowCount = achievementListData.achievements[count].count;
		}
		achievementNowCount.text = achievementListData.achievements[count].nowCount.ToString();
		achievementCount.text = achievementListData.achievements[count].count.ToString();
		// The gauge is scaled on x by the fraction reached; 3 of 10 gives a scale of 0.3.
		progressLength = (float)achievementListData.achievements[count].nowCount / (float)achievementListData.achievements[count].count;
		progressGauge.transform.localScale = new Vector3(progressLength,1,1);
		if(achievementId != 0) {
			disableImage.SetActive(false);
			getButton.interactable = true;
		} else {
			disableImage.SetActive(true);
			getButton.interactable = false;
		}
	}

	//クリア時の報酬取得ボタン押下時処理
	public void OnClickGetRewardButton() {
		// The description, not the name, is stored as the reward name that
		// AchievementRewardConfirmPopup later displays; GetReward reads sendAchievementId.
		SingletonMonoBehaviour<DataContainer>.Instance.achievementListData.sendAchievementId = achievementId;
		SingletonMonoBehaviour<DataContainer>.Instance.achievementListData.achievementRewardName = achievementDescription.text;
		GameObject.Find("AchievementList").GetComponent<ShowAchievementListWindow>().GetReward();
	}
}

public class AchievementList : MonoBehaviour {
	[System.NonSerialized]
	public GameObject[] obj;
	public GameObject Content;
	[SerializeField]
	private CommonScroll commonScroll;
	// アチーブメントが設定されていない時に表示される
	[SerializeField]
	private GameObject achievementNoneText;

	AchievementLabel[] achievementLabel;
	DataContainer dataContainer;

	int allCount;
	int headCount;
	int viewCount = 10;

	void Init(){
		Debug.Log("AchievementList::Init() ");
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	public void SetScroll (){
		Debug.Log("AchievementList::SetScroll() ");
		Init();
		if(dataContainer.achievementListData.achievements != null) {
			if(dataContainer.achievementListData.achievements.Length != 0) {
				achievementNoneText.SetActive(false);
				allCount = dataContainer.achievementListData.achievements.Length;
				// With fewer achievements than labels, the pool shrinks to one label per
				// achievement.
				if (viewCount > allCount) {
					viewCount = allCount;
				}
				var prefabPath = "SamplePanels/Main/Home/Window/AchievementLabel";
				obj = commonScroll.CreateScroll(prefabPath, viewCount, allCount, UpdateList);
				achievementLabel = new AchievementLabel[obj.Length];
				// Caches each label's component so UpdateList can refill the labels directly.
				for (int i = 0; i< obj.Length ; i++) {
					achievementLabel[i] = obj[i].GetComponent<AchievementLabel>();
				}
				UpdateList();
			} else {
				Debug.Log("AchievementList::SetScroll() achievement is none");
				achievementNoneText.SetActive(true);
			}
		} else {
			Debug.Log("AchievementList::SetScroll() achievement is none");
			achievementNoneText.SetActive(true);
		}
	}

	/// <summary>
	/// Label i shows entry i + cnt, so with cnt 5 and ten labels it shows entries 5 through 14.
	/// headCount keeps cnt for PublicUpdataList.
	/// </summary>
	void UpdateList(int cnt = 0) {
		Debug.Log("AchievementList::UpdateList() cnt:" + cnt);
		headCount = cnt;
		for (int i = 0; i < viewCount ; i++) {
			achievementLabel[i].UpdateAchievement(i + headCount, dataContainer.achievementListData, allCount);
		}
	}

	public void PublicUpdataList() {
		UpdateList(headCount);
	}
}
