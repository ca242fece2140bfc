/*
 * Popup that shows a character's potential level before and after an item use, mapping the stored
 * levels 1 through 6 onto the E through S sprites. On close it returns to the item list.
 */
using UnityEngine;
using UnityEngine.UI;

public class PotentialLevelChangePopup : MonoBehaviour {

	[SerializeField]
	private Image beforePotentialLevel;

	[SerializeField]
	private Image afterPotentialLevel;

	[SerializeField]
	private Sprite potentialS;
	[SerializeField]
	private Sprite potentialA;
	[SerializeField]
	private Sprite potentialB;
	[SerializeField]
	private Sprite potentialC;
	[SerializeField]
	private Sprite potentialD;
	[SerializeField]
	private Sprite potentialE;

	[SerializeField]
	private TransitionButton closeButton;

	private DataContainer dataContainer;	// 格納用データ
	private ServerRequest serverRequest;	// サーバー通信用データ

	private LoadingPanelController loadingPanelController;	// ローディングパネルコントローラー

	// Use this for initialization
	void Start () {
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		// Levels outside 1 to 6 match no case and leave the Image's sprite unchanged.
		switch (dataContainer.itemListData.beforePotentialLevel)
		{
		case 1:
			beforePotentialLevel.sprite = potentialE;
			break;
		case 2:
			beforePotentialLevel.sprite = potentialD;
			break;
		case 3:
			beforePotentialLevel.sprite = potentialC;
			break;
		case 4:
			beforePotentialLevel.sprite = potentialB;
			break;
		case 5:
			beforePotentialLevel.sprite = potentialA;
			break;
		case 6:
			beforePotentialLevel.sprite = potentialS;
			break;
		}
		switch (dataContainer.itemListData.afterPotentialLevel)
		{
		case 1:
			afterPotentialLevel.sprite = potentialE;
			break;
		case 2:
			afterPotentialLevel.sprite = potentialD;
			break;
		case 3:
			afterPotentialLevel.sprite = potentialC;
			break;
		case 4:
			afterPotentialLevel.sprite = potentialB;
			break;
		case 5:
			afterPotentialLevel.sprite = potentialA;
			break;
		case 6:
			afterPotentialLevel.sprite = potentialS;
			break;
		}
			
	}

	public void OnclickCloseButton()
	{
		// The list type is set before transitioning so the list window opens on items.
		dataContainer.listWindowData.showListType = eShowListType.item;

		closeButton.DoTransition();
	}
}
