/*
 * Prepares the world-select panel for the inspector's mapNum. It disables all WorldMax world
 * buttons and sub-buttons, then re-enables the worlds flagged selectable for the current quest
 * type. It also turns on clear images and any limited-time banners still running, and records
 * mapNum in quest data. The background is chosen from the highest selectable world, and
 * TransitionSource is then told the map.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SwitchWorldButton : MonoBehaviour {

	/*ButtonInspectorParam*/
	[SerializeField]
	private DrataniaButton[] worldButton;
	
	[SerializeField]
	private DrataniaButton[] worldSubButton;
	
	[SerializeField]	
	private int mapNum;

	[SerializeField]
	private Image background;

	[SerializeField]
	private GameObject[] limitImage;

	/*OtherParam*/
	private DataContainer dataContainer;
	private TransitionSource transitionSource;
	private QuestProgressData questProgressData;
	/// <summary>
	/// Background suffix: it starts at WorldMax - 1 and becomes i+1 for the last selectable world
	/// found.
	/// </summary>
	private string selectableWorldNum;

	void Start () {
	
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	
		transitionSource = GameObject.FindWithTag("TransitionSourceManager")
										.GetComponent<TransitionSource>();
		questProgressData = dataContainer.questProgressData;
		selectableWorldNum = (ConstantValue.Quest.WorldMax - 1).ToString();

		// Both button arrays need WorldMax entries. The map's worlds array must not be longer than
		// they are.
		for( int i = 0; i < ConstantValue.Quest.WorldMax; i++ ){
			worldButton[i].interactable = false;
			worldSubButton[i].interactable = false;
		}
		
		if( dataContainer.questData.questType == eQuestType.single ){
			dataContainer.questData.SingleMapNum = mapNum;
			for( int i = 0; i < questProgressData.maps[mapNum].worlds.Length; i++ ){
				// Here only the exact string "1" counts as selectable.
				if( "1" == questProgressData.maps[mapNum].worlds[i].singleSelectableFlag ){
					worldButton[i].interactable = true;
					worldSubButton[i].interactable = true;
					// The last selectable world wins. If worlds 0 and 1 are selectable, the suffix
					// becomes "2".
					selectableWorldNum = (i+1).ToString();
				}
				
				if( "1" == questProgressData.maps[mapNum].worlds[i].singleClearedFlag ){
					// The clear image is only ever turned on here, never off.
					worldButton[i].transform.Find("ClearImage").gameObject.SetActive( true );
				}

				/*期間限定バナーの表示*/
				if( 0 < dataContainer.questProgressData.maps[mapNum].worlds[i].limitedRemainingTime ){
					DateTime dateTime = DateTime.Now;
					
					// Negative seconds mean the deadline is still ahead. A banner is only turned
					// on here, so an expired one keeps its scene state.
					if( 0.0 > dateTime.Subtract(
						dataContainer.questProgressData.maps[mapNum].worlds[i].limitedRemainingDateTime).TotalSeconds ){
						
						limitImage[i].SetActive( true );
					}
				}
			}
		}else if( dataContainer.questData.questType == eQuestType.multi ){
			dataContainer.questData.MultiMapNum = mapNum;
			for( int i = 0; i < questProgressData.maps[mapNum].worlds.Length; i++ ){
				if( "1" == questProgressData.maps[mapNum].worlds[i].multiSelectableFlag ){
					worldButton[i].interactable = true;
					worldSubButton[i].interactable = true;
					selectableWorldNum = (i+1).ToString();
				}

				if( "1" == questProgressData.maps[mapNum].worlds[i].multiClearedFlag ){
					worldButton[i].transform.Find("ClearImage").gameObject.SetActive( true );
				}

				/*期間限定バナーの表示*/
				if( 0 < dataContainer.questProgressData.maps[mapNum].worlds[i].limitedRemainingTime ){
					DateTime dateTime = DateTime.Now;
					
					if( 0.0 > dateTime.Subtract(
						dataContainer.questProgressData.maps[mapNum].worlds[i].limitedRemainingDateTime).TotalSeconds ){
						
						limitImage[i].SetActive( true );
					}
				}
			}
		}else{
			Debug.LogError( "SwitchWorldButton::Start() questType:" + dataContainer.questData.questType );
		}
		// The map part of the path is fixed at Map0. With the default suffix and a WorldMax of 5,
		// the path ends in "Map0_4".
		background.sprite = SingletonMonoBehaviour<ResourceManager>.Instance
				.GetSprite("UIQuest/Background/UIQuest_Background_Map0_"+selectableWorldNum);
		transitionSource.QuestTransition(mapNum);
	}

}
