/*
 * Builds a row of four dice slots under this object from prefabs, and on each update fills the
 * slots for one page of the dice list and shows only the filled ones. DiceParamInit must run
 * before UpdateDice: it picks the strengthening or plain slot prefab by base type, and UpdateDice
 * uses the matching slot array. Slots are shown or hidden through columnIsActive, which is reset
 * to false, set true as each slot is filled, then applied with SetActive. In dice-select mode the
 * page comes from a cursor kept on DiceListData, so successive calls walk forward through the
 * list.
 */
using UnityEngine;


public class DiceParam : MonoBehaviour
{
	private GameObject[] diceBase;
	private ListDiceBase[] listDiceBase;
	private StrengtheningDiceBase[] strengtheningListDiceBase;

	private eBaseType baseType;

	/// <summary>
	/// Replaced by a four-entry array in DiceParamInit; UpdateDice rewrites it on every call and
	/// copies it onto the slots' active state.
	/// </summary>
	public bool[] columnIsActive = new bool[]{};

	private int listColumn, limitColumn;

	private int checkActiveColumn; // アクティブ判定する配列の上限値（アクティブになる場合があるから、アクティブ判定の可能性があるのはActiveされる最大値分だけ）

	private string diceBasePath;

	// レベルアップ成功可否
	public bool levelUpFlg;

	/// <summary>
	/// Creates four slot instances as children of this object and initialises each one with the
	/// shared flash control. Only the slot array for the given type is filled.
	/// </summary>
	public void DiceParamInit(IconFlashControl flashCtrl, eBaseType type)
	{
		Debug.Log("DiceParam::DiceParamInit()");

		baseType                       = type;

		limitColumn                    = 4; // 一列の表示数

		checkActiveColumn              = limitColumn;

		diceBase                       = new GameObject[limitColumn];

		columnIsActive                 = new bool[limitColumn];

		// Only the array for this type is created, so UpdateDice must later be given the same kind
		// of type; the other array stays unassigned.
		if (baseType == eBaseType.Strengthening) {
			diceBasePath               = "SamplePanels/Main/Party/Window/StrengtheningDiceBase";
			strengtheningListDiceBase  = new StrengtheningDiceBase[limitColumn];

			for (int i = 0; i < limitColumn; i++) {
				diceBase[i]            = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(diceBasePath);
				// The world position is set first, and SetParent with false then keeps that value
				// as the local position.
				diceBase[i].transform.position = transform.position;
				diceBase[i].transform.SetParent (transform, false);
				columnIsActive[i]      = false;
				strengtheningListDiceBase[i] = diceBase[i].GetComponent<StrengtheningDiceBase>();
				strengtheningListDiceBase[i].StrengtheningDiceBaseInit(flashCtrl);
			}
		}
		else {
			diceBasePath               = "SamplePanels/Main/Party/Window/DiceBase";
			listDiceBase               = new ListDiceBase[limitColumn];

			for (int i = 0; i < limitColumn; i++) {
				diceBase[i]            = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(diceBasePath, transform.position, Quaternion.identity);
				diceBase[i].transform.SetParent (transform, false);
				columnIsActive[i]      = false;
				listDiceBase[i] = diceBase[i].GetComponent<ListDiceBase>();
				listDiceBase[i].DiceBaseInit(flashCtrl);
			}
		}
	}

	/// <summary>
	/// count is the zero-based page and allCount is the number of pages; the slot for page p,
	/// column i reads sorted entry p × 4 + i.
	/// </summary>
	public void UpdateDice(int count, DiceListData diceListData, int allCount, eBaseType baseType) // count 何回呼んでるか, allCount 全部で何回呼ぶか
	{
		Debug.Log("DiceParam::UpdateDice()");

		if (baseType == eBaseType.DiceSelect) {
			// Number of empty slots on the last page. For example, 10 dice over 3 pages gives 3 ×
			// 4 − 10 = 2.
			listColumn = allCount * 4 - diceListData.equipNum; // 右側に表示するダイスのコラムの数

		} else {
			listColumn = allCount * 4 - diceListData.userDices.Length; // 右側に表示するダイスのコラムの数
		}

		for (int i = 0; i < limitColumn; i++) {
			columnIsActive[i] = false; // 一旦全部非アクティブにする
		}

		int setColumn = limitColumn; // 基本 4 × count が ダイス総数の時は 4 が値。

		// Only the last page (count == allCount − 1) is trimmed. With the example above, setColumn
		// becomes 4 − 2 = 2, so entries 8 and 9 fill slots 0 and 1.
		if ((allCount - count) == 1) {
			setColumn -= listColumn; // 最後のページは不足分（4×countがダイス総数上回っている時）は除外した数が値になる。
		}

		if (baseType == eBaseType.Strengthening)
		{
			levelUpFlg = false;
			for (int i=0; i < setColumn; i++){
				// num is the position in sorted order, and diceListIndex maps it to the userDices
				// entry. For example, page 1 slot 2 gives num 6.
				int num = count * limitColumn + i;

				strengtheningListDiceBase[i].SetStrengtheningDiceBaseParam(diceListData.userDices[diceListData.diceListIndex[num]].id, diceListData.userDices[diceListData.diceListIndex[num]].count, diceListData.userDices[diceListData.diceListIndex[num]].diceId, diceListData.userDices[diceListData.diceListIndex[num]].name, diceListData.userDices[diceListData.diceListIndex[num]].image1, diceListData.diceListIndex[num], diceListData.userDices[diceListData.diceListIndex[num]].favoriteFlag, diceListData.userDices[diceListData.diceListIndex[num]].level, diceListData.userDices[diceListData.diceListIndex[num]].upLevelCoin, diceListData.userDices[diceListData.diceListIndex[num]].jobId);

				columnIsActive[i] = true;

				// levelUpFlg ends true if any filled slot reports a level-up after its parameters
				// are set.
				if (strengtheningListDiceBase[i].levelUpFlg) {
					levelUpFlg = true;
				}
			}
		}
		else if (baseType == eBaseType.DiceSelect)
		{
			int flashColumn = 0;
			// Ignores count and setColumn. It scans from the shared equipSelectCount, skips dice
			// that are not equipped, and fills up to four slots. The cursor is left just past the
			// last dice read, so the next call resumes there.
			while (diceListData.equipSelectCount < diceListData.userDices.Length)
			{
				int num = diceListData.equipSelectCount;
				diceListData.equipSelectCount++;

				if (!diceListData.userDices[diceListData.diceListIndex[num]].isEquip) {
					continue;
				}

				listDiceBase[flashColumn].SetDiceBaseParam(diceListData.userDices[diceListData.diceListIndex[num]].id, diceListData.userDices[diceListData.diceListIndex[num]].level, diceListData.userDices[diceListData.diceListIndex[num]].diceId, baseType, diceListData.userDices[diceListData.diceListIndex[num]].name, diceListData.userDices[diceListData.diceListIndex[num]].image1, diceListData.diceListIndex[num], diceListData.userDices[diceListData.diceListIndex[num]].favoriteFlag, diceListData.userDices[diceListData.diceListIndex[num]].jobId);

				columnIsActive[flashColumn] = true;
				flashColumn++;

				if (4 <= flashColumn) {
					break;
				}
			}

		}
		else
		{
			for (int i=0; i < setColumn; i++){
				int num = count * limitColumn + i;

				listDiceBase[i].SetDiceBaseParam(diceListData.userDices[diceListData.diceListIndex[num]].id, diceListData.userDices[diceListData.diceListIndex[num]].level, diceListData.userDices[diceListData.diceListIndex[num]].diceId, baseType, diceListData.userDices[diceListData.diceListIndex[num]].name, diceListData.userDices[diceListData.diceListIndex[num]].image1, diceListData.diceListIndex[num], diceListData.userDices[diceListData.diceListIndex[num]].favoriteFlag, diceListData.userDices[diceListData.diceListIndex[num]].jobId);

				columnIsActive[i] = true;
			}
		}

		// checkActiveColumn equals four, so every slot is shown or hidden to match columnIsActive.
		for (int i = 0; i < checkActiveColumn; i++) {
			diceBase[i].SetActive(columnIsActive[i]);
		}
	}
}
