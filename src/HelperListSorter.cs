/**
 * リストを現在のソート条件でソート
 * 
 **/

using UnityEngine;

/// <summary>
/// Orders helperListIndex through several chained MergeSort passes, ending with the field the
/// caller chose. The helper list itself is never passed to the sorter, so only the index array
/// changes.
/// </summary>
public class HelperListSorter : MonoBehaviour {
	
	DataContainer		dataContainer;

	/// <summary>
	/// Reused by every pass and reallocated before each one, always sized to helperList.Length and
	/// parallel to it.
	/// </summary>
	int[]				basisArray;//ソートの基準となる配列

	void Start () {
		Debug.Log("HelperListSorter::Start()");

		// DoSort reads helperData through this field, so Start must run before it.
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;


	}


	//データ領域にあるソート条件データを元に、ソート条件を最新のものへアップデートする
	public void DoSort(WindowUpdateData.eSortType sortType){

		Debug.Log("HelperListSorter::DoSort() " + "SortType:" + sortType );

		//存在しないソートタイプを引いた場合にソートを実行するか制御する
		bool isDoSort = true;

		//ソートの基準が変わっているかもしれないので格納
		dataContainer.windowUpdateData.HelperSortType = sortType;


		//被りが出ても昇順にソートされなくなるだけなので先に被りに対してのソートを行う。絶対id順もこうやって作る。
		//ユニークIDソート
		basisArray = new int[dataContainer.helperData.helperList.Length];
		// The passes go from least to most significant key: friendSeq, speciesId, jobId, level,
		// potentialLevelId, then the chosen field. If MergeSort keeps equal keys in their current
		// order, the last pass decides the order and each earlier pass only breaks ties.
		for(int i = 0 ; i < dataContainer.helperData.helperList.Length ; i++){
			basisArray[i] = dataContainer.helperData.helperList[i].friendSeq;
		}
		ListSorter.MergeSort(dataContainer.helperData.helperListIndex, basisArray , false);

		//SpeciesIDソート
		basisArray = new int[dataContainer.helperData.helperList.Length];
		for(int i = 0 ; i < dataContainer.helperData.helperList.Length ; i++){
			basisArray[i] = dataContainer.helperData.helperList[i].speciesId;
		}
		// Example: helpers A (speciesId 3, friendSeq 1) and B (speciesId 3, friendSeq 2) tie on
		// species, so after this pass they keep the friendSeq order A, B.
		ListSorter.MergeSort(dataContainer.helperData.helperListIndex, basisArray , false);

		//JobIDソート
		basisArray = new int[dataContainer.helperData.helperList.Length];
		for(int i = 0 ; i < dataContainer.helperData.helperList.Length ; i++){
			basisArray[i] = dataContainer.helperData.helperList[i].jobId;
		}
		ListSorter.MergeSort(dataContainer.helperData.helperListIndex, basisArray , false);

		//LevelIDソート
		basisArray = new int[dataContainer.helperData.helperList.Length];
		for(int i = 0 ; i < dataContainer.helperData.helperList.Length ; i++){
			basisArray[i] = dataContainer.helperData.helperList[i].level;
		}
		ListSorter.MergeSort(dataContainer.helperData.helperListIndex, basisArray , false);

		//potentialLevelIdソート
		basisArray = new int[dataContainer.helperData.helperList.Length];
		for(int i = 0 ; i < dataContainer.helperData.helperList.Length ; i++){
			basisArray[i] = dataContainer.helperData.helperList[i].potentialLevelId;
		}
		// After this pass the list is ordered by potentialLevelId, and an invalid sort type ends
		// with this order because the final pass is skipped.
		ListSorter.MergeSort(dataContainer.helperData.helperListIndex, basisArray , false);



		//格納されている基準値をコピー
		basisArray = new int[dataContainer.helperData.helperList.Length];


		// Each case fills the fresh array in helperList order; choosing SPECIES, LEVEL, POTENTIAL
		// or REGIST repeats a key an earlier pass already used, which only makes that key the
		// deciding one.
		switch(dataContainer.windowUpdateData.HelperSortType){
		case WindowUpdateData.eSortType.HP:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].hitpoint;

			}
			break;
		case WindowUpdateData.eSortType.ATK:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].attack;
			}
			break;
		case WindowUpdateData.eSortType.DEF:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].defence;
			}
			break;
		case WindowUpdateData.eSortType.HEAL:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].heal;
			}
			break;
		case WindowUpdateData.eSortType.AGI:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].agility;
			}
			break;
		case WindowUpdateData.eSortType.REGIST:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].friendSeq;
			}
			break;
		case WindowUpdateData.eSortType.SPECIES:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].speciesId;
			}
			break;
		case WindowUpdateData.eSortType.LEVEL:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].level;
			}
			break;
		case WindowUpdateData.eSortType.POTENTIAL:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].potentialLevelId;
			}
			break;
		case WindowUpdateData.eSortType.JOB:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].jobId;
			}
			break;
		case WindowUpdateData.eSortType.RANK:
			for(int i= 0 ;i<dataContainer.helperData.helperList.Length ; i++){
				basisArray[i] = dataContainer.helperData.helperList[i].rank;
			}
			break;
		default:
			Debug.Log("HelperListSorter::DoSort() " + "SortType is range of error:" + dataContainer.windowUpdateData.HelperSortType );
			// Unlike FriendListSorter, there is no id fallback here; the type has still been
			// stored above, and the five earlier passes have already reordered the index.
			isDoSort = false;//エラーのときはソートしない
			break;
		}


		//ソート
		Debug.Log("HelperListSorter::DoSort()" );
		if(isDoSort){
			// This is the most significant pass; for example, if A and B both have HP 500, their
			// relative order comes from the earlier passes.
			ListSorter.MergeSort(dataContainer.helperData.helperListIndex, basisArray , false);
		}
	}
}
