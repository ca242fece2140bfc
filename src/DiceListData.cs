/*
 * Holds the user's dice, the selected dice and character context, and the connection, helper and
 * friend flags for dice screens, and can put the dice into a default order.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DiceListData 
{
	public UserDices[] userDices;
	public UserDices diceDetail;
	public Int32 selectDiceId;
	public Int32[] diceListIndex;
	public Int32 selectDiceListNum;
	public Int32 selectCharaId;
	public Int32 selectCharaJobId;
	public Int32 selectCharaBaseJobId;
	public Int32 equipmentDiceId;
	public Int32 beforeDiceNum;
	public Int32 afterDiceNum;
	public string selectDiceName;
	public bool isConnected;
	public bool isHelper;
	public bool isFriend;
	public int equipNum;
	public int equipSelectCount;

	private Int32[] firstBasisArray;

	/// <summary>
	/// beforeDiceNum, afterDiceNum, the equip counts and the arrays keep their language defaults.
	/// </summary>
	public DiceListData()
	{
		this.selectDiceId = 0;
		this.selectDiceListNum = 0;
		this.selectCharaId = 0;
		this.selectCharaJobId = 0;
		this.selectCharaBaseJobId = 0;
		this.equipmentDiceId = 0;
		this.isConnected = false;
		this.isHelper = false;
		this.isFriend = false;
	}

	/// <summary>
	/// Sorts one index array in three ListSorter passes keyed by id, diceTypeId and level,
	/// refilling the key array from the current index order before each pass, then rebuilds
	/// userDices in the final order. diceListIndex must already hold at least userDices.Length
	/// entries and is reset to 0..n-1, not reordered.
	/// </summary>
	public void FirstSort()
	{
		Debug.Log("DiceListData::FirstSort()");

	    this.firstBasisArray = new Int32[this.userDices.Length];
		var indices = new Int32[this.userDices.Length];
		var tempUserDices = new UserDices[this.userDices.Length];

		for (Int32 i = 0; i < this.userDices.Length; ++i) {
			this.firstBasisArray[i] = this.userDices[i].id;
			indices[i] = i;
			this.diceListIndex[i] = i;
		}

		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userDices.Length; ++i) {
			this.firstBasisArray[i] = this.userDices[indices[i]].diceTypeId;
		}

		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userDices.Length; ++i) {
			this.firstBasisArray[i] = this.userDices[indices[i]].level;
		}

		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.userDices.Length; ++i) {
			tempUserDices[i] = this.userDices[indices[i]];
		}

		this.userDices = tempUserDices;
	}
}
