/*
 * Pages the item list into a row of four slots, like the dice row. ItemParamInit must run before
 * UpdateItem. It builds four ItemBase children. UpdateItem then fills the slots for items count ×
 * 4 onward and hides the slots left empty on the last page.
 */
using UnityEngine;


public class ItemParam : MonoBehaviour
{
	private GameObject[] itemBase;
	private ListItemBase[] listItemBase;

	public bool[] columnIsActive = new bool[]{};

	private int listColumn, limitColumn;

	private int checkActiveColumn; // アクティブ判定する配列の上限値（アクティブになる場合があるから、アクティブ判定の可能性があるのはActiveされる最大値分だけ）


	public void ItemParamInit(IconFlashControl flashCtrl)
	{
		Debug.Log("ItemParam::ItemParamInit()");

		limitColumn    = 4; // 一列の表示数

		checkActiveColumn= limitColumn;

		itemBase       = new GameObject[limitColumn];
		listItemBase   = new ListItemBase[limitColumn];

		columnIsActive = new bool[limitColumn];

		for (int i = 0; i < limitColumn; i++) {
			itemBase[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Party/Window/ItemBase", transform.position, Quaternion.identity);

			itemBase[i].transform.SetParent (transform, false);
			columnIsActive[i] = false;
			listItemBase[i] = itemBase[i].GetComponent<ListItemBase>();
			listItemBase [i].ItemBaseInit (flashCtrl);
		}
	}

	public void UpdateItem(int count, ItemListData itemListData, int allCount, eBaseType baseType) // count 何回呼んでるか, allCount 全部で何回呼ぶか
	{
		Debug.Log("ItemParam::UpdateItem()");

		// Empty slots on the last page. For example, 9 items over 3 pages gives 3 × 4 − 9 = 3, so
		// the last page shows one slot.
		listColumn      = allCount * 4 - itemListData.userItems.Length; // 右側に表示するアイテムのコラムの数

		for (int i = 0; i < limitColumn; i++) {
			columnIsActive [i] = false; // 一旦全部非アクティブにする
		}

		int setColumn    = limitColumn; // 基本 4 × count が アイテム総数の時は 4 が値。
		if ((allCount - count) == 1) {
			setColumn     -= listColumn; // 最後のページは不足分（4×countがアイテム総数上回っている時）は除外した数が値になる。
		}

		// Items are read in stored order: num indexes userItems directly and is also passed as the
		// slot's list index.
		for (int i=0; i < setColumn; i++){
			int num = count * limitColumn + i;
			listItemBase[i].SetItemBaseParam(itemListData.userItems[num].id, itemListData.userItems[num].count, baseType, itemListData.userItems[num].image1, itemListData.userItems[num].lockedFlag, num, itemListData.userItems[num].lockedFlag);

			columnIsActive [i] = true;
		}

		// checkActiveColumn equals four, so all four slots are updated.
		for (int i = 0; i < checkActiveColumn; i++) {
			itemBase [i].SetActive (columnIsActive [i]);
		}
	}
}
