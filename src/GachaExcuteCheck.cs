/*
 * Decides whether a default gacha draw may go ahead and routes to one of the child transitions
 * ReadyGacha, OverCharacter or NotEnough. DefaultGachaCheck stores the draw type, and the
 * character count is then tested on the cached user data. Only if there is room is user data
 * fetched from the server and tested again, after which the sapphire balance is compared with the
 * price for that draw type. The loading panel shown for the request is hidden on every path that
 * follows it.
 */
using UnityEngine;

public class GachaExcuteCheck : MonoBehaviour {

	private ServerRequest serverRequest;
	private DataContainer dataContainer;
	private GachaInfoData gachaInfoData;
	private UserData userData;
	private LoadingPanelController loadingPanelController;
	private int saveGachaType;
	private int saveGachaKind;

	private int maxCharaCount;
	private int nowCharaCount;


	void Start () {
		dataContainer = SingletonMonoBehaviour<DataContainer> .Instance;
		gachaInfoData = dataContainer.GetComponent<DataContainer>().gachaInfoData;
		loadingPanelController = GameObject.FindWithTag ("LoadingPanel").GetComponent<LoadingPanelController> ();
		serverRequest = GameObject.FindWithTag ("ConnectionManager").GetComponent<ServerRequest> ();
		saveGachaType = 0;
	}

	/// <summary>
	/// saveGachaKind is fixed at 0, so the price is always taken from the first gachaInfo entry.
	/// </summary>
	public void DefaultGachaCheck(int gachaType){
		//デフォルトガチャを呼び出したら、ガチャＩｎｆｏデータでガチャ種類選択欄に使用する０番目を参照する
		saveGachaKind = 0;
		dataContainer.gachaTransitionData.gachaType = gachaType;
		saveGachaType = gachaType;

		GachaOverCharacterCheck();
	}

	private void GachaOverCharacterCheck(){

		userData = dataContainer.userData;
		maxCharaCount = userData.MaxCharacter;
		nowCharaCount = userData.UserCharacterCount;

		// The comparison is strict: with MaxCharacter 100 and 100 owned, the OverCharacter popup
		// opens without contacting the server.
		if (maxCharaCount > nowCharaCount) {
			
			serverRequest.GetUserData (successGetUserData, faildServerRequest);
			loadingPanelController.EnableLoadingIconAndBackground();

		} else {

			transform.GetComponent<Transform> ().Find ("OverCharacter").GetComponent<TransitionButton> ().DoTransition ();

		}
	}

	private void successGetUserData(){

		userData = dataContainer.userData;
		maxCharaCount = userData.MaxCharacter;
		nowCharaCount = userData.UserCharacterCount;
		
		// Re-reads userData after the request succeeds and repeats the same limit check before
		// looking at sapphires.
		if (maxCharaCount > nowCharaCount) {

			GachaCheckSapphire ();

		} else {

			loadingPanelController.DisableLoadingIconAndBackground (false);
			transform.GetComponent<Transform> ().Find ("OverCharacter").GetComponent<TransitionButton> ().DoTransition ();

		}
	}

	private void faildServerRequest(string errCode){

		Debug.Log(" Error Code : "+errCode);
	
		loadingPanelController.DisableLoadingIconAndBackground(false);

		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	//サファイアの量が最低必要量を満たしているかの確認
	private void GachaCheckSapphire(){

		int requestSapphire = 0;
		int maxSapphire = 0;
		
		maxSapphire = userData.Sapphire;
		
		//１回か１０回に応じて、必要なサファイアを求める
		//ガチャ情報から、ｇａｃｈａＫｉｎｄの０の情報を求めるため０固定
		if (saveGachaType == 1) {
			
			requestSapphire = int.Parse(gachaInfoData.gachaInfo[saveGachaKind].sapphire);
			
		} else {
			
			requestSapphire = int.Parse(gachaInfoData.gachaInfo[saveGachaKind].sapphireTenTimes);
		}
		
		//必要ポイント分もっていたら
		if (maxSapphire >= requestSapphire) {

			loadingPanelController.DisableLoadingIconAndBackground (false);
			transform.GetComponent<Transform> ().Find ("ReadyGacha").GetComponent<TransitionButton> ().DoTransition ();
			
		} else {

			loadingPanelController.DisableLoadingIconAndBackground (false);
			transform.GetComponent<Transform> ().Find ("NotEnough").GetComponent<TransitionButton> ().DoTransition ();
		}
	}
}
