/*
 * Failure popup that reuses the confirmation flow: Start copies both the message and the execute
 * button label from Shop. Execute buys through Shop and waits for isConnecting to clear.
 * ClosePopup is private, so only the two button handlers close it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseFailure : MonoBehaviour
{
	[SerializeField]
	private Text popupMessageText;
	[SerializeField]
	private Text executeButtonText;
	[SerializeField]
	private TransitionButton CloseTransition;

	private Shop shop;


	private void Start()
	{
		Debug.Log ("PurchaseConfirmation::Start() ");

		shop = GameObject.Find( "Shop" ).GetComponent<Shop>();

		popupMessageText.text = shop.purchaseConfirmPopupMsg;

		// The button label comes from Shop as well, so Shop sets both strings before this popup
		// starts.
		executeButtonText.text = shop.purchaseConfirmExecuteButtonMsg;
	}


	// 追加のポップアップを閉じる
	private void ClosePopup()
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


	// 購入完了の処理が終わるまで待つ
	private IEnumerator IEWaitPurchaseComplete()
	{
		bool isLoop = true;
		while( isLoop )
		{
			// Polled once per frame until Shop finishes connecting.
			if( !shop.isConnecting )
			{
				// As on cancel, this close path also calls shop.CancelPurchase.
				ClosePopup();

				yield break;
			}	

			yield return null;
		}
	}
}
