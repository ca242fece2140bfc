/**
 * リストを現在のソート条件でソート
 * 
 **/

using UnityEngine;

/// <summary>
/// Builds a key array from one field of each friend and hands it, with friendListIndex, to
/// ListSorter.MergeSort. It must sit on the DataContainer singleton's object, because
/// FriendOrderSelectButtonShifter fetches it there with GetComponent.
/// </summary>
public class FriendListSorter : MonoBehaviour {
	
	DataContainer		dataContainer;

	/// <summary>
	/// Parallel to friendList: entry i holds the chosen field of friendList[i]. It is rebuilt on
	/// every DoSort call, so its length matches the list at that moment.
	/// </summary>
	int[]				basisArray;//ソートの基準となる配列

	void Start () {
		Debug.Log("FriendListSorter::Start()");

		// DoSort dereferences this field, so it must not run before Start; Unity does not order
		// Start calls across objects, so another object's Start can run first.
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;


	}


	//データ領域にあるソート条件データを元に、ソート条件を最新のものへアップデートする
	public void DoSort(WindowUpdateData.eSortType sortType){

		Debug.Log("FriendListSorter::DoSort() " + "SortType:" + sortType );

		// Allocated before the switch so every branch, default included, writes into an array of
		// the current length; an empty list gives a zero-length array and MergeSort is still
		// called.
		basisArray = new int[dataContainer.friendData.friendList.Length];
	
		//ソートの基準が変わっているかもしれないので格納
		dataContainer.windowUpdateData.FriendSortType = sortType;


		//格納されている基準値をコピー
		switch(dataContainer.windowUpdateData.FriendSortType){
		// Each case copies one field per friend in list order; for example, hitpoints 120, 80 and
		// 200 give basisArray {120, 80, 200}.
		case WindowUpdateData.eSortType.HP:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].hitpoint;

			}
			break;
		case WindowUpdateData.eSortType.ATK:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].attack;
			}
			break;
		case WindowUpdateData.eSortType.DEF:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].defense;
			}
			break;
		case WindowUpdateData.eSortType.HEAL:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].heal;
			}
			break;
		case WindowUpdateData.eSortType.AGI:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].agility;
			}
			break;
		case WindowUpdateData.eSortType.REGIST:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].friendSeq;
			}
			break;
		case WindowUpdateData.eSortType.SPECIES:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].speciesId;
			}
			break;
		case WindowUpdateData.eSortType.LEVEL:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].level;
			}
			break;
		case WindowUpdateData.eSortType.POTENTIAL:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].potentialLevelId;
			}
			break;
		case WindowUpdateData.eSortType.JOB:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].jobId;
			}
			break;
		case WindowUpdateData.eSortType.RANK:
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				basisArray[i] = dataContainer.friendData.friendList[i].rank;
			}
			break;
		// An out-of-range type has already been stored in windowUpdateData above; the list is then
		// ordered by id rather than left as it was.
		default:
			Debug.Log("FriendListSorter::DoSort() " + "SortType is range of error:" + dataContainer.windowUpdateData.FriendSortType );
			for(int i= 0 ;i<dataContainer.friendData.friendList.Length ; i++){
				//エラーならIDでとる
				basisArray[i] = dataContainer.friendData.friendList[i].id ;
			}
			break;
		}

		//ソート
		Debug.Log("FriendListSorter::DoSort()" );
		// friendList itself is not passed, so only friendListIndex and basisArray reach the
		// sorter; the caller runs SortUpdateAction afterwards to show the new order.
		ListSorter.MergeSort(dataContainer.friendData.friendListIndex, basisArray , false);
	}


}
