/*
 * Holds the helper list and reorders it with FirstSort, which uses the same five-pass scheme as
 * FriendData.FirstSort. It sorts an index permutation by friendSeq, speciesId, jobId, level and
 * then potentialLevelId, reading each key through the current permutation. It then copies the
 * helpers into a new array.
 */
using UnityEngine;

public class HelperData {

    public Helper[] helperList;                     //!<  ヘルパー一覧
    public int[] helperListIndex;                       //!<  ヘルパー一覧Index
    private int[] firstBasisArray;			            //!<  ヘルパーの並び替えに使用するリスト
    public int selectNum;

    public HelperData()
    {
    }

    /// <summary> FistSortの実行 </summary>
    public void FirstSort()
    {
        // A null helperList throws here. helperListIndex must already have at least
        // helperList.Length entries, since it is filled below but not allocated.
        firstBasisArray = new int[helperList.Length];
        int[] index = new int[helperList.Length];
        Helper[] sortFriendList = new Helper[helperList.Length];

        for (int i = 0; i < helperList.Length; i++)
        {
            firstBasisArray[i] = helperList[i].friendSeq;
            index[i] = i;
            helperListIndex[i] = i;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);


        for (int i = 0; i < helperList.Length; i++)
        {
            firstBasisArray[i] = helperList[index[i]].speciesId;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);

        for (int i = 0; i < helperList.Length; i++)
        {
            firstBasisArray[i] = helperList[index[i]].jobId;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);

        for (int i = 0; i < helperList.Length; i++)
        {
            firstBasisArray[i] = helperList[index[i]].level;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);

        for (int i = 0; i < helperList.Length; i++)
        {
            firstBasisArray[i] = helperList[index[i]].potentialLevelId;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);

        for (int i = 0; i < helperList.Length; i++)
        {
            sortFriendList[i] = helperList[index[i]];
        }
        // helperListIndex stays 0..n-1; only helperList is reordered.
        helperList = sortFriendList;
    }
}
