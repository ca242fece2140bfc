/*
 * Holds the user's characters for list screens, an index array, a selected position, and the
 * ucids, beforeCoin and afterCoin fields, and can give the characters a default order.
 */
using System;
using UnityEngine;

public class CharaListData
{
	public UserCharacters[] userCharacters;
	public Int32[] charaListIndex;
	public int selectCharaListNum;

	public String ucids = string.Empty; 
	public Int32 beforeCoin = 0;
	public Int32 afterCoin = 0;

	private Int32[] firstBasisArray;

	/// <summary>
	/// Runs five ListSorter passes over one index array, keyed in turn by id, speciesId, jobId,
	/// level and potentialLevelId. Before each pass the key array is refilled from the order the
	/// previous pass left, so later keys act on an already arranged list. charaListIndex must
	/// already hold at least the list length and is only reset to 0..n-1.
	/// </summary>
	public void FirstSort()
	{
		Debug.Log("CharaListData::FirstSort()");

		this.firstBasisArray = new Int32[this.userCharacters.Length];
		var indices = new Int32[this.userCharacters.Length];
		var tempUserCharacters = new UserCharacters[this.userCharacters.Length];


		for (Int32 i = 0; i < this.userCharacters.Length; ++i) {
			this.firstBasisArray[i] = this.userCharacters[i].id;
			this.charaListIndex[i] = i;
			indices[i] = i;
		}
		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userCharacters.Length; ++i) {
			this.firstBasisArray[i] = this.userCharacters[indices[i]].speciesId;
		}
		ListSorter.BubbleSort(indices, this.firstBasisArray,false);

		for (Int32 i = 0; i < this.userCharacters.Length; ++i) {
			this.firstBasisArray[i] = this.userCharacters[indices[i]].jobId;
		}
		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userCharacters.Length; ++i) {
			this.firstBasisArray[i] = this.userCharacters[indices[i]].level;
		}
		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userCharacters.Length; ++i) {
			this.firstBasisArray[i] = this.userCharacters[indices[i]].potentialLevelId;
		}
		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userCharacters.Length; ++i) {
			tempUserCharacters[i] = this.userCharacters[indices[i]];
		}
		this.userCharacters = tempUserCharacters;
	}
}
