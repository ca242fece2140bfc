/*
 * Confirmation popup for a shop purchase. Start copies the message that Shop prepared. Execute
 * asks Shop to buy, then waits frame by frame until Shop.isConnecting clears. Cancel and
 * completion both close the popup through ClosePopup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmation : MonoBehaviour
{
	[SerializeField]
	private Text popupMessageText;
	[SerializeField]
	private Text executeButtonText;
	[SerializeField]
	private Text cancelButtonText;
	[SerializeField]
	private TransitionButton CloseTransition;

	private Shop shop;


	private void Start()
	{
		Debug.Log ("PurchaseConfirmation::Start() ");

		shop = GameObject.Find( "Shop" ).GetComponent<Shop>();

		popupMessageText.text = shop.purchaseConfirmPopupMsg;
	}



	// 追加のポップアップを閉じる
	public void ClosePopup()
	{
		Debug.Log("PurchaseConfirmation::ClosePopup() ");

		// ペイメントのキャンセル
		shop.CancelPurchase();

		// ポップアップを閉じるトランジション
		this.GetComponent<TransitionButton>().DoTransition();

	}

	public void OnclickCancelButton()
	{
		Debug.Log("PurchaseConfirmation::OnclickCancelButton() ");

		ClosePopup();
	}

	public void OnclickExecuteButton()
	{
		Debug.Log("PurchaseConfirmation::OnclickExecuteButton() ");

		shop.ExecutePurchase();

		// 購入完了を待つ
		StartCoroutine( IEWaitPurchaseComplete() );
	}


	// purchaser の処理が終了したらダイアログを閉じる
	private IEnumerator IEWaitPurchaseComplete()
	{
		// The flag is checked once per frame, and the loop ends only through yield break, so the
		// popup stays open while isConnecting is true.
		bool isLoop = true;
		while( isLoop )
		{
			if( !shop.isConnecting )
			{
				// Closing after completion also goes through shop.CancelPurchase, as every close
				// path does.
				ClosePopup();
				yield break;
			}	

			yield return null;
		}
	}

}
