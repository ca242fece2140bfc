/*
 * Quest top menu. Start switches the BGM to the main theme, releases the header button blocker and
 * sets the two limited-time badges from the stored deadline, then shows the quest tutorial guide.
 * Each button handler writes the chosen quest kind into shared quest data before firing its own
 * TransitionButton, so later screens can read it. The normal quest button also chooses its
 * destination path at click time.
 */
using UnityEngine;
using TMPro;
using System;

public class QuestSelect : MonoBehaviour
{
	[SerializeField]
	private TransitionButton normalQuestButton;

	[SerializeField]
	private TransitionButton charaQuestButton;

	[SerializeField]
	private TransitionButton eventQuestButton;

	[SerializeField]
	private TransitionButton multiQuestButton;

	[SerializeField]
	private GameObject normalLimitImage;

	[SerializeField]
	private GameObject multiLimitImage;

	private Header header;

	private Footer footer;

	private DataContainer dataContainer;
	private TransitionSource transitionSource;

	private void Start()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.TransitionBGM("BGM/MainTheme", true, 0.3f, 0.3f);
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		transitionSource = GameObject.FindWithTag ("TransitionSourceManager").GetComponent<TransitionSource>();

        header = GameObject.FindWithTag("Header").GetComponent<Header>();
		header.SetButtonBlocker (false);

		// The badges show only when limitedRemainingTime is positive and the current time is still
		// before limitedRemainingDateTime. A negative difference means the deadline is ahead: with
		// the deadline 10 s away, the difference is -10 and both badges turn on.
		if (0 < dataContainer.questProgressData.limitedRemainingTime)
		{
			DateTime selectTime = System.DateTime.Now;
			Debug.Log ("limitSeconds:" + selectTime.Subtract(dataContainer.questProgressData.limitedRemainingDateTime).TotalSeconds);
			if (0 > selectTime.Subtract(dataContainer.questProgressData.limitedRemainingDateTime).TotalSeconds)
			{
				Debug.Log ("limitSeconds:" + selectTime.Subtract(dataContainer.questProgressData.limitedRemainingDateTime).TotalSeconds);
				normalLimitImage.SetActive(true);
				multiLimitImage.SetActive(true);
			}
			else
			{
				normalLimitImage.SetActive(false);
				multiLimitImage.SetActive(false);
			}
		}
		else
		{
			normalLimitImage.SetActive(false);
			multiLimitImage.SetActive(false);

		}

		TutorialGuide.ShowModal(this, "TutorialGuideQuest");
	}
	public void OnClickNormalQuestButton()
	{
		// The cleared flag is a string. "0" on the first world of the first map sends the player
		// straight into Map0_World0. Any other value opens the Map0 view. The button's PathList
		// needs at least three entries for index 2.
		if("0" == dataContainer.questProgressData.maps[0].worlds[0].singleClearedFlag)
		{
			dataContainer.questData.SingleMapNum = 0;
			dataContainer.questData.SingleWorldNum = 0;
			//トランジッションボタンに移動先を指定する
			transitionSource.MapPath = "SamplePanels/Main/Quest/Window/Quest";
			transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/Map" + dataContainer.questData.SingleMapNum + "_World0";
			normalQuestButton.PathList[2] = transitionSource.WorldPath;
		}
		else
		{
			//トランジッションボタンに移動先を指定する
			dataContainer.questData.SingleMapNum = 0;
			transitionSource.MapPath = "SamplePanels/Main/Quest/DungeonPrefab/Map" + dataContainer.questData.SingleMapNum;
			normalQuestButton.PathList[2] = transitionSource.MapPath;
		}
		// Records the single button and clears isEvent, so screens reached from here treat the
		// quest as non-event.
		dataContainer.questData.questTopButton = eQuestTopButton.singleButton;
		dataContainer.questData.isEvent = false;

		normalQuestButton.DoTransition();
	}

	public void OnClickCharaQuestButton()
	{
		dataContainer.questData.isEvent = false;
		charaQuestButton.DoTransition();
	}

	public void OnClickEventQuestButton()
	{
		dataContainer.questData.isEvent = true;
		eventQuestButton.DoTransition();
	}

	public void OnClickMultiQuestButton()
	{
		dataContainer.questData.isEvent = false;
		multiQuestButton.DoTransition();
	}

}
