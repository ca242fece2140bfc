/*
 * Prepares the dungeon list for the world given by the inspector fields mapNum and worldNum. It
 * records the world index in quest data for the current quest type. For each dungeon it enables
 * selectable buttons, hides clear marks on uncleared ones, writes names and switches limited-time
 * banners on or off. The single and multi branches differ only in which flags and quest-data
 * fields they use. A click stores the dungeon index, points TransitionSource at the stage-select
 * window and fires the clicked button's transition.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SwitchDungeonButton : MonoBehaviour {

	/*ButtonInspectorParam*/
	[SerializeField]
	private Text worldName;
	
	/// <summary>
	/// Indexed by dungeon index, like limitImage. Both need at least as many entries as the world
	/// has dungeons.
	/// </summary>
	[SerializeField]
	private Button[] dungeonButton;
	
	[SerializeField]	
	private int mapNum;
	
	[SerializeField]
	private int worldNum;
	
	[SerializeField]
	private GameObject[] limitImage;

	/*ButtonParam*/
	private GameObject worldSelectButton;

	/*OtherParam*/
	private DataContainer dataContainer;
	private TransitionSource transitionSource;
	private QuestProgressData questProgressData;

	void Start () {
	
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		transitionSource = GameObject.FindWithTag("TransitionSourceManager")
										.GetComponent<TransitionSource>();
		worldSelectButton = transform.Find("WorldSelectButton").gameObject;

		questProgressData = dataContainer.questProgressData;
		worldName.text = questProgressData.maps[mapNum].worlds[worldNum].name;
		
		if( dataContainer.questData.questType == eQuestType.single ){
			// Stored so that the stage screen can read SingleWorldNum when it builds itself.
			dataContainer.questData.SingleWorldNum = worldNum;
			for( int i = 0; i < questProgressData.maps[mapNum].worlds[worldNum].dungeons.Length; i++ ){
				// The flags are strings, and any value other than "0" counts as selectable.
				// Buttons that are not selectable are left as the scene set them, since nothing
				// here disables them.
				if( "0" != questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].singleSelectableFlag ){
					dungeonButton[i].interactable = true;
					dungeonButton[i].transform.Find("Label")
						.GetComponent<Image>().color = Color.white;
				}

				// The clear mark is only hidden, and only when the dungeon has a ClearImage child.
				// Otherwise it keeps its scene state.
				if( "0" == questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].singleClearedFlag &&
					null != dungeonButton[i].transform.Find("ClearImage") ){
					dungeonButton[i].transform.Find("ClearImage").gameObject.SetActive( false );
				}

				dungeonButton[i].transform.Find("Label/DungeonName").GetComponent<Text>().text 
					= questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].name;
				
				/*期間限定バナーの表示*/
				if( 0 < questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].limitedRemainingTime ){
					DateTime dateTime = DateTime.Now;
					
					if( 0.0 > dateTime.Subtract(
						questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].limitedRemainingDateTime).TotalSeconds ){
						limitImage[i].SetActive( true );
					}else{
						limitImage[i].SetActive( false );
					}
				}else{
					limitImage[i].SetActive( false );
				}
			}
			// This test reads the first world of the first map, whatever mapNum and worldNum are.
			if( "0" == questProgressData.maps[0].worlds[0].singleClearedFlag ){
				worldSelectButton.SetActive( false );
			}
			
		}else if( dataContainer.questData.questType == eQuestType.multi ){
			dataContainer.questData.MultiWorldNum = worldNum;
			for( int i = 0; i < questProgressData.maps[mapNum].worlds[worldNum].dungeons.Length; i++ ){
				if( "0" != questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].multiSelectableFlag ){
					dungeonButton[i].interactable = true;
					dungeonButton[i].transform.Find("Label")
						.GetComponent<Image>().color = Color.white;
				}

				if( "0" == questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].multiClearedFlag &&
					null != dungeonButton[i].transform.Find("ClearImage") ){
					dungeonButton[i].transform.Find("ClearImage").gameObject.SetActive( false );
				}

				dungeonButton[i].transform.Find("Label/DungeonName").GetComponent<Text>().text 
					= questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].name;
				
				/*期間限定バナーの表示*/
				if( 0 < questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].limitedRemainingTime ){
					DateTime dateTime = DateTime.Now;					
					if( 0.0 > dateTime.Subtract(
						questProgressData.maps[mapNum].worlds[worldNum].dungeons[i].limitedRemainingDateTime).TotalSeconds ){
						limitImage[i].SetActive( true );
					}else{
						limitImage[i].SetActive( false );
					}
				}else{
					limitImage[i].SetActive( false );
				}
			}
			if( "0" == questProgressData.maps[0].worlds[0].multiClearedFlag ){
				worldSelectButton.SetActive( false );
			}
		}else{
			Debug.LogError( "SwitchDungeonButton::Start() questType:" + dataContainer.questData.questType );
		}
		
		// Reached in every branch, including the error branch for an unknown quest type.
		transitionSource.QuestTransition(mapNum, worldNum);
	}
	
	/// <summary>
	/// dungeonButtonNum indexes dungeonButton and is stored under the current quest type before the
	/// transition.
	/// </summary>
	public void OnClickDungeonButton( int dungeonButtonNum ){
		
		if( dataContainer.questData.questType == eQuestType.single ){
			dataContainer.questData.SingleDungeonNum = dungeonButtonNum;
		}else if( dataContainer.questData.questType == eQuestType.multi ){
			dataContainer.questData.MultiDungeonNum = dungeonButtonNum;
		}else{
			Debug.LogError( "SwitchDungeonButton::Start() questType:" + dataContainer.questData.questType );
		}
		
		// DungeonPath must be set before DoTransition below, which presumably reads it from
		// TransitionSource.
		transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/SelectStageWindow";
		
		dungeonButton[dungeonButtonNum].GetComponent<TransitionButton>().DoTransition();
	}
}
