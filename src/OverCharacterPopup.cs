/*
 * Handles the two buttons of the character limit popup; each one fires its own transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverCharacterPopup : MonoBehaviour {

	[SerializeField]
	private Button extendButton = null;

	[SerializeField]
	private Button SellButton = null;

	//ショップへ移動
	public void OnClickExtendButton(){

		Debug.Log("OverCharacterPopup::OnClickExtendButton()");

		// Sets the shop's scroll target to Extension in DataContainer before the transition.
		SingletonMonoBehaviour<DataContainer> .Instance.shopData.ScrollTarget = eScrollTarget.Extension;
		extendButton.GetComponent<TransitionButton> ().DoTransition ();
	}

	public void OnClickSellButton(){

		Debug.Log("OverCharacterPopup::OnClickSellButton()");
		SellButton.GetComponent<TransitionButton> ().DoTransition ();
	}

}
