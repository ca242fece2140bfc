/*
 * Age-bracket popup for purchase limits. A button's number picks a BuyLimitType, which is saved in
 * shop data and posted to the server as text. On success the popup closes and Shop retries the
 * sapphire purchase. On failure the connection manager's TransitionButton runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectBuyLimitType : MonoBehaviour {
	private LoadingPanelController loadingPanelController;
	private DataContainer dataContainer;
	private ServerRequest serverRequest;


	private void Start(){	
		loadingPanelController	= GameObject.FindWithTag( "LoadingPanel" ).GetComponent<LoadingPanelController>();
		serverRequest			= SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}


	public void selectBuyLimit( int num ){
		// 1, 2 and 3 map to Over20, Under20 and Under16. Any other number does nothing and shows
		// no loading panel.
		if (num == 1) {
			SelectBuyLimit (ConstantValue.Shop.BuyLimitType.Over20);
		} else if (num == 2) {
			SelectBuyLimit (ConstantValue.Shop.BuyLimitType.Under20);
		} else if (num == 3) {
			SelectBuyLimit (ConstantValue.Shop.BuyLimitType.Under16);
		}
	}

	public void SelectBuyLimit( ConstantValue.Shop.BuyLimitType type ){

		loadingPanelController.EnableLoadingIconAndBackground();

		// Saved locally before the server answers, so the value stays set even if the post fails.
		dataContainer.shopData.buyLimitType = type;

		// The enum is sent as its numeric value written as decimal text.
		serverRequest.PostPurchaseAgeType( ((int)type) + "", successSetLimitType, failedSetLimitType );
	}


	void successSetLimitType(){
		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );

		closePopup();

		//もう一度　shopを呼びに行く
		Shop shop = GameObject.Find( "Shop" ).gameObject.GetComponent<Shop>();
		// The popup closes first, then Shop is found by name and asked to buy sapphires again now
		// that the limit is set.
		shop.callBuySapphire();
	}


	void failedSetLimitType( string error ){
		loadingPanelController.DisableLoadingIconAndBackground( abortedProcess: false );

		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}


	public void closePopup(){
		this.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
