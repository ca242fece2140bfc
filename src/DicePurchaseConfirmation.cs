/*
 * Runs the purchase popup for the shop's selected dice, which offers one dice or a bundle of
 * maxPurchasableCount. If the local coin balance covers the price, it posts the purchase and then
 * requests fresh user data; otherwise it opens the shortage popup. On success it copies the shop
 * data's newest price, level and purchasable count into the dice entry, updates the shop item's
 * price label and closes the popup. If the level rose, closing opens the strengthen popup instead.
 * A failure in either request hides the loading panel and runs the server object's
 * TransitionButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class DicePurchaseConfirmation : MonoBehaviour {

	[SerializeField]
	private Text diceName;
	
	[SerializeField]
	private Text oneDicePrice;

	[SerializeField]
	private Text multipleDicePrice;
	
	[SerializeField]
	private Image oneDiceImage;
	
	[SerializeField]
	private Image multipleDiceImage;
	
	[SerializeField]
	private Text multipleDiceNum;



	[SerializeField]
	private TransitionButton closeTransition;

	[SerializeField]
	private TransitionButton lackPopupTransition;

	/*OtherparamInspector*/
	private ServerRequest serverRequest;
	
	private DataContainer dataContainer;

	private LoadingPanelController loadingPanelController;

	/*OtherParam*/
	private int diceNum;
	private int onePrice;
	private int multiplePrice;
	private int multipleCount;
	/// <summary>
	/// Set only in GetUserDataSucceeded, when the newest level is above the stored one. ClosePopup
	/// reads it to choose where to go next.
	/// </summary>
	private bool isStrengthening;

	void Start () {
	
		Debug.Log("DicePurchaseConfirmation::Start() ");
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		isStrengthening = false;
		
		diceNum = dataContainer.shopData.selectedDiceNum;
		diceName.text = dataContainer.shopData.diceData[diceNum].name;
		onePrice = dataContainer.shopData.diceData[diceNum].coin;
		multipleCount = dataContainer.shopData.diceData[diceNum].maxPurchasableCount;
		// Bundle price example: coin 100 and maxPurchasableCount 5 give multiplePrice 500 and the
		// label "x5".
		multiplePrice = onePrice * multipleCount;

		oneDicePrice.text = onePrice.ToString();
		multipleDicePrice.text = multiplePrice.ToString();

		multipleDiceNum.text = "x"+multipleCount.ToString();
		oneDiceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite
			(dataContainer.shopData.diceData[diceNum].image1);
		multipleDiceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite
			(dataContainer.shopData.diceData[diceNum].image1);

	}

	/// <summary>
	/// When no level-up happened, closeTransition runs with whatever mode and path it already has.
	/// </summary>
	public void ClosePopup(){
		Debug.Log("DicePurchaseConfirmation::ClosePopup() ");
		/*強化される場合*/
		if(isStrengthening){
			// Redirects the close so that it opens the strengthen popup and closes this one. These
			// settings must be in place before DoTransition.
			closeTransition.TransitionMode = TransitionMode.TransitionPopup;
			closeTransition.ClosePopup = this.gameObject;
			closeTransition.Path = "SamplePanels/Main/Shop/Popup/ShopDiceStrengthPopup";
		}
		closeTransition.DoTransition();
	}
	
	/*購入実行ボタン*/
	public void OnclickExecuteButton( int purchaseType ){
		Debug.Log("DicePurchaseConfirmation::OnclickExecuteButton() purchaseType:" + purchaseType);
		/* 1個だけ購入ボタン */
		if( purchaseType == 1  ){

			// A balance exactly equal to the price is enough. The check uses the locally held coin
			// count, before any request.
			if( onePrice <= dataContainer.userData.Coin ){
				
				// The loading panel stays up until a success or failure callback hides it.
				loadingPanelController.EnableLoadingIconAndBackground();
				
				// Kept in a field because BuyDiceSucceeded and Failed use it after the request
				// returns.
				serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
				serverRequest.PostBuyDice( dataContainer.shopData.diceData
					[diceNum].id, 1, BuyDiceSucceeded, Failed );
			}else{
				lackPopupTransition.DoTransition();
			}
		}else{
			if( multiplePrice <= dataContainer.userData.Coin ){
			
				loadingPanelController.EnableLoadingIconAndBackground();
			
				serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
				// The count is read from the dice entry again here, rather than from multipleCount
				// cached in Start.
				serverRequest.PostBuyDice( dataContainer.shopData.diceData[diceNum].id, dataContainer.shopData.diceData[diceNum].maxPurchasableCount, BuyDiceSucceeded, Failed );

			}else{
				lackPopupTransition.DoTransition();;
			}
		}
	}

	private void BuyDiceSucceeded(){
		Debug.Log("DicePurchaseConfirmation::BuyDiceSucceeded()");
		// Chains a second request so that the user data shown afterwards reflects the purchase.
		// Both requests share the same Failed handler.
		serverRequest.GetUserData(GetUserDataSucceeded, Failed);		
	}
	
	private void GetUserDataSucceeded(){
		Debug.Log("DicePurchaseConfirmation::GetUserDataSucceeded()");
		
		GameObject.FindWithTag("UserParam").GetComponent<DispUserData>().DispUserDataRun();
		
		/*値段のリアルタイム変更*/
		dataContainer.shopData.diceData[diceNum].coin = dataContainer.shopData.newestDiceCoin;
		// Must run before the level is overwritten just below; otherwise the comparison could
		// never see an increase.
		if( dataContainer.shopData.diceData[diceNum].level < dataContainer.shopData.newestDiceLevel ){
			isStrengthening = true;
		}
		dataContainer.shopData.diceData[diceNum].level =  dataContainer.shopData.newestDiceLevel; 
		dataContainer.shopData.diceData[diceNum].maxPurchasableCount = dataContainer.shopData.newestDiceMaxPurchasableCount; 
		
		// A price of 0 is shown as "-" on the shop item named by selectedSellingItemName.
		if( dataContainer.shopData.diceData[diceNum].coin != 0 ){
			GameObject.Find(dataContainer.shopData.selectedSellingItemName).transform.Find("ItemButton/PriceText")
				.GetComponent<Text>().text = dataContainer.shopData.diceData[diceNum].coin.ToString();
		}else{
			GameObject.Find(dataContainer.shopData.selectedSellingItemName).transform.Find("ItemButton/PriceText")
				.GetComponent<Text>().text = "-";				
		}
		
		
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// Closing happens last, after isStrengthening has been updated, so ClosePopup can pick the
		// strengthen popup.
		ClosePopup();
	}
		
	private void Failed(string errorCode){
		Debug.Log("DicePurchaseConfirmation::Failed() errorCode:" + errorCode);
		
		loadingPanelController.DisableLoadingIconAndBackground(false);
		
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
