/*
 * Drives the dice sort popup. Start looks up the DataContainer and the DiceListSorter attached to
 * the same GameObject. It then marks the button of the current sort type by making it
 * non-interactable and giving it its _On sprite. Each Sort method sorts by its type, calls
 * DataContainer.SortUpdateAction and then runs the TransitionButton on this object. CloseWindow
 * skips sorting and calls SetFlickStop(false) on the list before the same transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceOrderSelectButtonShifter : MonoBehaviour
{

	//---データコンテナ--------------------------------------------------------------------------------
	/// <summary>
	/// データコンテナクラス
	/// </summary>
	private DataContainer dataContainer;
	//------------------------------------------------------------------------------------------------------------

	//データコンテナクラスとダイスソーター
	private DiceListSorter diceListSorter;

	//選ばれていないボタン押されると画像切り替わる
	[SerializeField]
	private GameObject DATEButton;

	[SerializeField]
	private GameObject LEVELButton;

	[SerializeField]
	private GameObject TYPEButton;

	[SerializeField]
	private GameObject FAVORITEButton;
	//---------------------------------------------------

	// Use this for initialization
	void Start()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		// This is null when DataContainer's GameObject has no DiceListSorter, and the Sort methods
		// would then throw NullReferenceException.
		diceListSorter = dataContainer.gameObject.GetComponent<DiceListSorter>();

		switch (dataContainer.windowUpdateData.DiceSortType)
		{
			case WindowUpdateData.eSortType.DATE:
				// Only the button of the current type is changed; the other three keep the state
				// the scene gave them.
				DATEButton.GetComponent<Button>().interactable = false;
				DATEButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Get_On");
				break;

			case WindowUpdateData.eSortType.LEVEL:
				LEVELButton.GetComponent<Button>().interactable = false;
				LEVELButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Level_On");
				break;

			case WindowUpdateData.eSortType.TYPE:
				TYPEButton.GetComponent<Button>().interactable = false;
				TYPEButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Type_On");
				break;

			case WindowUpdateData.eSortType.FAVORITE:
				FAVORITEButton.GetComponent<Button>().interactable = false;
				FAVORITEButton.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_OrderSelectPopup_Favorite_On");
				break;
			default:
				Debug.Log("DiceOrderSelectButtonShifter::Start() WindowUpdateData.SortType:" + dataContainer.windowUpdateData.DiceSortType);
				break;
		}
	}

	//取得順を基準に並び替え
	public void SortDATE()
	{
		Debug.Log("DiceOrderSelectButtonShifter::SortDATE()");
		// Sorting runs first, so SortUpdateAction is called after the new index order is in place.
		diceListSorter.DoSort(WindowUpdateData.eSortType.DATE);

		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//レベルを基準に並び替え
	public void SortLEVEL()
	{
		Debug.Log("DiceOrderSelectButtonShifter::SortLEVEL()");
		diceListSorter.DoSort(WindowUpdateData.eSortType.LEVEL);

		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	//タイプを基準に並び替え
	public void SortTYPE()
	{
		Debug.Log("DiceOrderSelectButtonShifter::SortTYPE()");
		diceListSorter.DoSort(WindowUpdateData.eSortType.TYPE);

		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	/*
	 * SortFAVORITE
	 * お気に入りを基準に並び替え
	 */
	public void SortFAVORITE()
	{
		Debug.Log("DiceOrderSelectButtonShifter::SortFAVORITE()");
		diceListSorter.DoSort(WindowUpdateData.eSortType.FAVORITE);

		dataContainer.SortUpdateAction();

		GetComponent<TransitionButton>().DoTransition();
	}

	/*
	 * ソートポップアップを閉じる
	 */
	public void CloseWindow()
	{
		ShiftListWindow shiftListWindow = null;
		// GameObject.Find searches active objects by name. With no ListMaster, or no
		// ShiftListWindow on it, SetFlickStop is skipped and only the transition runs.
		if (GameObject.Find("ListMaster") != null)
		{
			shiftListWindow = GameObject.Find("ListMaster").GetComponent<ShiftListWindow>();
		}
		if (shiftListWindow != null)
		{
			shiftListWindow.SetFlickStop(false);
		}
		GetComponent<TransitionButton>().DoTransition();
	}
}
