/*
 * Runs the popup that picks the sort order of a character list. Start reads the current sort type
 * from the shared DataContainer and marks the matching button as selected by disabling it and
 * giving it its "On" sprite. Each public Sort method sorts through CharaListSorter with one sort
 * type, invokes SortUpdateAction, and then closes the popup through CloseWindow. Start must run
 * before any Sort method, because the two cached references below are only filled there.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaOrderSelectButtonShifter : MonoBehaviour {
	//===============================

	private DataContainer dataContainer;
	private CharaListSorter charaListSorter;

	/// <summary>
	/// Set in the inspector, one object per sort type; each one needs both a Button and an Image
	/// component, because Start changes both on the selected one.
	/// </summary>
	[SerializeField]
	private GameObject HPButton;
	[SerializeField]
	private GameObject ATKButton;
	[SerializeField]
	private GameObject DEFButton;
	[SerializeField]
	private GameObject HEALButton;
	[SerializeField]
	private GameObject AGIButton;
	[SerializeField]
	private GameObject JOBButton;
	[SerializeField]
	private GameObject DATEButton;
	[SerializeField]
	private GameObject SPECIESButton;
	[SerializeField]
	private GameObject LEVELButton;
	[SerializeField]
	private GameObject POTENTIALButton;

	//===============================
	private void Start () {
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		// Looked up on the DataContainer's own GameObject, so CharaListSorter has to sit on that
		// same object.
		charaListSorter = dataContainer.GetComponent<CharaListSorter>();

		// Only the button for the current type is changed; every other button keeps its inspector
		// state. For example, with CharaSortType ATK, only ATKButton turns non-interactable and
		// shows the ATK_On sprite, so the order already in use can't be picked again.
		switch( dataContainer.windowUpdateData.CharaSortType ){
		case WindowUpdateData.eSortType.HP:
			HPButton.GetComponent<Button>().interactable = false;
			HPButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_HP_On" );
			break;
		case WindowUpdateData.eSortType.ATK:
			ATKButton.GetComponent<Button>().interactable = false;
			ATKButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_ATK_On" );
			break;
		case WindowUpdateData.eSortType.DEF:
			DEFButton.GetComponent<Button>().interactable = false;
			DEFButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_DEF_On" );
			break;
		case WindowUpdateData.eSortType.HEAL:
			HEALButton.GetComponent<Button>().interactable = false;
			HEALButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_HEAL_On" );
			break;
		case WindowUpdateData.eSortType.AGI:
			AGIButton.GetComponent<Button>().interactable = false;
			AGIButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_AGI_On" );
			break;
		case WindowUpdateData.eSortType.JOB:
			JOBButton.GetComponent<Button>().interactable = false;
			JOBButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_Job_On" );
			break;
		case WindowUpdateData.eSortType.DATE:
			DATEButton.GetComponent<Button>().interactable = false;
			// The sprite for DATE is named with "Get", not "DATE", so the enum name and the sprite
			// name differ here.
			DATEButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_Get_On" );
			break;
		case WindowUpdateData.eSortType.SPECIES:
			SPECIESButton.GetComponent<Button>().interactable = false;
			SPECIESButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_Species_On" );
			break;
		case WindowUpdateData.eSortType.LEVEL:
			LEVELButton.GetComponent<Button>().interactable = false;
			LEVELButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_Level_On" );
			break;
		case WindowUpdateData.eSortType.POTENTIAL:
			POTENTIALButton.GetComponent<Button>().interactable = false;
			POTENTIALButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( "UI_Party" , "UIParty_ListWindow_OrderSelectPopup_Potential_On" );
			break;
		// Any other sort type leaves every button untouched and only logs the value it read.
		default:
			Debug.Log( "CharaOrderSelectButtonShifter::Start() WindowUpdateData.SortType:"+dataContainer.windowUpdateData.CharaSortType );
			break;
		}
	}

	//===============================

	//保持能力順
	public void SortHP()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortHP()" );
		// The sort runs before SortUpdateAction is invoked, so anything listening to that action
		// sees the list already sorted; closing comes last.
		charaListSorter.DoSort( WindowUpdateData.eSortType.HP );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	/// <summary>
	/// This and the Sort methods below follow the same sort, notify and close steps as SortHP, each
	/// with its own sort type.
	/// </summary>
	public void SortATK()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortATK()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.ATK );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortDEF()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortDEF()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.DEF );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortHEAL()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortHEAL()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.HEAL );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortAGI()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortAGI()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.AGI );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortDATE()
	{
		// The log text says GET while the sort type passed is DATE, so search logs for SortGET
		// when tracing this method.
		Debug.Log( "CharaOrderSelectButtonShifter::SortGET()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.DATE );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortSpecies()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortSpecies()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.SPECIES );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortLEVEL()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortLEVEL()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.LEVEL );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortPOTENTIAL()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortPOTENTIAL()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.POTENTIAL );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}
	public void SortJOB()
	{
		Debug.Log( "CharaOrderSelectButtonShifter::SortJOB()" );
		charaListSorter.DoSort( WindowUpdateData.eSortType.JOB );
		dataContainer.SortUpdateAction.Invoke();
		CloseWindow();
	}

	//===============================

	public void CloseWindow()
	{
		// Stays null when no object named ListMaster exists, or when that object has no
		// ShiftListWindow, and then the flick reset is skipped.
		ShiftListWindow shiftListWindow= null;
		var listMaster = GameObject.Find( "ListMaster" );

		if( listMaster != null ) {
			// The lookup by name runs a second time here instead of reusing listMaster, but the
			// result is the same object.
			shiftListWindow = GameObject.Find( "ListMaster" ).GetComponent<ShiftListWindow>();
		}
		
		if( shiftListWindow!=null ) {
			// Calls SetFlickStop(false) on the list window before the transition, so its
			// flick-stop setting is cleared whether or not a sort just ran.
			shiftListWindow.SetFlickStop( false );
		}

		// Needs a TransitionButton on this same GameObject; the transition runs even when no
		// ListMaster was found.
		GetComponent<TransitionButton>().DoTransition();
	}
	//===============================

}//class CharaOrderSelectButtonShifter : MonoBehaviour {
