/*
 * Shows a shop shortage popup. Start reads the purchase type from the Shop object's PurchaseItem
 * and picks both the message and the shop section to scroll to. The purchase button saves that
 * target in shared shop data before transitioning, while cancel only transitions.
 */
using UnityEngine;
using UnityEngine.UI;

public class LackPopup : MonoBehaviour
{
	[SerializeField]
	private Text popupMessageText;
	[SerializeField]
	private Button purchaseButton;


	private eScrollTarget scrollTarget;

	private PurchaseItem purchaseItem;


	private void Start()
	{
		Debug.Log( "LackPopup::Start() ");

		purchaseItem = GameObject.Find( "Shop" ).GetComponent<PurchaseItem>();

		// The message names the currency the purchase spends: coin and extension purchases lead to
		// the sapphire section, dice purchases to the coin section. Sapphire purchases set no text
		// and leave scrollTarget at its default.
		switch( purchaseItem.purchaseType )
		{
		case ePurchaseType.Sapphire:
			break;

		case ePurchaseType.Coin:
			popupMessageText.text = "サファイアが不足しています\nサファイアを購入しますか？";
			scrollTarget = eScrollTarget.Sapphire;
			break;

		case ePurchaseType.Dice:
			popupMessageText.text = "コインが不足しています\nコインを購入しますか？";
			scrollTarget = eScrollTarget.Coin;
			break;

		case ePurchaseType.Extension:
			popupMessageText.text = "サファイアが不足しています\nサファイアを購入しますか？";
			scrollTarget = eScrollTarget.Sapphire;
			break;

		default:
			Debug.LogError( "LackPopup::Start() purchaseType:" + purchaseItem.purchaseType );
			break;
		}
	}


	public void OnClickPurchaseButton()
	{
		Debug.Log ("LackPopup::OnClickPurchaseButton()");

		//TransitionButtonで自動生成される購入飛んだ後に移動先の指示
		DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		// The target is stored before the transition so the shop screen can read it after the
		// move.
		dataContainer.shopData.ScrollTarget = scrollTarget;
		
		this.GetComponent<TransitionButton>().DoTransition();
	}


	public void OnClickCancelButton()
	{
		Debug.Log ("LackPopup::OnClickCancelButton()");

		this.GetComponent<TransitionButton>().DoTransition();
	}
}
