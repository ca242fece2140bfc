/*
 * Shown when sapphire runs out. It fetches the shop's selling data and routes to either a
 * purchase-limit check screen or the quest shop. Start caches the loading panel, the ServerRequest
 * and the DataContainer, and finds both TransitionButtons under Window/TransitionAnchor. gotoShop
 * shows the loading overlay and requests the selling items. Success routes by the returned
 * buy-limit type, and failure shows the shared error transition.
 */
using UnityEngine;

public class SapphireEmpty : MonoBehaviour {
    //ロード中アイコン、パネル
    private LoadingPanelController loadingPanelController;

    //データコンテナ
	private DataContainer dataContainer;
    //サーバーリクエスト
    private ServerRequest serverRequest;
    //旧出限界専用のトランジションボタン
    private TransitionButton TranBtn_gotoOldLimitCheck;
    //クエスト専用ショップへのトランジションボタン
    private TransitionButton TranBtn_gotoQuestShop;
    // Use this for initialization
    void Start () {
        //ロード中アイコン取得
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        // サーバリクエスト
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        // データコンテナ
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		TranBtn_gotoOldLimitCheck = this.transform.Find("Window/TransitionAnchor/OldLimitCheck").GetComponent<TransitionButton>();
		TranBtn_gotoQuestShop = this.transform.Find("Window/TransitionAnchor/QuestShop").GetComponent<TransitionButton>();
	}

    public void gotoShop()
    {
        //ローディング開始
        loadingPanelController.EnableLoadingIconAndBackground();
		//ここで売っているアイテムの情報を取得してしまう
        serverRequest.GetSellingItemsData(true , Succeeded, Failed);
    }

    //ショップデータの取得に成功した時の挙動
    private void Succeeded()
    {
        //ローディングストップ
        loadingPanelController.DisableLoadingIconAndBackground(false);

		//ショップデータが取得できれば、限界判定用のMonthlyPurchaseも取得しているはずなので、そちらのオーナーを起動する
		if( (int)dataContainer.shopData.buyLimitType == (int)ConstantValue.Shop.BuyLimitType.Under16 )
		{
			TranBtn_gotoOldLimitCheck.DoTransition();
		}
		else
		{
			TranBtn_gotoQuestShop.DoTransition();
		}   
    }

    //特に失敗処理はないのでエラーコードは見ないことにしてしまう
    private void Failed(string errorCode)
    {
        Debug.Log("GetShopData::Failed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
