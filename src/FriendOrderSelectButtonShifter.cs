/*
 * Keeps the friend sort popup in step with the stored friend sort type and applies a new one on
 * tap. Start finds the button matching windowUpdateData.FriendSortType and marks it as current by
 * making it non-interactable and giving it its "On" sprite. Each public Sort method passes its own
 * sort type to FriendListSorter.DoSort, which stores the type and reorders friendListIndex, then
 * calls DataContainer.SortUpdateAction and finally runs the TransitionButton on this object.
 * Because SortUpdateAction comes after DoSort, whatever it triggers already sees the new index
 * order.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendOrderSelectButtonShifter : MonoBehaviour {
	

	DataContainer			dataContainer;
	/// <summary>
	/// Not serialized: Start fetches it from the DataContainer singleton's object, so
	/// FriendListSorter must be attached there, and every Sort method throws a null reference if it
	/// is missing or if a button is tapped before Start runs.
	/// </summary>
	FriendListSorter		friendListSorter;

	//ソートボタン達、但し初期ソート条件は、インスペクタでこのオブジェクトが無効であることを前提とした記述です
	[SerializeField] private GameObject			HPButton;
	/// <summary>
	/// Only the field matching the stored sort type is dereferenced in Start, so that one must be
	/// assigned and carry both a Button and an Image; the rest keep the state set in the inspector.
	/// </summary>
	[SerializeField] private GameObject 		ATKButton;
	[SerializeField] private GameObject 		DEFButton;
	[SerializeField] private GameObject 		HEALButton;
	[SerializeField] private GameObject 		AGIButton;
	[SerializeField] private GameObject 		JOBButton;
	[SerializeField] private GameObject		REGISTButton;
	[SerializeField] private GameObject		SPECIESButton;
	[SerializeField] private GameObject		LEVELButton;
	[SerializeField] private GameObject		POTENTIALButton;
	[SerializeField] private GameObject		RANKButton;

	// Use this for initialization
	void Start () {
		
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		friendListSorter = dataContainer.GetComponent<FriendListSorter>();

		// Exactly one case runs, so at most one button is shown as current; for example, a stored
		// type of ATK disables ATKButton and leaves HPButton tappable.
		switch(dataContainer.windowUpdateData.FriendSortType){
		case WindowUpdateData.eSortType.HP:
			HPButton.GetComponent<Button>().interactable = false;
			// The sprite is looked up by a group name and a sprite name; stat buttons use
			// upper-case suffixes (HP_On) while the others use mixed case (Job_On, Rank_On), so
			// new entries must match the resource names exactly.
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
			// An unmatched type only logs, leaving every button interactable with its inspector
			// sprite.
			Debug.Log("FriendOrderSelectButtonShifter::Start() WindowUpdateData.SortType:" + dataContainer.windowUpdateData.FriendSortType);
			break;
		}


	}


	//HPButtonタップ時コールされる。
	public void SortHP(){
		Debug.Log("FriendOrderSelectButtonShifter::SortHP()");

		//ソート条件を更新して即座に反映
		friendListSorter.DoSort(WindowUpdateData.eSortType.HP);
		// Runs after DoSort has stored HP as the friend sort type, so anything reading
		// windowUpdateData during the refresh sees the new type.
		dataContainer.SortUpdateAction();

		//ボタン演出起動
		GetComponent<TransitionButton>().DoTransition();


	}




	//ATKButtonタップ時
	public void	SortATK(){
		Debug.Log("FriendOrderSelectButtonShifter::SortATK()");

		friendListSorter.DoSort(WindowUpdateData.eSortType.ATK);
		dataContainer.SortUpdateAction();

		// Looked up on each tap, so this object needs a TransitionButton; by the time it is
		// fetched, the sort and refresh have already been applied.
		GetComponent<TransitionButton>().DoTransition();

	}

	//DEFButtonタップ時
	public void	SortDEF(){
		Debug.Log("FriendOrderSelectButtonShifter::SortDEF()");


		friendListSorter.DoSort(WindowUpdateData.eSortType.DEF);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();

	}

	//HEALButtonタップ時
	public void SortHEAL(){
		Debug.Log("FriendOrderSelectButtonShifter::SortHEAL()");


		friendListSorter.DoSort(WindowUpdateData.eSortType.HEAL);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();

	}

	//AGIButtonタップ時
	public void	SortAGI(){
		Debug.Log("FriendOrderSelectButtonShifter::SortAGI()");


		friendListSorter.DoSort(WindowUpdateData.eSortType.AGI);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();

	}

	//登録順
	public void	SortREGIST() {
		Debug.Log("FriendOrderSelectButtonShifter::SortREGIST()");
	
		// REGIST orders by friendSeq in FriendListSorter, not by id.
		friendListSorter.DoSort(WindowUpdateData.eSortType.REGIST);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//種族順
	public void SortSPECIES() {
		Debug.Log("FriendOrderSelectButtonShifter::SortSPECIES()");

		friendListSorter.DoSort(WindowUpdateData.eSortType.SPECIES);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//レベル順
	public void SortLEVEL() {
		Debug.Log("FriendOrderSelectButtonShifter::SortLEVEL()");

		friendListSorter.DoSort(WindowUpdateData.eSortType.LEVEL);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//覚醒順
	public void SortPOTENTIAL() {
		Debug.Log("FriendOrderSelectButtonShifter::SortPOTENTIAL()");

		friendListSorter.DoSort(WindowUpdateData.eSortType.POTENTIAL);
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//ジョブ順
	public void SortJOB() {
		Debug.Log("FriendOrderSelectButtonShifter::SortJOB()");

		friendListSorter.DoSort(WindowUpdateData.eSortType.JOB);
		// FriendListSorter runs a single pass keyed on jobId with no tie-break pass, so friends
		// sharing a job end in whatever relative order MergeSort leaves for equal keys.
		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//ランク順
	public void SortRANK() {
		Debug.Log("FriendOrderSelectButtonShifter::SortRANK()");

		friendListSorter.DoSort(WindowUpdateData.eSortType.RANK);
		dataContainer.SortUpdateAction();

		// A new sort type needs a case in Start, a method here and a case in
		// FriendListSorter.DoSort; without the last, DoSort falls back to ordering by id.
		GetComponent<TransitionButton>().DoTransition();
	}



}
