/*
 * Mirrors the friend sort popup for the helper list. Start reads windowUpdateData.HelperSortType
 * and shows the matching button as the current choice by disabling it and swapping in its "On"
 * sprite. Each public Sort method hands its type to HelperListSorter.DoSort, which stores the type
 * and runs its chained sort passes over helperListIndex, then calls DataContainer.SortUpdateAction
 * and this object's TransitionButton, in that order. The helper and friend screens keep separate
 * sort types in windowUpdateData, and this class only changes HelperSortType.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelperOrderSelectButtonShifter : MonoBehaviour {

	DataContainer			dataContainer;
	/// <summary>
	/// Taken from the DataContainer singleton's object in Start, so HelperListSorter must live
	/// there; it stays null until Start runs, and any Sort call made before then throws.
	/// </summary>
	HelperListSorter		helperListSorter;

	//ソートボタン達、但し初期ソート条件は、インスペクタでこのオブジェクトが無効であることを前提とした記述です
	[SerializeField] private GameObject			HPButton;
	/// <summary>
	/// Only the button matching HelperSortType is read in Start; this class never touches the
	/// others, so their interactable flag and sprite come only from the inspector.
	/// </summary>
	[SerializeField] private GameObject 		ATKButton;
	[SerializeField] private GameObject 		DEFButton;
	[SerializeField] private GameObject 		HEALButton;
	[SerializeField] private GameObject 		AGIButton;
	[SerializeField] private GameObject 		JOBButton;
	[SerializeField] private GameObject			REGISTButton;
	[SerializeField] private GameObject			SPECIESButton;
	[SerializeField] private GameObject			LEVELButton;
	[SerializeField] private GameObject			POTENTIALButton;
	[SerializeField] private GameObject			RANKButton;

	// Use this for initialization
	void Start () {
		
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		helperListSorter = dataContainer.GetComponent<HelperListSorter>();

		// Example: with HelperSortType LEVEL, only LEVELButton becomes non-interactable and shows
		// the Level_On sprite, so it cannot be tapped to sort again.
		switch(dataContainer.windowUpdateData.HelperSortType){
		case WindowUpdateData.eSortType.HP:
			HPButton.GetComponent<Button>().interactable = false;
			HPButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_HP_On");
			break;
		case WindowUpdateData.eSortType.ATK:
			ATKButton.GetComponent<Button>().interactable =false;
			ATKButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_ATK_On");
			break;
		case WindowUpdateData.eSortType.DEF:
			DEFButton.GetComponent<Button>().interactable = false;
			DEFButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_DEF_On");
			break;
		case WindowUpdateData.eSortType.HEAL:
			HEALButton.GetComponent<Button>().interactable =false;
			HEALButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_HEAL_On");
			break;
		case WindowUpdateData.eSortType.AGI:
			AGIButton.GetComponent<Button>().interactable =false;
			AGIButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_AGI_On");
			break;
		case WindowUpdateData.eSortType.JOB:
			JOBButton.GetComponent<Button>().interactable =false;
			JOBButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Job_On");
			break;
		case WindowUpdateData.eSortType.REGIST:
			REGISTButton.GetComponent<Button>().interactable = false;
			REGISTButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Regist_On");
			break;
		case WindowUpdateData.eSortType.SPECIES:
			SPECIESButton.GetComponent<Button>().interactable = false;
			SPECIESButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Species_On");
			break;
		case WindowUpdateData.eSortType.LEVEL:
			LEVELButton.GetComponent<Button>().interactable = false;
			LEVELButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Level_On");
			break;
		case WindowUpdateData.eSortType.POTENTIAL:
			POTENTIALButton.GetComponent<Button>().interactable = false;
			POTENTIALButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Potential_On");
			break;
		case WindowUpdateData.eSortType.RANK:
			RANKButton.GetComponent<Button>().interactable = false;
			RANKButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Rank_On");
			break;
		default:
			// Reached when the stored type has no button here; no button is marked as current.
			Debug.Log("HelperOrderSelectButtonShifter::Start() WindowUpdateData.SortType:" + dataContainer.windowUpdateData.HelperSortType);
			break;
		}


	}


	//HPButtonタップ時コールされる。
	public void SortHP(){
		Debug.Log("HelperOrderSelectButtonShifter::SortHP()");

		//ソート条件を更新して即座に反映
		helperListSorter.DoSort(WindowUpdateData.eSortType.HP);
		// Runs after DoSort, so the refresh sees helperListIndex already reordered by every pass
		// DoSort makes.
		dataContainer.SortUpdateAction();

		//ボタン演出起動
		GetComponent<TransitionButton>().DoTransition();


	}




	//ATKButtonタップ時
	public void	SortATK(){
		Debug.Log("HelperOrderSelectButtonShifter::SortATK()");

		helperListSorter.DoSort(WindowUpdateData.eSortType.ATK);
		dataContainer.SortUpdateAction();

		// This object must carry a TransitionButton; it is fetched on each tap, after the sort has
		// already taken effect.
		GetComponent<TransitionButton>().DoTransition();

	}

	//DEFButtonタップ時
	public void	SortDEF(){
		Debug.Log("HelperOrderSelectButtonShifter::SortDEF()");


		helperListSorter.DoSort(WindowUpdateData.eSortType.DEF);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();

	}

	//HEALButtonタップ時
	public void SortHEAL(){
		Debug.Log("HelperOrderSelectButtonShifter::SortHEAL()");


		helperListSorter.DoSort(WindowUpdateData.eSortType.HEAL);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();

	}

	//AGIButtonタップ時
	public void	SortAGI(){
		Debug.Log("HelperOrderSelectButtonShifter::SortAGI()");


		helperListSorter.DoSort(WindowUpdateData.eSortType.AGI);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();

	}

	//登録順
	public void	SortREGIST() {
		Debug.Log("HelperOrderSelectButtonShifter::SortREGIST()");

		// REGIST keys the final pass on friendSeq, the same field HelperListSorter uses for its
		// first pass.
		helperListSorter.DoSort(WindowUpdateData.eSortType.REGIST);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//種族順
	public void SortSPECIES() {
		Debug.Log("HelperOrderSelectButtonShifter::SortSPECIES()");

		helperListSorter.DoSort(WindowUpdateData.eSortType.SPECIES);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//レベル順
	public void SortLEVEL() {
		Debug.Log("HelperOrderSelectButtonShifter::SortLEVEL()");

		// LEVEL sorts by level in the final pass; if MergeSort keeps equal keys in place, helpers
		// with the same level stay in the order the earlier passes left.
		helperListSorter.DoSort(WindowUpdateData.eSortType.LEVEL);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//覚醒順
	public void SortPOTENTIAL() {
		Debug.Log("HelperOrderSelectButtonShifter::SortPOTENTIAL()");

		helperListSorter.DoSort(WindowUpdateData.eSortType.POTENTIAL);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//ジョブ順
	public void SortJOB() {
		Debug.Log("HelperOrderSelectButtonShifter::SortJOB()");

		helperListSorter.DoSort(WindowUpdateData.eSortType.JOB);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//ランク順
	public void SortRANK() {
		Debug.Log("HelperOrderSelectButtonShifter::SortRANK()");

		// A new sort type needs a case in Start, a method here and a case in
		// HelperListSorter.DoSort; without the last, DoSort skips its final pass and the list
		// keeps the order of its preparatory passes.
		helperListSorter.DoSort(WindowUpdateData.eSortType.RANK);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}



}
