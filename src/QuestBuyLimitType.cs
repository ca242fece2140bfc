/*
 * Records the player's purchase age bracket. A UI number from 1 to 3 becomes a BuyLimitType, which
 * is stored in shopData and posted to the server as its integer value, while the loading panel
 * stays up until the reply. Success runs this object's transition, and failure runs the transition
 * on the ServerRequest object.
 */
using UnityEngine;

/// <summary>クエスト購入制限かけてるひと選択</summary>
public class QuestBuyLimitType : MonoBehaviour {

    /// <summary>ローディングパネルコントローラー</summary>
    private LoadingPanelController loadingPanelController;

    /// <summary>DataContainer</summary>
    private DataContainer dataContainer;

    /// <summary>サーバリクエスト</summary>
    private ServerRequest serverRequest;

    private void Start() {

        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    /// <summary>
    /// 番号から年齢制限を選択
    /// </summary>
    public void selectBuyLimit(int num) {

        // Any number other than 1, 2 or 3 does nothing, so no loading panel appears and no request
        // is sent.
        if (num == 1) {
            //20歳超えてるよ
            SelectBuyLimit(ConstantValue.Shop.BuyLimitType.Over20);
        } else if (num == 2) {
            //未成年だよ
            SelectBuyLimit(ConstantValue.Shop.BuyLimitType.Under20);
        } else if (num == 3) {
            //16歳未満だよ
            SelectBuyLimit(ConstantValue.Shop.BuyLimitType.Under16);
        }
    }

    /// <summary>
    /// 年齢制限選択したとき
    /// </summary>
    /// <param name="type">選択結果</param>
    public void SelectBuyLimit(ConstantValue.Shop.BuyLimitType type) {

        loadingPanelController.EnableLoadingIconAndBackground();

        // The type is stored locally before the post, so it stays set even when the request fails.
        dataContainer.shopData.buyLimitType = type;

        //type送信
        serverRequest.PostPurchaseAgeType(((int)type).ToString(), successSetLimitType, failedSetLimitType);
    }

    /// <summary>年齢制限設定成功</summary>
    private void successSetLimitType() {

        loadingPanelController.DisableLoadingIconAndBackground();

        // The loading panel is hidden before the transition in both callbacks, so it never stays
        // up after the server replies.
        gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>年齢制限設定失敗</summary>
    /// <param name="error">エラーコード</param>
    private void failedSetLimitType(string error) {

        loadingPanelController.DisableLoadingIconAndBackground();

        //処理失敗したときのコード
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
