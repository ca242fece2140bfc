/*
 * Builds the stage-select screen for the map, world and dungeon that earlier screens stored in
 * quest data. Start chooses those indices by quest type and, if the dungeon is uncleared, forces
 * normal mode and disables the difficulty button. It then stores the names, loads the background
 * and, for limited-time dungeons, starts a countdown coroutine. SwitchView then sets button
 * visibility, frames and clear labels, and SetStageButtonParam fills names, stamina, reward images
 * and limit icons. Hard mode maps button i to stages[i+4]. SwitchDifficulty toggles IsHardMode and
 * reruns both methods in the same order. The coroutine and SetStageButtonParam share isLimit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class SwitchStageButton : MonoBehaviour {

	/*ButtonInspectorParam*/
	[SerializeField]
	private Button[] stageButton;

	[SerializeField]
	private Text[] stageName;

	[SerializeField]
	private Image[] itemImage;

	[SerializeField]
	private Text[] staminaParam;

	[SerializeField]
	private Image[] clearLabelImage;

	[SerializeField]
	private Transform[] limitIcons;

	[SerializeField]
	private GameObject[] limitFrame;
	
	[SerializeField]
	private Text worldName;
	
	[SerializeField]
	private Text dungeonName;

	[SerializeField]
	private Image background;

	[SerializeField]
	private GameObject hardBadge;

	[SerializeField]
	private Button changeDifficultyButton;

	[SerializeField]
	private GameObject limitUnderFrame;

	[SerializeField]
	private Text limitRemainingText;

	/*OtherParam*/
	private int mapNum;
	private int worldNum;
	private int dungeonNum;

	private int limitDate;
	private int limitDay;
	private int limitHour;
	private int limitMinutes;
	/// <summary>
	/// Set in Start and cleared by the coroutine when the deadline passes. SetStageButtonParam
	/// shows limit icons only while it is true.
	/// </summary>
	private bool isLimit;

	private float countTime;
	
	private DataContainer dataContainer;
	private QuestProgressData questProgressData;


	void Start () {
		
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		questProgressData = dataContainer.questProgressData;

		if( dataContainer.questData.questType == eQuestType.single ){
			mapNum = dataContainer.questData.SingleMapNum;
			worldNum = dataContainer.questData.SingleWorldNum;
			dungeonNum = dataContainer.questData.SingleDungeonNum;

			if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
					.dungeons[dungeonNum].singleClearedFlag ){
				
				// Hard mode is unavailable for an uncleared dungeon. IsHardMode is reset to 0 so
				// that a hard selection left in quest data does not carry over.
				changeDifficultyButton.interactable = false;
				dataContainer.questData.IsHardMode = 0;
			}
		}else if( dataContainer.questData.questType == eQuestType.multi ){
			mapNum = dataContainer.questData.MultiMapNum;
			worldNum = dataContainer.questData.MultiWorldNum;
			dungeonNum = dataContainer.questData.MultiDungeonNum;

			if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
					.dungeons[dungeonNum].multiClearedFlag ){
				
				changeDifficultyButton.interactable = false;
				dataContainer.questData.IsHardMode = 0;
			}
		}else{
			Debug.LogError( "SwitchStageButton::Start() questType:" + dataContainer.questData.questType );
		}
		
		worldName.text = questProgressData.maps[mapNum].worlds[worldNum].name;
		dungeonName.text = questProgressData.maps[mapNum].worlds[worldNum].dungeons[dungeonNum].name;
		
		// The names are written back into quest data after being read, so they match what is
		// shown.
		dataContainer.questData.selectWorldName = worldName.text;
		dataContainer.questData.selectDungeonName = dungeonName.text;

		// Only worldNum varies the path; the map part is fixed at Map0. For example, worldNum 2
		// gives "..._Map0_World2".
		background.sprite = SingletonMonoBehaviour<ResourceManager>.Instance
				.GetSprite("UIQuest/Background/UIQuest_Background_Map0_World"+worldNum);

		if( 0 < questProgressData.maps[mapNum].worlds[worldNum]
					.dungeons[dungeonNum].limitedRemainingTime ){
						
			limitUnderFrame.SetActive(true);
			isLimit = true;
			// StartCoroutine runs the body up to its first yield at once. An already expired
			// deadline therefore clears isLimit before SetStageButtonParam runs below.
			StartCoroutine(LimitCountDownAndDisp());
		}else{
			limitUnderFrame.SetActive(false);
			isLimit = false;
		}

		SwitchView();
		SetStageButtonParam();
	}

	/// <summary>
	/// Refreshes the remaining-time label every 10 seconds until the deadline passes or isLimit is
	/// false, then ends.
	/// </summary>
	private IEnumerator LimitCountDownAndDisp(){
		while (true)
		{
			/* 期間限定ならば */
			if( isLimit ){
				DateTime dateTime = DateTime.Now;
				/* 期限が切れてなかったら */
				if( 0.0 > dateTime.Subtract(
					questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].limitedRemainingDateTime).TotalSeconds ){

					// TimeSpan components of a negative span are negative, so each is negated. For
					// example, 1 day 3 h 20 min remaining gives -1, -3 and -20, which become 1, 3
					// and 20.
					limitDay = dateTime.Subtract(
						questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].limitedRemainingDateTime).Days*(-1);

					limitHour = dateTime.Subtract(
						questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].limitedRemainingDateTime).Hours*(-1);

					limitMinutes = dateTime.Subtract(
						questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].limitedRemainingDateTime).Minutes*(-1);
					
					
						// Days are shown only while at least one full day remains. Below that,
						// hours and minutes are shown zero-padded, for example 5 h 7 min as
						// "05:07".
						if( 0 < limitDay ){
							limitRemainingText.text = limitDay + "日";
							yield return new WaitForSeconds( 10 );
						}else{
							limitRemainingText.text = String.Format("{0:D2}",limitHour) + ":" + 
													String.Format("{0:D2}",limitMinutes);
							yield return new WaitForSeconds( 10 );;
						}
					
									
				}else{
					/* 期間限定ステージを無効化 */
					isLimit = false;
					limitUnderFrame.SetActive( false );
					
					// On expiry, the frames and the whole icon containers are hidden. The break
					// then ends the coroutine for good.
					for( int i = 0; i < stageButton.Length; i++ ){
						limitFrame[i].SetActive( false );
						limitIcons[i].gameObject.SetActive( false );
					}
					break;
				}
			}else{
				break;
			}
		}
		
	}
	
	/* ステージボタンの変更 */
	private void SetStageButtonParam(){
		
		// 1 means hard; any other value is handled as normal.
		if( 1 == dataContainer.questData.IsHardMode ){
			
			for( int i = 0; i < stageButton.Length; i++ ){
				// Hard stages are offset by 4. With 4 buttons, hard mode shows stages[4] to
				// stages[7], so the stages array needs stageButton.Length + 4 entries.
				stageName[i].text = questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i+4].name;
				
				staminaParam[i].text = "stamina:" + questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i+4].stamina.ToString();

				if( dataContainer.questData.questType == eQuestType.single ){
					
					// Only the first reward's image1 is shown. A null reward list clears the
					// sprite.
					if( null != questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i+4].singleReward ){
						
						itemImage[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance
							.GetSprite(questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i+4].singleReward[0].image1);
					}else{
						itemImage[i].sprite = null;
					}
				}else{
					
					if( null != questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i+4].multiReward ){

						itemImage[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance
							.GetSprite(questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i+4].multiReward[0].image1);
					}else{
						itemImage[i].sprite = null;
					}
				}
				// Clears the frame and every icon child first, so icons left from the other
				// difficulty don't stay on after SwitchDifficulty.
				limitFrame[i].SetActive(false);
				foreach( Transform icon in limitIcons[i] ){
					icon.gameObject.SetActive(false);
				}
				if(  isLimit && null != questProgressData.maps[mapNum].worlds[worldNum]
					.dungeons[dungeonNum].stages[i+4].rewardIconIds){
					
					for(  int j = 0; j < questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i+4].rewardIconIds.Length; j++ ){
					
						// Each reward icon id is the name of a child under limitIcons[i]; a
						// missing child would fail on Find. All icons are switched off above
						// before the ones for this difficulty are switched on.
						limitIcons[i].Find(
								questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i+4].rewardIconIds[j])
									.gameObject.SetActive(true);
					}
					// The frame appears only for stages that have icon ids while the limit is
					// active.
					limitFrame[i].SetActive(true);
				}
			}
		}else{
			/* デフォ画像表示 */
			for( int i = 0; i < stageButton.Length; i++ ){
				// Normal mode maps button i directly to stages[i].
				stageName[i].text = questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i].name;
				
				staminaParam[i].text = "stamina:" + questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i].stamina.ToString();

				if( dataContainer.questData.questType == eQuestType.single ){
					
					if( null != questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i].singleReward ){
						
						itemImage[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance
							.GetSprite(questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i].singleReward[0].image1);
					}else{
						itemImage[i].sprite = null;
					}
				}else{
					
					if( null != questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i].multiReward ){

						itemImage[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance
							.GetSprite(questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i].multiReward[0].image1);
					}else{
						itemImage[i].sprite = null;
					}
				}
				
				// Same reset as in hard mode, for the same reason.
				limitFrame[i].SetActive(false);
				foreach( Transform icon in limitIcons[i] ){
					icon.gameObject.SetActive(false);
				}
				if(  isLimit && null != questProgressData.maps[mapNum].worlds[worldNum]
					.dungeons[dungeonNum].stages[i].rewardIconIds){
					
					for(  int j = 0; j < questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i].rewardIconIds.Length; j++ ){

						// Each id names a child under limitIcons[i]; Find fails if that child is
						// missing.
						limitIcons[i].Find(
								questProgressData.maps[mapNum].worlds[worldNum]
								.dungeons[dungeonNum].stages[i].rewardIconIds[j])
									.gameObject.SetActive(true);
					}
					limitFrame[i].SetActive(true);
				}
			}
		}
	}

	private void SwitchView(){
		
		// Also sets hardBadge, so the badge matches IsHardMode even when reached from Start.
		if( 1 == dataContainer.questData.IsHardMode ){
			
			hardBadge.SetActive( true );

			if( dataContainer.questData.questType == eQuestType.single ){
				
				for( int i = 0; i < stageButton.Length; i++ ){
					if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i+4].singleSelectableFlag ){
						// In this hard branch a selectable stage is not set active; it only gets
						// the hard frame sprite and its clear label. Its visibility stays as it
						// was.
						stageButton[i].gameObject.SetActive( false );
					}else{
						stageButton[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance
																			.GetSprite("UIQuest/StageSelect/UIQuest_StageSelect_HardFrame");
						if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i+4].singleClearedFlag ){
							clearLabelImage[i].gameObject.SetActive( false );
						}else{
							clearLabelImage[i].gameObject.SetActive( true );
						}
					}
				}
			}else if( dataContainer.questData.questType == eQuestType.multi ){
				
				for( int i = 0; i < stageButton.Length; i++ ){
					if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i+4].multiSelectableFlag ){
						stageButton[i].gameObject.SetActive( false );
					}else{
						stageButton[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance
																			.GetSprite("UIQuest/StageSelect/UIQuest_StageSelect_HardFrame");
						if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i+4].multiClearedFlag ){
							clearLabelImage[i].gameObject.SetActive( false );
						}else{
							clearLabelImage[i].gameObject.SetActive( true );
						}
					}
				}
			}else{
				Debug.LogError( "SwitchStageButton::SwitchDifficulty() questType:"
					+ dataContainer.questData.questType );
			}
			
		}else{
			
			hardBadge.SetActive( false );
			if( dataContainer.questData.questType == eQuestType.single ){
				
				for( int i = 0; i < stageButton.Length; i++ ){
					// The normal sprite is set on every button before the flag test, including
					// buttons about to be hidden. Selectable ones are reactivated, so buttons
					// hidden in hard mode reappear.
					stageButton[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance
																		.GetSprite("UIQuest/StageSelect/UIQuest_StageSelect_StageLabel");
					if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i].singleSelectableFlag ){
						stageButton[i].gameObject.SetActive( false );
						Debug.Log("SwitchStageButton:No."+i+"Button Disable");
					}else{
						stageButton[i].gameObject.SetActive( true );
						if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i].singleClearedFlag ){
							clearLabelImage[i].gameObject.SetActive( false );
						}else{
							clearLabelImage[i].gameObject.SetActive( true );
						}
					}
				}
			}else if( dataContainer.questData.questType == eQuestType.multi ){
				for( int i = 0; i < stageButton.Length; i++ ){
					stageButton[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance
																		.GetSprite("UIQuest/StageSelect/UIQuest_StageSelect_StageLabel");
					
					if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
						.dungeons[dungeonNum].stages[i].multiSelectableFlag ){
						
						stageButton[i].gameObject.SetActive( false );
						Debug.Log("SwitchStageButton:No."+i+"Button Disable");
					}else{
						stageButton[i].gameObject.SetActive( true );
					
						if( "0" == questProgressData.maps[mapNum].worlds[worldNum]
							.dungeons[dungeonNum].stages[i].multiClearedFlag ){
							clearLabelImage[i].gameObject.SetActive( false );
						}else{
							clearLabelImage[i].gameObject.SetActive( true );
						}
					}
				}
			}else{
				Debug.LogError( "SwitchStageButton::SwitchView() questType:"
					+ dataContainer.questData.questType );
			}
		}
	}

	/// <summary>
	/// Toggles between 1 and 0, where any value other than 1 becomes 1. SetStageButtonParam runs
	/// after SwitchView, as in Start.
	/// </summary>
	public void SwitchDifficulty(){
		
		if( 1 == dataContainer.questData.IsHardMode ){
			
			dataContainer.questData.IsHardMode = 0;
			hardBadge.SetActive( false );
			SwitchView();
			
		}else{
			
			dataContainer.questData.IsHardMode = 1;
			hardBadge.SetActive( true );
			SwitchView();
		}
		SetStageButtonParam();
	}
	
}
