/*
 * Builds one sort key per owned character and passes it, with the character index list, to
 * ListSorter.MergeSort. Start caches the DataContainer singleton that DoSort reads, so DoSort
 * needs Start to have run first. DoSort stores the requested sort type and fills one key array
 * with the matching value for each character. It uses the long array for dates and the int array
 * for every other type.
 */
using UnityEngine;
using System;

/// <summary>
/// キャラクターリスト並び替え処理クラス
/// CharaListFavoriteButton から 機能を分けて作成しました
/// </summary>
public class CharaListSorter : MonoBehaviour
{
    /// <summary>
    /// 所持キャラクターデータ
    /// </summary>
    private DataContainer dataContainer;
    /// <summary>
    /// 並び替え基準値用配列
    /// </summary>
    private int[] basisArray;
    /// <summary>
    /// 並び替え基準値用配列(Long型)
    /// </summary>
    private long[] longArray;

    private void Start()
    {
        Debug.Log("CharaListSorter::Start()");
        // Until this runs, dataContainer is null and a DoSort call would throw a
        // NullReferenceException.
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }
    /// <summary>
    /// 渡されたソート種別でリストのデータを並び替えます
    /// </summary>
    /// <param name="sortType"></param>
    public void DoSort(WindowUpdateData.eSortType sortType)
    {
        // The logged value is the type stored before this call, because the new sortType is
        // written a few lines below.
        Debug.Log("CharaListSorter::DoSort() dataContainer.windowUpdateData.SortType:" + dataContainer.windowUpdateData.CharaSortType);
        // Both arrays are rebuilt on each call with one slot per owned character, so key i belongs
        // to userCharacters[i]. Only one array gets filled, and the other stays all zeros. With no
        // characters both arrays are empty and every loop is skipped.
        longArray = new long[dataContainer.charaListData.userCharacters.Length];
        basisArray = new int[dataContainer.charaListData.userCharacters.Length];

        //並び替え順を更新
        dataContainer.windowUpdateData.CharaSortType = sortType;

        // The switch reads the value just stored, which equals sortType.
        switch (dataContainer.windowUpdateData.CharaSortType)
        {
            case WindowUpdateData.eSortType.HP:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].hitpoint;
                }
                break;

            case WindowUpdateData.eSortType.ATK:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].attack;
                }
                break;

            case WindowUpdateData.eSortType.DEF:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].defense;
                }
                break;

            case WindowUpdateData.eSortType.HEAL:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].heal;
                }
                break;

            case WindowUpdateData.eSortType.AGI:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].agility;
                }
                break;

            case WindowUpdateData.eSortType.DATE:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    // DateTime.Parse reads gotAt with the current culture and throws
                    // FormatException if the text is not a date. Ticks turns it into a long, so
                    // later dates get larger keys; for example, one day later adds 864,000,000,000
                    // ticks.
                    longArray[i] = DateTime.Parse(dataContainer.charaListData.userCharacters[i].gotAt).Ticks;
                }
                break;

            case WindowUpdateData.eSortType.SPECIES:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].speciesId;
                }
                break;

            case WindowUpdateData.eSortType.LEVEL:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].level;
                }
                break;

            case WindowUpdateData.eSortType.POTENTIAL:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].potentialLevelId;
                }
                break;

            case WindowUpdateData.eSortType.JOB:
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].jobId;
                }
                break;

            // Any sort type not listed above uses the character id as its key.
            default:
                Debug.Log("CharaListSorter::DoSort() SortType is range of error:" + dataContainer.windowUpdateData.CharaSortType);
                for (int i = 0; i < dataContainer.charaListData.userCharacters.Length; i++)
                {
                    basisArray[i] = dataContainer.charaListData.userCharacters[i].id;
                }
                break;
        }

        //並び替え実行
        if (WindowUpdateData.eSortType.DATE == dataContainer.windowUpdateData.CharaSortType)
        {
			// DATE is the only type whose keys are in longArray, so this check must match the case
			// that filled it. The same false flag is passed on both paths.
			ListSorter.MergeSort(dataContainer.charaListData.charaListIndex, longArray, false);
        }
        else
        {
			ListSorter.MergeSort(dataContainer.charaListData.charaListIndex, basisArray, false);
        }
    }
}
