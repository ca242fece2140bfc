/*
 * Clears one slot of the deck's parallel multiple-selection arrays when its button is pressed,
 * then refreshes the selection display.
 */
using UnityEngine;

public class RemoveMultipleSelectChara : MonoBehaviour
{
	private DataContainer dataContainer;

	/// <summary>
	/// Index of the slot in each parallel array that this button clears.
	/// </summary>
	[SerializeField]
	private int charaButtonNum;

	[SerializeField]
	private SetSelectDeckChara setSelectDeckChara;

	private void Start()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance; // DataContainerがHierarchy上に無いと未割当になる（コンソールにエラーが表示される）
	}

	// charaButtonNumのボタンが押下されたら、配列からキャラデータをリセット
	public void Remove()
	{
		Debug.Log("RemoveMultipleSelectChara::Remove()");

		// Only an occupied slot (a non-empty id) is cleared, so selectedLength drops once per
		// filled slot and a repeat press changes nothing.
		if (string.Empty != dataContainer.deckData.multipleSelectChara[charaButtonNum])
		{
			dataContainer.deckData.multipleSelectChara[charaButtonNum] = string.Empty;
			dataContainer.deckData.multipleSelectCharaImage[charaButtonNum] = string.Empty;
			dataContainer.deckData.multipleSelectCharaPotential[charaButtonNum] = string.Empty;
			dataContainer.deckData.multipleSelectCharaLevel[charaButtonNum] = 0;
			dataContainer.deckData.multipleSelectBaseJobId[charaButtonNum] = 0;
			dataContainer.deckData.selectedLength--;

			setSelectDeckChara.UpdateDisplay();
		}
	}
}
