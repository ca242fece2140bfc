/*
 * Shows a confirmation panel for the items marked for sale, with the chosen quantity of each, and
 * sends the sale to the server. Start creates one frame per selected item, and DispSellItemFrame
 * fills the frames in list order while building parallel id and count arrays. SellItemRun posts
 * both as comma-separated strings. On success it chains an item list request and a user data
 * request, then clears the shared selection and counts. The last step either refreshes the sell
 * window and transitions, or, when isItemSelectPopup is set, moves this object under
 * ItemSelectPopup and hands control to it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SellItem : MonoBehaviour
{
    [SerializeField] private Text sellCoinParam;
    [SerializeField] private Transform sellItemFrame;
    private DataContainer dataContainer;
    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;
    private DispUserData userParam;
    private Text itemIdText;
    private ItemSelectPopup itemSelectPopup;
    private GameObject[] sellItemBase;
    private string uiids;
    private string uics;
    private string[] sendItemId;
    private string[] sendItemCount;
    /// <summary>
    /// Next slot to fill; Start resets it so each opening fills from index 0.
    /// </summary>
    private int selectedCount;

    // Use this for initialization
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        // Arrays are sized from selectedLength, which must match the number of true entries in
        // isSelected.
        sellItemBase = new GameObject[dataContainer.listWindowData.selectedLength];     //選択数だけフレームベースを作る
        sendItemId = new string[dataContainer.listWindowData.selectedLength];           //サーバーに送る変数
        sendItemCount = new string[dataContainer.listWindowData.selectedLength];        //サーバーに送る変数
        selectedCount = 0;
        sellCoinParam.text = dataContainer.listWindowData.totalPrice.ToString();

        for (int i = 0; i < dataContainer.listWindowData.selectedLength; i++)
        {
            sellItemBase[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Party/Popup/SellItemBase", transform.position, Quaternion.identity);
            sellItemBase[i].transform.SetParent(sellItemFrame, false);
        }

        DispSellItemFrame();
    }

    private void DispSellItemFrame()
    {
        Debug.Log("SellItem::DispSellItemFrame()");
        for (int i = 0; i < dataContainer.listWindowData.isSelected.Length; i++)
        {
            if (dataContainer.listWindowData.isSelected[i]) //ユーザがアイテムを選択していたらこの処理を通る
            {
                //背景に売却用アイテムアイコン表示
                sellItemBase[selectedCount].transform.Find("ImageMask/ItemImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.itemListData.userItems[i].image1);
                // The label shows the quantity chosen for sale, taken from itemSelectedCount at
                // the same list index.
                sellItemBase[selectedCount].transform.Find("ItemCountParam").GetComponent<Text>().text = dataContainer.listWindowData.itemSelectedCount[i].ToString();//アイテム所持数
                sendItemId[selectedCount] = dataContainer.itemListData.userItems[i].id.ToString();                                                                   //交換ポイントをサーバーに送信するためユーザ使用アイテムIDを格納
                // Ids and counts share a slot index, so the two strings sent to the server line up
                // by position.
                sendItemCount[selectedCount] = dataContainer.listWindowData.itemSelectedCount[i].ToString();                                                         //交換ポイントをサーバーに送信するため選択アイテム個数を格納
                selectedCount++;

            }
        }
    }

    public void SellItemRun()
    {
        Debug.Log("SellItem::SellItemRun() ");

        loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();

        // Both strings keep the same order. Ids 5 and 9 with counts 3 and 1 give "5,9" and "3,1".
        uiids = string.Join(",", sendItemId, 0, sendItemId.Length);
        uics = string.Join(",", sendItemCount, 0, sendItemCount.Length);

        serverRequest.PostSellItem(uiids, uics, SellItemSucceeded, SellItemFailed);
    }

    private void SellItemSucceeded()
    {
        Debug.Log("SellItem::SellItemSucceeded()");
        // Refetches the item list, then the user data, before the UI is reset.
        serverRequest.GetItemList(GetItemListSucceeded, GetItemListFailed);
    }

    private void SellItemFailed(string errorCode)
    {
        Debug.Log("SellItem::SellItemFailed()");
        // On failure the loading panel is hidden and control passes to the ServerRequest object's
        // TransitionButton; errorCode is not used.
        loadingPanelController.DisableLoadingIconAndBackground(false);   //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition(); //エラー処理
    }

    private void GetItemListSucceeded()
    {
        Debug.Log("SellItem::GetItemListSucceeded()");
        serverRequest.GetUserData(GetUserDataSucceeded, GetUserDataFailed);
    }

    private void GetItemListFailed(string errorCode)
    {
        Debug.Log("SellItem::GetItemListFailed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);   //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition(); //エラー処理
    }

    private void GetUserDataSucceeded()
    {
        Debug.Log("SellItem::GetUserDataSucceeded()");
        userParam = GameObject.FindWithTag("UserParam").GetComponent<DispUserData>();
        userParam.DispUserDataRun();
        loadingPanelController.DisableLoadingIconAndBackground(false);             //ローディング表示済み

        // When the refetched item list is null, isSelected keeps its old length and flags, but the
        // count and list resets below still run.
        if (dataContainer.itemListData.userItems != null)
        {
            //データ更新
            dataContainer.listWindowData.isSelected = new bool[dataContainer.itemListData.userItems.Length];    //売却一覧を更新
        }
        dataContainer.listWindowData.selectedLength = 0;                    //選択数を0へ

        for (int i = 0; i < dataContainer.listWindowData.itemList.obj.Length; i++)
        {
            Destroy(dataContainer.listWindowData.itemList.obj[i]);   //生成したオブジェクトを全削除
        }
        dataContainer.listWindowData.itemList.Content.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f); //スクローラの位置をリセット

        // Counts are zeroed in place, so itemSelectedCount keeps its current length even if the
        // item list changed size.
        for (int i = 0; i < dataContainer.listWindowData.itemSelectedCount.Length; i++)     //選択個数をリセット
        {
            dataContainer.listWindowData.itemSelectedCount[i] = 0;
        }

        dataContainer.listWindowData.itemList.SetScroll();                  //スクローラバーの長さ更新

        // isItemSelectPopup decides who continues after the sale: this panel's own transition, or
        // ItemSelectPopup.
        if (!dataContainer.listWindowData.isItemSelectPopup)        //外部から呼び出されていないとき！
        {
            //売却枚数表示
            GameObject.Find("SellItemWindow").GetComponent<SellButtonStateSwitching>().SwicthRunPublic();

            this.GetComponent<TransitionButton>().DoTransition();
        }
        else                                                        //itemSelectPopupから呼び出されていたら
        {
            itemSelectPopup = GameObject.Find("ItemSelectPopup").GetComponent<ItemSelectPopup>();
            // SetParent with worldPositionStays false keeps this object's local layout values
            // under the popup. It needs an active object named ItemSelectPopup.
            this.transform.SetParent(itemSelectPopup.transform, false);          //itemSelectPopupの子に付け替える
            itemSelectPopup.CallSellItemSucceeded();
        }
    }

    private void GetUserDataFailed(string errorCode)
    {
        Debug.Log("SellItem::GetUserDataFailed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);             //ローディング表示済み
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();      //エラー処理
    }
}
