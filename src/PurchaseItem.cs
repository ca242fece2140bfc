/*
 * Runs shop purchases for the purchaseType and shop set from outside. Every public entry point
 * funnels into PurchaseItemRun, which shows the loading panel and either hands sapphire purchases
 * to Purchaser or posts coin, dice and extension purchases to the server. Server success tracks an
 * event, refetches user data, refreshes the display and tells Shop the purchase is done. Failures
 * hide the panel and run the connection manager's TransitionButton, and extension error "119"
 * opens a limit-over popup instead.
 */
using UnityEngine;

public class PurchaseItem : MonoBehaviour
{

	private DataContainer dataContainer;
	private LoadingPanelController loadingPanelController;
	private ServerRequest serverRequest;
	private DispUserData dispUserData;

	
	private int coinId;


	/// <summary>
	/// shop and purchaseType are not serialized and must be assigned by other code before a
	/// purchase, since PurchaseItemRun reads both.
	/// </summary>
	[System.NonSerialized]
	public Shop shop;
	[System.NonSerialized]
	public ePurchaseType purchaseType;
	[System.NonSerialized]
	public CompleteProject.Purchaser purchase;	// Sapphire
	[System.NonSerialized]
	public bool limitOver;




	// コイン　サイコロ　アイテム拡張
	private void Start()
	{
		Debug.Log( "PurchaseItem::Start() ");

		// データキャッシング
		loadingPanelController	= GameObject.FindWithTag( "LoadingPanel" ).GetComponent<LoadingPanelController>();
		serverRequest			= SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		dispUserData			= GameObject.FindWithTag( "UserParam" ).GetComponent<DispUserData>();
		purchase				= this.GetComponent<CompleteProject.Purchaser>();
	}



	// サファイア購入
	public void PurchaseSapphire( int id )
	{
		Debug.Log( "PurchaseItem::PurchaseSapphire() id:" + id );
		
		PurchaseItemRun( id );
	}


	// コイン購入
	public void PurchaseCoin( int id )
	{
		Debug.Log ("PurchaseItem::PurchaseCoin() id:" +id);
		
		PurchaseItemRun( id );
	}

	
	// サイコロ購入
	public void PurchaseDice( int id )
	{
		Debug.Log ("PurchaseItem::PurchaseDice() id:" +id);

		PurchaseItemRun( id );
	}

	// アイテム拡張
	public void PurchaseExtension( int id )
	{
		Debug.Log ("PurchaseItem::PurchaseExtension() id:" +id);

		PurchaseItemRun( id );
	}



	// 不足
	public void OpenMissingIndicationPopup()
	{
	}


	
	// 購入処理
	private void PurchaseItemRun( int id )
	{
		Debug.Log ("PurchaseItem::PurchaseItemRun() id:" + id);

		loadingPanelController.EnableLoadingIconAndBackground();		

		switch( purchaseType )
		{
			case ePurchaseType.Sapphire :

				// BuyChargeID only starts the store purchase, and Shop is notified right away. The
				// loading panel is left for Purchaser's callbacks or PurchaseIAPFailed to hide.
				purchase.BuyChargeID( id );

				shop.OnCompletePurchase();

				break;

			case ePurchaseType.Coin :
				
				serverRequest.PostPurchaseCoin( id, PurchaseItemSucceeded, PurchaseItemFailed );

				break;


			case ePurchaseType.Dice :
				
				// Dice are bought one at a time, because the quantity passed is 1.
				serverRequest.PostBuyDice( id, 1, PurchaseItemSucceeded, PurchaseItemFailed );
				break;


			case ePurchaseType.Extension :
				
				// Extensions use their own failure handler so that the limit error can be caught.
				serverRequest.PostExtensions( id, PurchaseItemSucceeded, PurchaseExtensionItemFailed );

				break;

			// An unmatched purchaseType sends nothing, and the loading panel enabled above stays
			// shown.
			default :
				break;
		}

	}





	// 以降　共通処理ーーーーーーーーーーーー
	private void PurchaseItemSucceeded()
	{
		Debug.Log( "PurchaseItem::PurchaseItemSucceeded()" );

		// The event is tracked only when Shop has a tracking code, and no revenue is attached,
		// unlike the sapphire path.
		if( shop.selectAdjustCode != null ){
			com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent( shop.selectAdjustCode); 
			com.adjust.sdk.Adjust.trackEvent( adjustEvent );
		}
		// ユーザーデータ取得してキャッシング
		serverRequest.GetUserData( GetUserDataSucceeded, GetUserDataFailed );
	}

	private void PurchaseItemFailed( string errorCode )
	{
		Debug.Log ("PurchaseItem::PurchaseItemFailed()");

		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );

		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	private void PurchaseExtensionItemFailed( string errorCode )
	{
		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );

		// Error "119" marks the server status as disconnected and opens the CallLimitOver child
		// popup, set to also close PurchaseConfirmationPopup. Other codes take the generic failure
		// transition.
		if( errorCode == "119" )
		{
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;

			GameObject callLimitOver = transform.Find( "CallLimitOver" ).gameObject;
			callLimitOver.GetComponent<TransitionButton>().ClosePopup = GameObject.Find ("PurchaseConfirmationPopup");
			callLimitOver.GetComponent<TransitionButton>().DoTransition();
		}
		else
		{
			Debug.Log ("PurchaseItem::PurchaseItemFailed()");
			
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}
	}




	// ユーザーデータ
	private void GetUserDataSucceeded()
	{
		Debug.Log( "PurchaseItem::GetUserDataSucceeded()" );

		dispUserData.DispUserDataRun();

		shop.OnCompletePurchase();

		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
	}

	private void GetUserDataFailed( string errorCode )
	{
		Debug.Log ("PurchaseItem::GetUserDataFailed()");

		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );

		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}



	/// <summary>
	/// Called from Purchaser.OnPurchaseFailed. Both arguments are ignored, and only the panel is
	/// hidden.
	/// </summary>
	public void PurchaseIAPFailed( string id, string reason )
	{
		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
	}

}
