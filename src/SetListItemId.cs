/*
 * Opens the item detail popup for this list item after storing its itemListNum as the selected
 * item in the shared DataContainer.
 */
using UnityEngine;

public class SetListItemId : MonoBehaviour {
	private TransitionButton transitionButton;
	private ListItemBase listItemBase;

	///<summary>
	///コンストラクタ
	///</summary>
	public SetListItemId(){}

	public void SetId()
	{
		Debug.Log("SetListItemId::SetId()");
		transitionButton = GetComponent<TransitionButton>();
		listItemBase = GetComponent<ListItemBase>();

		transitionButton.TransitionMode = TransitionMode.OpenPopup;
		transitionButton.Path = "SamplePanels/Main/Party/Popup/ItemDetailPopup";
		// Set before DoTransition so the selection is in place when the transition starts.
		SingletonMonoBehaviour<DataContainer>.Instance.itemListData.selectItemListNum = listItemBase.itemListNum;

		// 遷移ボタン.
		transitionButton.DoTransition();	
	}
}
