/*
 * Fills one helper row from HelperData: name, rank, level, icons, frame and a friend or adventurer
 * badge. Each value is read through helperListIndex, so the display order can differ from the list
 * order. The resolved index is copied into the child CharaImageButton so that holding the image
 * selects the same helper. OnClickButton stores that index and opens the helper select popup,
 * using the DataContainer found by tag in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelperLabel : MonoBehaviour
{
	[SerializeField]
	private Text charaLevel;

	[SerializeField]
	private Text userRank;

	[SerializeField]
	private Text userName;

	[SerializeField]
	private Image charaFrame;

	[SerializeField]
	private GameObject adventurerImage;
	[SerializeField]
	private GameObject friendImage;

	[SerializeField]
	private Image helperIcon;

	[SerializeField]
	private Image jobIcon;

	[SerializeField]
	private Image diceIcon;

	[SerializeField]
	private GameObject flashAnime;

	private DataContainer dataContainer;    // ほんとはここに書いては駄目　関数処理だから

	private TransitionButton transitionButton;   // ほんとはここに書いては駄目　関数処理だから

	public int indexNum;

	public string CharaLevel {
		set { charaLevel.text = value; }
		get { return charaLevel.text; }
	}

	public string UserRank {
		set { userRank.text = value; }
		get { return userRank.text; }
	}

	public string UserName {
		set { userName.text = value; }
		get { return userName.text; }
	}

	private void Start()
	{
		dataContainer     = GameObject.FindWithTag("DataContainer").GetComponent<DataContainer>();                // ここに書くのでトランジションしてシーンが切り替わったら消える (いや切り替わる時ってシーンが切れた時だから関係ない？)
		transitionButton   = GetComponent<TransitionButton>();
	}

	public void UpdateHelper(int count, HelperData helperData, int allCount)
	{
		// count is the row position. helperListIndex[count] gives the helperList entry, and that
		// entry index is what gets stored.
		indexNum            = helperData.helperListIndex[count];

		userName.text          = helperData.helperList[helperData.helperListIndex[count]].userName;
		userRank.text          = helperData.helperList[helperData.helperListIndex[count]].rank.ToString();
		// The level text is set first and then passed through ListCharaBase.getLevel with the
		// character type; the returned Text replaces the field.
		charaLevel.text        = helperData.helperList[helperData.helperListIndex[count]].level.ToString();
		charaLevel             = ListCharaBase.getLevel (charaLevel, helperData.helperList[helperData.helperListIndex[count]].level, helperData.helperList[helperData.helperListIndex[count]].character_type);
		helperIcon.sprite      = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(helperData.helperList[helperData.helperListIndex[count]].image2);
		diceIcon.sprite        = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(helperData.helperList[helperData.helperListIndex[count]].diceImage1);
		jobIcon.sprite         = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(helperData.helperList[helperData.helperListIndex[count]].jobImage);
		// Expects a child named CharaImageButton that carries a HelperCharaButton.
		gameObject.transform.Find ("CharaImageButton").GetComponent<HelperCharaButton> ().indexNum = indexNum;

		// A character_type of 1 or less hides the flash animation; any higher value shows it.
		if ( helperData.helperList[helperData.helperListIndex[count]].character_type <= 1) 
		{
			flashAnime.SetActive (false);
		} 
		else 
		{
			flashAnime.SetActive (true);
		}
		// isFriend equal to 1 shows the friend badge; any other value shows the adventurer badge.
		if (helperData.helperList[helperData.helperListIndex[count]].isFriend == 1) 
		{
			adventurerImage.SetActive (false);
			friendImage.SetActive (true);
		} 
		else 
		{
			adventurerImage.SetActive (true);
			friendImage.SetActive (false);
		}
		// The frame sprite is chosen from the potential level id, passed as a string.
		charaFrame.sprite = ListCharaBase.getFlame (helperData.helperList[helperData.helperListIndex[count]].potentialLevelId.ToString());
	}

	public void OnClickButton()
	{
		dataContainer.helperData.selectNum = indexNum;

		// The path is set on the cached component, then DoTransition is called on a fresh
		// GetComponent lookup of the same type.
		transitionButton.Path = "SamplePanels/Main/Quest/NormalQuest/Popup/HelperSelectPopup";
		GetComponent<TransitionButton>().DoTransition();

	}
}
