/*
 * Runs in-app sapphire purchases through Unity IAP. InitializePurchasing waits for any screen
 * transition to end, then registers every sapphire product id from the cached shop data as a
 * consumable, and keeps buttons blocked until the store reports success or failure. BuyChargeID
 * maps a game item id to a store product and starts the purchase. ProcessPurchase cleans the
 * receipt, posts it to the game server and leaves the transaction pending. Only a successful
 * server registration leads to paymentComp confirming it, followed by revenue tracking, a user
 * data refetch and a display refresh chosen by modeType.
 */
using System;
using System.Collections;

using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;


namespace CompleteProject
{
    // The implementation of IAPDemo .
    public class Purchaser : MonoBehaviour, IStoreListener
    {

		/// <summary>
		/// Set by InitializePurchasing. MODE_QUEST skips the DispUserData lookup and refresh, and
		/// MODE_SHOP also notifies Shop after a completed purchase.
		/// </summary>
		private int modeType;

		public static int MODE_SHOP = 1;
		public static int MODE_QUEST = 2;

        /// <summary>
        /// Both handles are static, so every Purchaser instance shares them. They stay null until
        /// OnInitialized, and IsInitialized requires both.
        /// </summary>
        static IStoreController m_StoreController;          //IAP extension point for controlling the store.
        static IExtensionProvider m_StoreExtensionProvider; //IAP extension point for providing store specific functionality.

        private DataContainer dataContainer;
        private ServerRequest serverRequest;
        private LoadingPanelController loadingPanelController;
		private DispUserData dispUserData;

        /// <summary>
        /// Filled from dataContainer.shopData in waitTransition. BuyChargeID and the revenue event
        /// index into it, so initialization has to run before any purchase.
        /// </summary>
        SapphireData[] sapphire;

        /// <summary>
        /// Index into sapphire of the last purchase started. PurchaseItemSucceeded reads it for the
        /// revenue event, so it must still point at the same entry when the server reply arrives.
        /// </summary>
        int selectSapphireNum;




		//※googke アプリ作成の際に必要な情報
		public static string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        void Awake()
        {
            dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        }


        void Start()
        {
            // Because the handles are static, a newly started Purchaser discards handles from an
            // earlier one, and IsInitialized stays false until a new initialization completes.
            m_StoreController = null;
            m_StoreExtensionProvider = null;
 
			loadingPanelController	= GameObject.FindWithTag( "LoadingPanel" ).GetComponent<LoadingPanelController>();
			serverRequest			= SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        }


        //アプリ起動時の初期化処理
		public void InitializePurchasing( int mode)
        {

			modeType = mode;

			// In quest mode no UserParam object is looked up, so dispUserData stays null;
			// GetUserDataSucceeded skips it under the same condition.
			if (modeType != MODE_QUEST) {
				dispUserData	= GameObject.FindWithTag ("UserParam").GetComponent<DispUserData> ();
			}

			ButtonBlocker	buttonBlock = GameObject.Find( "ButtonBlocker" ).GetComponent<ButtonBlocker>();

			// Buttons stay blocked until OnInitialized or OnInitializeFailed unblocks them. If
			// neither callback arrives, the screen stays blocked.
			buttonBlock.ButtonBlock( true );

			//初期化時にAPP課金情報を再取得するため、一度情報をクリアしておく
			m_StoreController = null;
			m_StoreExtensionProvider = null;

            // While the coroutine is still waiting, the cleared handles make BuyProductID and
            // RestorePurchases refuse to run.
            StartCoroutine( waitTransition() );      
        }

        //画面遷移までは初期化を待機するようにしました。初期化処理が重たい場合は、表示時があまりよくない場合があるため。
        IEnumerator waitTransition()
        {
            // The transition flag is re-checked every frame, and nothing below runs until it is
            // false.
            yield return new WaitWhile(() => SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning);

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(PUBLIC_KEY);


            ShopData shopData	= dataContainer.shopData;
            sapphire			= shopData.sapphireData;

            // Consumable products can be bought repeatedly. An empty sapphire array registers no
            // products.
            for (int i = 0; i < sapphire.Length; ++i){
                builder.AddProduct(sapphire[i].productId, ProductType.Consumable);
                Debug.Log(string.Format("ProductId_0'{0}': '{1}'_'{2}'", i, sapphire[i].id, sapphire[i].productId));
            }

            // Unity IAP reports back asynchronously through OnInitialized or OnInitializeFailed on
            // this listener.
            UnityPurchasing.Initialize(this, builder);      //アプリのストアの情報と商品IDとの突合
        }

        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }




        //以下は購入処理

        public void BuyChargeID(int itemID)
        {
            // Linear search by game id, where the first match wins. When nothing matches, no
            // purchase starts and selectSapphireNum keeps its previous value.
            for( int i = 0; i < sapphire.Length; i++ )
            {
                if (itemID == sapphire[i].id)
                {
                    // Stored before the store call so that the later revenue event can find the
                    // price and tracking code.
                    selectSapphireNum = i;
                    BuyProductID(sapphire[i].productId);
                    break;
                }
            }
            
        }

        //購入処理
        void BuyProductID(string productId)
        {
            // productID に基づいて購入処理．与えられたproductId 文字列をもとに，
            // コードを使って製品のインスタンスを取得し，ストアコントローラでInitiatePurchase メソッドを呼び出す．


			if( m_StoreController == null ){
				// This check logs its own warning, while IsInitialized below also requires the
				// extension provider.
				Debug.LogWarning( "Not Initialize !!!" );
				return;
			}

            try
            {
                if (IsInitialized())
                {
                    // WithID gives null for an id not registered in waitTransition, and the next
                    // check logs that as a failure.
                    Product product = m_StoreController.products.WithID(productId);

                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					
						// The user's Uid goes along as the purchase payload. The outcome arrives
						// later through ProcessPurchase or OnPurchaseFailed.
						m_StoreController.InitiatePurchase(product, dataContainer.userData.Uid );
                    }
                    else
                    {
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    //初期化出来てないとき
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                }
            }
            catch (Exception e)
            {
                //購入処理失敗
			    Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }



        // Restore purchases previously made by this customer. 
        public void RestorePurchases()
        {
            // Restoring needs the extension provider, so it is refused until both handles exist.
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // iOSの購入履歴の復元
            // OS により復元処理の方法が違う
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Only iPhone and macOS players restore; every other platform logs and returns.
                // The callback only reports the result flag.
                Debug.Log("RestorePurchases started ...");

                // IAP Extensionインスタンスを取得
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Purchase Restore
                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result +
                        ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }



        //UnityIAPの初期化成功
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            // Setting both handles makes IsInitialized true, and purchases are accepted from then
            // on.
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

			ButtonBlocker	buttonBlock = GameObject.Find( "ButtonBlocker" ).GetComponent<ButtonBlocker>();

			buttonBlock.ButtonBlock( false );
        }


        //UnityIAPの初期化処理の失敗
        public void OnInitializeFailed(InitializationFailureReason error)
        {
			// Buttons are unblocked on failure too, but the handles stay null, so later purchase
			// attempts only log a failure.
			ButtonBlocker	buttonBlock = GameObject.Find( "ButtonBlocker" ).GetComponent<ButtonBlocker>();

			buttonBlock.ButtonBlock( false );

	        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        //購入処理ー成功
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {

			// The lookup goes through the controller, so an id not registered at initialization is
			// logged as unrecognized and gets no server call.
			Product product = m_StoreController.products.WithID(args.purchasedProduct.definition.id);

			if (product != null && product.availableToPurchase)
			{
				// The registration callbacks below hide this panel again.
				loadingPanelController.EnableLoadingIconAndBackground();

                // The four replacements unescape the receipt. For example, a field written as
                // "{\"k\":\"v\"}" has \" turned into " by the second step, the quote before {
                // dropped by the third and the quote after } dropped by the fourth, giving
                // {"k":"v"}. The triple-backslash form is replaced first so the second step does
                // not leave stray backslashes in front of its quotes.
                string receipt = args.purchasedProduct.receipt;

				//レシートの修正
				receipt = receipt.Replace("\\\\\\\"", "\"");
				receipt = receipt.Replace("\\\"", "\"");
				receipt = receipt.Replace("\"{", "{");
				receipt = receipt.Replace("}\"", "}");

				//課金完了->サーバー登録処理
				PurchaseIAPSucceess(receipt);
            }
            else
            {
			    // This branch also ends in Pending, so the transaction stays unconfirmed.
			    Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id) );
            }

			// すべての入力を完了ではなく保留中にする
			// Google Play の場合、保留中にしないと同じ課金に対し　Pending状態にならず成功通知がきてしまう
			return PurchaseProcessingResult.Pending;
        }


        //購入処理ー成功ーAndroid
        public void PurchaseIAPSucceess( string receipt )
        {
			// google
			Debug.Log(string.Format("GoogleProcessPurchaseReceipt: '{0}'", receipt ));
			// The server reply goes to PurchaseRegistIAPSucceeded, which confirms the pending
			// purchase, or to PurchaseRegistIAPFailed, which leaves it pending.
			serverRequest.PostPurchaseSapphireGoogle( receipt, PurchaseRegistIAPSucceeded, PurchaseRegistIAPFailed);
        }

        //購入処理ー成功ーiOS
		public void PurchaseIAPSucceess( string receipt, string id )
		{
            // Apple
            Debug.Log(string.Format("AppleProcessPurchaseReceipt: '{0}'", receipt ));
			// The Apple overload also passes the id and uses the same two callbacks.
			serverRequest.PostPurchaseSapphireApple( id, receipt, PurchaseRegistIAPSucceeded, PurchaseRegistIAPFailed);
		}


		//購入処理ー成功ーサーバー登録
        private void PurchaseRegistIAPSucceeded()
        {
            Debug.Log(string.Format("boughtProductId: '{0}'", dataContainer.shopData.boughtProductId));

            // The confirmed id is read from shopData.boughtProductId, not taken from the
            // ProcessPurchase arguments, so confirmation depends on that field naming the product
            // just registered.
            paymentComp(dataContainer.shopData.boughtProductId); 

            loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
            PurchaseItemSucceeded();
        }

		// サーバー登録処理失敗
		private void PurchaseRegistIAPFailed( string id )
		{
			// paymentComp is not called here, so the store transaction stays pending.
			PurchaseItemFailed(id);

			loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
		}




		//ーここからはコピー

		private void PurchaseItemSucceeded()
		{
			Debug.Log( "PurchaseItem::PurchaseItemSucceeded()" );

			// Revenue uses the price and tracking code of the entry chosen in BuyChargeID and is
			// reported in yen.
			com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent( sapphire[selectSapphireNum].adjustCode); 
			adjustEvent.setRevenue( sapphire[selectSapphireNum].price, "JPY" );
			com.adjust.sdk.Adjust.trackEvent( adjustEvent );

			// ユーザーデータ取得してキャッシング
			serverRequest.GetUserData( GetUserDataSucceeded, GetUserDataFailed );
		}

		private void PurchaseItemFailed( string errorCode )
		{
			Debug.Log ("PurchaseItem::PurchaseItemFailed()");
			
			loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
			
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}

		private void GetUserDataSucceeded()
		{
			Debug.Log( "PurchaseItem::GetUserDataSucceeded()" );

			//マップの時はこっち
			if (modeType != MODE_QUEST) {
				dispUserData.DispUserDataRun ();
			}
			
			//購入時ボタン戻らないといけないからショプだけs
			if( MODE_SHOP == modeType )
			{
				// Only shop mode tells Shop the purchase finished. Quest mode does nothing beyond
				// hiding the panel.
				GetComponent<Shop>().OnCompletePurchase();
			}else if (MODE_QUEST == modeType) {
				
			}
			
			loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
		}

		private void GetUserDataFailed( string errorCode )
		{
			Debug.Log ("PurchaseItem::GetUserDataFailed()");
			loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}




		//コンフォーム処理
		public void paymentComp(string id)
		{
			Product product = m_StoreController.products.WithID(id);
			// Confirming ends the pending state that ProcessPurchase left on the consumable.
			m_StoreController.ConfirmPendingPurchase(product);


			Debug.Log(string.Format("PayComp: '{0}'", id));
		}


        //購入処理の失敗
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // The log and the forwarded call both use storeSpecificId. PurchaseItem on the same
            // object only hides its loading panel.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

			// サーバー登録処理失敗Popup
            GetComponent<PurchaseItem>().PurchaseIAPFailed(product.definition.storeSpecificId, failureReason.ToString());
        }

    }

}
