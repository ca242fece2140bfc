/*
 * Reorders dataContainer.diceListData.diceListIndex by dice attributes through
 * ListSorter.MergeSort. DoSort builds a key array in which entry i holds a field of userDices[i].
 * It runs the sort four times, on id, jobId, level and diceTypeId, then once more on the key
 * picked by sortType, and records that type in windowUpdateData.DiceSortType. Start must run
 * before DoSort because that is where the DataContainer reference is obtained.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceListSorter : MonoBehaviour
{

	DataContainer dataContainer;		// データコンテナクラス

	int[] basisArray;       // 参照するデータ配列

	void Start()
	{
		Debug.Log("DiceListSorter::Start()");

		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	/*
	 * public DoSort
	 * ダイスソート
	 */
	public void DoSort(WindowUpdateData.eSortType sortType)
	{
		Debug.Log("DiceListSorter::DoSort() SortType:" + sortType);
		basisArray = new int[dataContainer.diceListData.userDices.Length];

		for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
		{
			basisArray[i] = dataContainer.diceListData.userDices[i].id;
		}

		// The fixed passes come first and the chosen key comes last. If MergeSort keeps the
		// existing order of equal keys, the last pass decides the main order and earlier passes
		// order the ties, with diceTypeId before level, level before jobId and jobId before id.
		ListSorter.MergeSort(dataContainer.diceListData.diceListIndex, basisArray, false);   // 二番目の降格ソート

		basisArray = new int[dataContainer.diceListData.userDices.Length];


		for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
		{
			basisArray[i] = dataContainer.diceListData.userDices[i].jobId;
		}

		ListSorter.MergeSort(dataContainer.diceListData.diceListIndex, basisArray, false);   // 二番目の降格ソート

		basisArray = new int[dataContainer.diceListData.userDices.Length];

		for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
		{
			basisArray[i] = dataContainer.diceListData.userDices[i].level;
		}

		ListSorter.MergeSort(dataContainer.diceListData.diceListIndex, basisArray, false);   // 二番目の降格ソート

		basisArray = new int[dataContainer.diceListData.userDices.Length];

		for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
		{
			basisArray[i] = dataContainer.diceListData.userDices[i].diceTypeId;
		}

		ListSorter.MergeSort(dataContainer.diceListData.diceListIndex, basisArray, false);   // 二番目の降格ソート

		// Every branch below, the default included, fills every entry of this fresh array.
		basisArray = new int[dataContainer.diceListData.userDices.Length];

		dataContainer.windowUpdateData.DiceSortType = sortType;

		switch (dataContainer.windowUpdateData.DiceSortType)
		{
			case WindowUpdateData.eSortType.LEVEL:

				for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
				{
					basisArray[i] = dataContainer.diceListData.userDices[i].level;
				}

				break;

			case WindowUpdateData.eSortType.TYPE:

				for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
				{
					basisArray[i] = dataContainer.diceListData.userDices[i].diceTypeId;
				}

				break;

			case WindowUpdateData.eSortType.FAVORITE:

				for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
				{
					basisArray[i] = dataContainer.diceListData.userDices[i].favoriteFlag;
				}

				break;

			// DATE and the default branch both key on id. An unknown sort type therefore sorts as
			// DATE, while the unknown value stays in DiceSortType because it was stored before the
			// switch.
			case WindowUpdateData.eSortType.DATE:


				for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
				{
					basisArray[i] = dataContainer.diceListData.userDices[i].id;
				}

				break;

			default:
				Debug.Log("DiceListSorter::DoSort() SortType is range of error:" + dataContainer.windowUpdateData.DiceSortType);

				for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
				{
					basisArray[i] = dataContainer.diceListData.userDices[i].id;
				}

				break;


		}

		Debug.Log("DiceListSorter::DoSort()");

		ListSorter.MergeSort(dataContainer.diceListData.diceListIndex, basisArray, false);

	}
}
