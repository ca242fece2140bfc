/*
 * Builds the shop screen's four item lists (sapphire, coin, dice, extension) from the shop data in
 * DataContainer, wires each panel's button to a purchase handler, and runs the purchase
 * confirmation flow and the list's scrolling. Initialize creates the panels, starts store
 * purchasing and scrolls to any requested section, and after that Update keeps polling for later
 * scroll requests. A click handler fills in the confirmation texts and stores a pending
 * executeAction, which ExecutePurchase runs once or CancelPurchase drops. Sapphire purchases must
 * pass a monthly spending check and a server maintenance check before PurchaseItem is called.
 * Scrolling uses coroutines that share isInterrupt and releaseTime with the pointer and drag
 * handlers.
 */
using System.Collections;
using com.adjust.sdk;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// Display values for one selling panel. Price and goods are kept as text, and adjustCode is
    /// the tracking code passed on when that item is chosen.
    /// </summary>
    private struct ShopItemData
    {
        public string image;

        public string name;

        public string price;

        public string goods;

        public string priceType;

        public string adjustCode;
    }

    private const int sSNum = 6;
    private const int sDNum = 6;
    private const int sENum = 3;
    private const float defaultShiftTime = 1500f;
    /// <summary>
    /// ScrollRect deceleration rate applied when a drag ends, so at first the list keeps most of
    /// its fling velocity.
    /// </summary>
    private const float decRateStart = 0.9f;
    /// <summary>
    /// Deceleration rate used once a release has lasted more than 0.25 s, which stops the fling
    /// almost at once.
    /// </summary>
    private const float decRateAfter = 0.0001f;
    /// <summary>
    /// Vertical speed below which IEScrollSpeedControl sets the velocity to zero and stops
    /// watching.
    /// </summary>
    private const float decSpeed = 80f;
    private const float brakeTime = 250f;
    /// <summary>
    /// Units per second for IEMoveContentRect. It is multiplied by Time.deltaTime, so at 60 fps
    /// each frame moves 125 units.
    /// </summary>
    private const float scrollSpeed = 7500f;
    /// <summary>
    /// Asset bundle that the currency icons for prices are loaded from.
    /// </summary>
    private const string AssetBundleName = "ui_shop";
    /// <summary>
    /// Prefix for panel names; MakeItemList appends a running index to it.
    /// </summary>
    private const string sellingItemObjectName = "SellingItemPanel";
    [SerializeField]
    private ScrollRect menuScrollRect;
    [SerializeField]
    private GameObject sapphireContent;
    [SerializeField]
    private GameObject diceContent;
    [SerializeField]
    private GameObject coinContent;
    [SerializeField]
    private GameObject extensionContent;
    [SerializeField]
    private RectTransform contentRectTransform;
    [SerializeField]
    private RectTransform maskRectTransform;
    [SerializeField]
    private RectTransform sapphireRectTransform;
    [SerializeField]
    private RectTransform diceRectTransform;
    [SerializeField]
    private RectTransform coinRectTransform;
    [SerializeField]
    private RectTransform extensionRectTransform;
    [SerializeField]
    private TransitionButton transitionPurchaseConfirmation;
    [SerializeField]
    private TransitionButton transitionDicePurchaseConfirmation;
    [SerializeField]
    private TransitionButton transitionDiceDetailConfirmation;
    [SerializeField]
    private TransitionButton maxLevelDiceConfirmation;
    [SerializeField]
    private TransitionButton lackPopup;
    [SerializeField]
    private TransitionButton limitOverPopup;
    [SerializeField]
    private TransitionButton buyLimitPopup;

    /// <summary>
    /// Adjust code of the item last chosen. The sapphire, coin and dice handlers set it on click,
    /// but the extension handler sets it only when the purchase is executed.
    /// </summary>
    [System.NonSerialized]
    public string selectAdjustCode;

    private LoadingPanelController loadingPanelController;

    private DataContainer dataContainer;

    private ServerRequest serverRequest;

    private PurchaseItem purchaseItem;

    /// <summary>
    /// Display data for each category, one entry per server item, rebuilt by the matching
    /// Make...ItemData method.
    /// </summary>
    private ShopItemData[] SapphireItemData;

    private ShopItemData[] CoinItemData;

    private ShopItemData[] DiceItemData;

    private ShopItemData[] ExtensionItemData;

    /// <summary>
    /// Panels of the sapphire items, sized in MakeSapphireItemData and filled by MakeItemList, so
    /// maintenanceFailed can disable them.
    /// </summary>
    private GameObject[] maintenanceTarget;

    [System.NonSerialized]
    private int sellSapphireNum = 0;

    private int sellDiceNum = 0;

    private int sellCoinNum = 0;

    private int sellExtensionNum = 0;

    /// <summary>
    /// Running count of panels created across all categories. It gives each panel a unique name and
    /// is reset only in Start.
    /// </summary>
    private int sellingItemIndex;

    /// <summary>
    /// Stop flag shared by SetInterrupt and IEMoveContentRect. A running move checks it each frame
    /// and ends when it is set.
    /// </summary>
    private bool isInterrupt;

    /// <summary>
    /// Seconds since the last drag ended. IEScrollSpeedControl advances it to decide when to switch
    /// to the strong brake.
    /// </summary>
    private float releaseTime;

    /// <summary>
    /// Index of a sapphire item held while the buy-limit popup is shown; callBuySapphire uses it
    /// later.
    /// </summary>
    private int standbySapphireNum = 0;

    /// <summary>
    /// Pending purchase step built by a click handler. ExecutePurchase runs it once and
    /// CancelPurchase discards it.
    /// </summary>
    private UnityAction executeAction;

    /// <summary>
    /// Texts for the shared confirmation popup, set by the click handlers just before it opens.
    /// </summary>
    [System.NonSerialized]
    public string purchaseConfirmPopupMsg;

    [System.NonSerialized]
    public string purchaseConfirmExecuteButtonMsg;

    [System.NonSerialized]
    public string purchaseConfirmCancelButtonMsg;

    [System.NonSerialized]
    public int purchaseConfirmSelectNum = 0;

    /// <summary>
    /// True from ExecutePurchase until OnCompletePurchase.
    /// </summary>
    public bool isConnecting = false;

    /// <summary>
    /// Lets Update start polling scroll requests only after Initialize has built the lists.
    /// </summary>
    private bool isInitialized = false;

    /// <summary>
    /// Index of the dice last held down, set before the detail popup opens.
    /// </summary>
    public int holdDiceNumber = 0;

    // Called before the first Update call
    private void Start()
    {
        Debug.Log("Shop::Start() ");
        // The loading panel is found by tag, so an object with that tag and a
        // LoadingPanelController must exist when Start runs.
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        purchaseItem = GetComponent<PurchaseItem>();
        // Gives PurchaseItem a back reference to this shop.
        purchaseItem.shop = this;
        isConnecting = false;
        isInterrupt = false;
        isInitialized = false;
        releaseTime = 0f;
        sellingItemIndex = 0;

        // On the first shop visit, sends an Adjust event and shows the shop tutorial modal.
        if (true == ClientPrefs.TutorialGuide.IsUnread("TutorialGuideShop"))
        {
            AdjustEvent adjustEvent = new AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
            Adjust.trackEvent(adjustEvent);

            TutorialGuide.ShowModal(this, "TutorialGuideShop");
        }
    }


    public void Initialize()
    {
        // Builds every category whose data is present; a null category is skipped and its list
        // stays empty.
        Debug.Log("Shop::Initialize() dataContainer.shopData.ScrollTarget:" + dataContainer.shopData.ScrollTarget);
        if (dataContainer.shopData.sapphireData != null)
        {
            MakeSapphireItemData();
        }

        if (dataContainer.shopData.coinData != null)
        {
            MakeCoinItemData();
        }

        if (dataContainer.shopData.diceData != null)
        {
            MakeDiceItemData();
        }

        if (dataContainer.shopData.extensionData != null)
        {
            MakeExtensionItemData();
        }

        // Set before ScrollStart so that Update handles any later scroll requests.
        isInitialized = true;
        // Starts store purchasing in shop mode before the first scroll.
        gameObject.GetComponent<CompleteProject.Purchaser>().InitializePurchasing(CompleteProject.Purchaser.MODE_SHOP);
        ScrollStart();
    }

    // Update is called once per frame
    void Update()
    {
        // Polls every frame. ScrollStart resets ScrollTarget to None, so each request causes
        // exactly one scroll.
        if (true == isInitialized && dataContainer.shopData != null && dataContainer.shopData.ScrollTarget != eScrollTarget.None)
        {
            ScrollStart();
        }
    }

    /// <summary>
    /// サファイア売り物アイテムデータ生成
    /// </summary>
    void MakeSapphireItemData()
    {
        Debug.Log("Shop::MakeSapphireItemData() ");

        // This also replaces maintenanceTarget, so only sapphire panels are tracked for
        // maintenance.
        sellSapphireNum = dataContainer.shopData.sapphireData.Length;
        SapphireItemData = new ShopItemData[sellSapphireNum];
        maintenanceTarget = new GameObject[sellSapphireNum];

        int[] id = new int[sellSapphireNum];
        int[] cost = new int[sellSapphireNum];

        for (int i = 0; i < sellSapphireNum; i++)
        {
            // Sapphires are bought with money; the same price number is also stored as the goods
            // text.
            cost[i] = dataContainer.shopData.sapphireData[i].price;
            id[i] = i;
            SapphireItemData[i].name = dataContainer.shopData.sapphireData[i].name;
            SapphireItemData[i].price = cost[i].ToString();
            SapphireItemData[i].image = dataContainer.shopData.sapphireData[i].image1;
            SapphireItemData[i].goods = dataContainer.shopData.sapphireData[i].price.ToString();
            SapphireItemData[i].priceType = ConstantValue.Shop.PriceMoney;
            SapphireItemData[i].adjustCode = dataContainer.shopData.sapphireData[i].adjustCode;
        }
        // Only the sapphire list passes the purchase maintenance flag and the tracking array, so
        // only these panels can start out disabled.
        MakeItemList(sellSapphireNum, SapphireItemData, sapphireContent.transform, id, OnClickSapphireButton, cost, null, dataContainer.maintenanceData.maintenanceStatus.purchaseFlg, maintenanceTarget);
    }

    /// <summary>
    /// コイン売り物アイテムデータ生成
    /// </summary>
    void MakeCoinItemData()
    {
        Debug.Log("Shop::MakeCoinItemData() ");
        if (dataContainer.shopData.coinData != null)
        {
            sellCoinNum = dataContainer.shopData.coinData.Length;
            CoinItemData = new ShopItemData[sellCoinNum];
            int[] id = new int[sellCoinNum];
            int[] cost = new int[sellCoinNum];

            for (int i = 0; i < sellCoinNum; i++)
            {
                // Coins cost sapphires, and on click this cost is compared with the user's
                // sapphire balance.
                cost[i] = dataContainer.shopData.coinData[i].sapphire;
                id[i] = i;
                CoinItemData[i].name = dataContainer.shopData.coinData[i].name;
                CoinItemData[i].price = cost[i].ToString();
                CoinItemData[i].image = dataContainer.shopData.coinData[i].image1;
                CoinItemData[i].goods = dataContainer.shopData.coinData[i].sapphire.ToString();
                CoinItemData[i].priceType = ConstantValue.Shop.PriceSapphire;
                CoinItemData[i].adjustCode = dataContainer.shopData.coinData[i].adjustCode;
            }
            MakeItemList(sellCoinNum, CoinItemData, coinContent.transform, id, OnClickCoinButton, cost, null, 0, null);
        }
        else
        {
            Debug.Log("Shop::MakeCoinItemData() dataContainer.shopData.coinData is nothing error");
        }
    }

    /// <summary>
    /// ちいサイ売り物アイテムデータ生成
    /// </summary>
    void MakeDiceItemData()
    {
        Debug.Log("Shop::MakeDiceItemData() ");
        sellDiceNum = dataContainer.shopData.diceData.Length;
        DiceItemData = new ShopItemData[sellDiceNum];
        int[] id = new int[sellDiceNum];
        int[] cost = new int[sellDiceNum];

        for (int i = 0; i < sellDiceNum; i++)
        {
            // Dice cost coins; a cost of 0 is shown as "-" rather than 0.
            cost[i] = dataContainer.shopData.diceData[i].coin;
            id[i] = i;
            DiceItemData[i].name = dataContainer.shopData.diceData[i].name;
            if (cost[i] != 0)
            {
                DiceItemData[i].price = cost[i].ToString();
            }
            else
            {
                DiceItemData[i].price = "-";
            }
            DiceItemData[i].image = dataContainer.shopData.diceData[i].image1;
            DiceItemData[i].goods = dataContainer.shopData.diceData[i].coin.ToString();
            DiceItemData[i].priceType = ConstantValue.Shop.PriceCoin;
            DiceItemData[i].adjustCode = dataContainer.shopData.diceData[i].adjustCode;
        }
        // Dice are the only list with a hold action, so only their panels tell a tap from a long
        // press.
        MakeItemList(sellDiceNum, DiceItemData, diceContent.transform, id, OnClickDiceButton, cost, OnHoldDiceButton, 0, null);
    }

    /// <summary>
    /// 拡張売り物アイテムデータ生成
    /// </summary>
    void MakeExtensionItemData()
    {
        Debug.Log("Shop::MakeExtensionItemData() ");
        sellExtensionNum = dataContainer.shopData.extensionData.Length;
        ExtensionItemData = new ShopItemData[sellExtensionNum];
        int[] id = new int[sellExtensionNum];
        int[] cost = new int[sellExtensionNum];

        for (int i = 0; i < sellExtensionNum; i++)
        {
            // Extensions cost sapphires; a cost of 0 is shown as "-".
            cost[i] = dataContainer.shopData.extensionData[i].sapphire;
            id[i] = i;
            ExtensionItemData[i].name = dataContainer.shopData.extensionData[i].name;
            if (cost[i] != 0)
            {
                ExtensionItemData[i].price = cost[i].ToString();
            }
            else
            {
                ExtensionItemData[i].price = "-";
            }
            ExtensionItemData[i].image = dataContainer.shopData.extensionData[i].image1;
            ExtensionItemData[i].goods = dataContainer.shopData.extensionData[i].sapphire.ToString();
            ExtensionItemData[i].priceType = ConstantValue.Shop.PriceSapphire;
            ExtensionItemData[i].adjustCode = dataContainer.shopData.extensionData[i].adjustCode;
        }
        MakeItemList(sellExtensionNum, ExtensionItemData, extensionContent.transform, id, OnClickExtensionButton, cost, null, 0, null);
    }

    /// <summary>
    /// Creates one SellingItemPanel per item, fills in its name, price, item sprite and currency
    /// sprite, wires its button and parents it under horizonTransform. The prefab must contain the
    /// children ItemButton (with ItemText, PriceText, PanelImage, PriceImage) and DisableImage, and
    /// each array must hold at least itemNum entries.
    /// </summary>
    void MakeItemList(int itemNum, ShopItemData[] shopItemData, Transform horizonTransform, int[] idList, UnityAction<int, int, string> action, int[] itemCost, UnityAction<int, int, string> holdAction = null, int maintenance = 0, GameObject[] target = null)
    {
        Debug.Log("Shop::MakeItemList() itemNum:" + itemNum);
        for (int i = 0; i < itemNum; i++)
        {
            // Incremented before use, so names start at 1. With three sapphire items and then two
            // coin items, the panels are SellingItemPanel1 to SellingItemPanel5 in build order.
            sellingItemIndex++;
            GameObject obj = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Shop/Window/SellingItemPanel", transform.position, Quaternion.identity);
            obj.name = sellingItemObjectName + sellingItemIndex.ToString();

            Text itemText = obj.transform.Find("ItemButton/ItemText").GetComponent<Text>();
            itemText.text = shopItemData[i].name;

            Text priceText = obj.transform.Find("ItemButton/PriceText").GetComponent<Text>();
            priceText.text = shopItemData[i].price;

            Image PanelImage = obj.transform.Find("ItemButton/PanelImage").GetComponent<Image>();
            PanelImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(shopItemData[i].image);

            Image priceImage = obj.transform.Find("ItemButton/PriceImage").GetComponent<Image>();
            priceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(AssetBundleName, shopItemData[i].priceType);

            // With a hold action, the button goes through KeyStrokeDetection, which calls action
            // on a press and holdAction on a hold.
            if (holdAction != null)
            {
                GameObject targetObj = obj.transform.Find("ItemButton").gameObject;
                SetHoldButton(targetObj.GetComponent<ExtButton>(), targetObj.GetComponent<KeyStrokeDetection>(), idList[i], itemCost[i], obj.name, action, holdAction);
            }
            else
            {
                SetButton(obj.transform.Find("ItemButton").GetComponent<ExtButton>(), action, idList[i], itemCost[i], obj.name);
            }

            // Any positive maintenance value shows the panel greyed out and not clickable; 0 keeps
            // it enabled.
            if (maintenance > 0)
            {
                obj.transform.Find("ItemButton").GetComponent<ExtButton>().interactable = false;
                obj.transform.Find("DisableImage").gameObject.SetActive(true);
            }
            else
            {
                obj.transform.Find("ItemButton").GetComponent<ExtButton>().interactable = true;
                obj.transform.Find("DisableImage").gameObject.SetActive(false);
            }

            // worldPositionStays false keeps the prefab's local layout under the content object.
            obj.transform.SetParent(horizonTransform, false);
            // Records the panel at the item's index in maintenanceTarget.
            if (target != null)
            {
                maintenanceTarget[i] = obj;
            }
        }
    }

    void SetButton(Button btn, UnityAction<int, int, string> action, int id, int cost, string objName)
    {
        Debug.Log("Shop::SetButton() id:" + id + ", cost:" + cost);
        // Each listener captures its own id, cost and name, so every panel reports the item it was
        // built for.
        UnityAction btnAction = delegate { action(id, cost, objName); };
        btn.onClick.AddListener(btnAction);
    }

    void SetHoldButton(ExtButton btn, KeyStrokeDetection keyStrokeDetection, int id, int cost, string objName, UnityAction<int, int, string> action, UnityAction<int, int, string> holdAction)
    {
        Debug.Log("Shop::SetButton() id:" + id + ", cost:" + cost);
        UnityAction btnAction = delegate { action(id, cost, objName); };
        UnityAction holdBtnAction = delegate { holdAction(id, cost, objName); };
        keyStrokeDetection.keyPressAction.AddListener(btnAction);
        keyStrokeDetection.keyHoldAction.AddListener(holdBtnAction);
        // The click only forwards to KeyStrokeDetection, which then chooses keyPressAction or
        // keyHoldAction.
        btn.onClick.AddListener(keyStrokeDetection.OnClickEvent);
    }

    /// <summary>
    /// 購入確認ウインドウを開く
    /// </summary>
    void OpenPurchaseConfirmationPopup()
    {
        Debug.Log("Shop::OpenPurchaseConfirmationPopup() ");
        transitionPurchaseConfirmation.DoTransition();
    }


    /// <summary>
    /// Returns whether a money purchase of price fits the monthly cap for the user's age bracket.
    /// Over20 always passes; Under16 caps at 5000 and Under20 at 20000, counting price. Example:
    /// Under16 with 4000 spent this month and a price of 1200 gives 5200, which is over 5000, so
    /// the result is false. Any other type leaves the cap at 0, so it passes only if
    /// monthlyPurchase + price is 0 or less.
    /// </summary>
    bool CheckBuyLimit(int price)
    {
        bool result = false;
        int buyLimit = 0;
        int monthlyPurchase = dataContainer.shopData.monthlyPurchase;
        switch (dataContainer.shopData.buyLimitType)
        {
            case ConstantValue.Shop.BuyLimitType.Under16:
                buyLimit = 5000;
                break;
            case ConstantValue.Shop.BuyLimitType.Under20:
                buyLimit = 20000;
                break;
            case ConstantValue.Shop.BuyLimitType.Over20:
                buyLimit = 99999;
                break;
            default:
                break;
        }

        if (dataContainer.shopData.buyLimitType == ConstantValue.Shop.BuyLimitType.Over20)
        {
            result = true;
        }
        else
        {
            if (buyLimit >= (monthlyPurchase + price))
            {
                result = true;
            }

        }

        return result;
    }

    /// <summary>
    /// 売り物アイテムボタン(サファイア)が押されたときの処理
    /// </summary>
    /// <param name="num">売り物アイテムのID</param>
    /// <param name="cost">売り物アイテムの値段</param>
    /// <param name="objName">売り物アイテムのオブジェクト名</param>
    public void OnClickSapphireButton(int num, int cost, string objName)
    {
        // If no age bracket is stored yet, the item is parked in standbySapphireNum and the
        // buy-limit popup is shown instead; callBuySapphire later resumes from there.
        if (ConstantValue.Shop.BuyLimitType.None == dataContainer.shopData.buyLimitType)
        {
            standbySapphireNum = num;
            buyLimitPopup.DoTransition();
        }
        else
        {
            buySapphire(num);
        }
    }

    public void callBuySapphire()
    {
        // Resumes a parked sapphire purchase once the current screen transition has finished.
        StartCoroutine(waitBuySapphire());
    }

    IEnumerator waitBuySapphire()
    {
        // Waits so that the limit check and confirmation popup do not start during another
        // transition.
        while (SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning)
        {
            yield return null;
        }
        buySapphire(standbySapphireNum);
    }

    public void buySapphire(int num)
    {
        // Over the cap, only the limit-over popup is shown and no step is queued.
        if (CheckBuyLimit(dataContainer.shopData.sapphireData[num].price))
        {
            Debug.Log("Shop::OnClickSapphireButton() num:" + num);
            purchaseConfirmPopupMsg = "サファイアを購入しますか？";
            purchaseConfirmExecuteButtonMsg = "購入する";
            purchaseConfirmCancelButtonMsg = "やめる";
            purchaseItem.purchaseType = ePurchaseType.Sapphire;
            selectAdjustCode = dataContainer.shopData.sapphireData[num].adjustCode;
            // The queued step closes the popup, records the choice and shows loading, then the
            // maintenance check decides whether the purchase continues.
            executeAction = delegate
            {
                GameObject.Find("PurchaseConfirmationPopup").GetComponent<PurchaseConfirmation>().ClosePopup();
                // Stored in shared data because maintenanceSuccess reads the index back after the
                // asynchronous server call.
                dataContainer.shopData.selectSapphireNum = num;
                loadingPanelController.EnableLoadingIconAndBackground();
                StartCoroutine(CheckMaintenance());
            };
            OpenPurchaseConfirmationPopup();
        }
        else
        {
            limitOverPopup.DoTransition();
        }
    }

    /// <summary>
    /// Waits for transitions to finish, then asks the server for maintenance status. The purchase
    /// continues in maintenanceSuccess or stops in maintenanceFailed.
    /// </summary>
    IEnumerator CheckMaintenance()
    {
        yield return new WaitWhile(() => { return SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning; });
        serverRequest.GetMaintenanceStatus(maintenanceSuccess, maintenanceFailed, true, false);
    }

    void maintenanceSuccess()
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);
        // Starts the store purchase using the server id of the selected sapphire item, not its
        // list index.
        purchaseItem.PurchaseSapphire(dataContainer.shopData.sapphireData[dataContainer.shopData.selectSapphireNum].id);
    }

    void maintenanceFailed(string error)
    {
        // If purchases are flagged as under maintenance, greys out every tracked sapphire panel.
        // In every case, loading is hidden and the server request object's transition runs.
        if (dataContainer.maintenanceData.maintenanceStatus.purchaseFlg == 1)
        {
            for (int i = 0; i < maintenanceTarget.Length; i++)
            {
                maintenanceTarget[i].transform.Find("ItemButton").GetComponent<ExtButton>().interactable = false;
                maintenanceTarget[i].transform.Find("DisableImage").gameObject.SetActive(true);
            }
        }
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// 売り物アイテムボタン(コイン)が押されたときの処理
    /// </summary>
    /// <param name="num">売り物アイテムのID</param>
    /// <param name="cost">売り物アイテムの値段</param>
    /// <param name="objName">売り物アイテムのオブジェクト名</param>
    public void OnClickCoinButton(int num, int cost, string objName)
    {
        Debug.Log("Shop::OnClickCoinButton() num:" + num + ", cost:" + cost + ", dataContainer.userData.Coin:" + dataContainer.userData.Coin);
        purchaseConfirmPopupMsg = dataContainer.shopData.coinData[num].coin + "コインを購入します";
        purchaseConfirmExecuteButtonMsg = "OK";
        purchaseConfirmCancelButtonMsg = "CANCEL";
        purchaseItem.purchaseType = ePurchaseType.Coin;
        // With enough sapphires the queued step buys the coin item by its id; otherwise the lack
        // popup is shown. The confirmation popup opens in both cases.
        if (cost <= dataContainer.userData.Sapphire)
        {
            selectAdjustCode = dataContainer.shopData.coinData[num].adjustCode;
            executeAction = delegate
            {
                purchaseItem.PurchaseCoin(dataContainer.shopData.coinData[num].id);
            };
        }
        else
        {
            LackAction();
        }
        OpenPurchaseConfirmationPopup();
    }

    /// <summary>
    /// 売り物アイテムボタン(ちいサイ)が押されたときの処理
    /// </summary>
    /// <param name="num">売り物アイテムのID</param>
    /// <param name="cost">売り物アイテムの値段</param>
    /// <param name="objName">売り物アイテムのオブジェクト名</param>
    public void OnClickDiceButton(int num, int cost, string objName)
    {
        Debug.Log("Shop::OnClickDiceButton() num:" + num + ", cost:" + cost);
        // Stored in shared data so popups such as ShopDiceStrengthPopup can read which dice was
        // chosen.
        dataContainer.shopData.selectedDiceNum = num;
        dataContainer.shopData.selectedSellingItemName = objName;
        purchaseItem.purchaseType = ePurchaseType.Dice;
        // Dice cost coins; if coins fall short, the lack popup is shown.
        if (cost <= dataContainer.userData.Coin)
        {
            selectAdjustCode = dataContainer.shopData.diceData[num].adjustCode;
            executeAction = delegate
            {
                purchaseItem.PurchaseDice(dataContainer.shopData.diceData[num].id);
            };
        }
        else
        {
            LackAction();
        }
        // A positive maxPurchasableCount opens the dice purchase confirmation; 0 or less opens the
        // max-level popup instead.
        if (0 < dataContainer.shopData.diceData[num].maxPurchasableCount)
        {
            transitionDicePurchaseConfirmation.DoTransition();
        }
        else
        {
            maxLevelDiceConfirmation.DoTransition();
        }
    }


    /// <summary>
    /// 売り物アイテムボタン(ちいサイ)が押されたときの処理
    /// </summary>
    /// <param name="num">売り物アイテムのID</param>
    /// <param name="cost">売り物アイテムの値段</param>
    /// <param name="objName">売り物アイテムのオブジェクト名</param>
    public void OnHoldDiceButton(int num, int cost, string objName)
    {
        Debug.Log("Shop::OnPresssDiceButton() num:" + num + ", cost:" + cost);
        // A long press on a dice panel remembers its index and opens the detail popup without
        // buying.
        holdDiceNumber = num;
        transitionDiceDetailConfirmation.DoTransition();
    }

    /// <summary>
    /// 売り物アイテムボタン(拡張)が押されたときの処理
    /// </summary>
    /// <param name="num">売り物アイテムのID</param>
    /// <param name="cost">売り物アイテムの値段</param>
    /// <param name="objName">売り物アイテムのオブジェクト名</param>
    public void OnClickExtensionButton(int num, int cost, string objName)
    {
        Debug.Log("Shop::OnClickExtensionButton() num:" + num + ", cost:" + cost);
        string str = dataContainer.shopData.extensionData[num].name;
        // Removes a fixed word from the item name, then builds a message with the number of slots
        // extendNumber adds.
        str = str.Replace("拡張", string.Empty);
        purchaseConfirmPopupMsg = str + "を" + dataContainer.shopData.extensionData[num].extendNumber + "枠拡張します";
        purchaseConfirmExecuteButtonMsg = "OK";
        purchaseConfirmCancelButtonMsg = "CANCEL";
        purchaseItem.purchaseType = ePurchaseType.Extension;
        // Needs enough sapphires. Then purchasable_flg 1 queues the real purchase, and any other
        // value queues a step that marks the server as disconnected and opens the CallLimitOver
        // child, which closes the confirmation popup.
        if (cost <= dataContainer.userData.Sapphire)
        {
            if (dataContainer.shopData.extensionData[num].purchasable_flg == 1)
            {
                executeAction = delegate
                {
                    // Unlike the other categories, the tracking code is set only when the purchase
                    // actually runs.
                    selectAdjustCode = dataContainer.shopData.extensionData[num].adjustCode;
                    purchaseItem.PurchaseExtension(dataContainer.shopData.extensionData[num].id);
                };
            }
            else
            {
                executeAction = delegate
                {
                    SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
                    transform.Find("CallLimitOver").GetComponent<TransitionButton>().ClosePopup = GameObject.Find("PurchaseConfirmationPopup");
                    transform.Find("CallLimitOver").GetComponent<TransitionButton>().DoTransition();
                };
            }
        }
        else
        {
            LackAction();
        }
        OpenPurchaseConfirmationPopup();
    }

    /// <summary>
    /// 購入を中止するときの処理
    /// </summary>
    public void CancelPurchase()
    {
        Debug.Log("Shop::CancelPurchase() ");
        // Discards the queued step, so a later ExecutePurchase only logs until a new item is
        // chosen.
        if (executeAction != null)
        {
            executeAction = null;
        }
        else
        {
            Debug.Log("Shop::CancelPurchase() executeAction is null error");
        }
    }

    /// <summary>
    /// 購入を実行するときの処理
    /// </summary>
    public void ExecutePurchase()
    {
        Debug.Log("Shop::ExecutePurchase() ");
        // Set before the step runs and cleared only by OnCompletePurchase.
        isConnecting = true;
        if (executeAction != null)
        {
            executeAction.Invoke();
            // Cleared after running, so a second press cannot repeat the purchase.
            executeAction = null;
        }
        else
        {
            Debug.Log("Shop::ExecutePurchase() executeAction is null error");
        }
    }

    /// <summary>
    /// 購入処理が正常終了したとき
    /// </summary>
    public void OnCompletePurchase()
    {
        Debug.Log("Shop::OnCompletePurchase() ");
        isConnecting = false;
    }

    /// <summary>
    /// 残高不足だったとき
    /// </summary>
    private void LackAction()
    {
        // Shared by the coin, dice and extension handlers when the balance is too low.
        lackPopup.DoTransition();
    }

    /// <summary>
    /// 指定した座標までビューポート移動
    /// </summary>
    /// <param name="targetTransform">指定座標</param>
    IEnumerator IEMoveContentRect(RectTransform targetTransform, float shiftTime = defaultShiftTime)
    {
        // Moves the content each frame at scrollSpeed until the target section's top lines up with
        // the viewport, clamping at either end of the scrollable range. Example: a section at
        // localPosition.y -1200 gives endPosY 1200; from content y 0, y rises by 125 per 60 fps
        // frame until it reaches 1200 or the top limit.
        Debug.Log("Shop::MoveContentRect() targetTransform:" + targetTransform);

        // The two yields let a move that is already running see the isInterrupt flag set by
        // SetInterrupt and stop before this one clears the flag below.
        yield return null;

        float endPosY = targetTransform.localPosition.y * -1f;
        float speed = scrollSpeed;
        bool scrollDirection;
        // If the content is below the target, the sign flip makes y increase.
        if (contentRectTransform.anchoredPosition.y < endPosY)
        {
            speed *= -1f;
            scrollDirection = true;
        }
        else
        {
            scrollDirection = false;
        }

        yield return null;

        bool bSet = false;
        isInterrupt = false;
        while (false == bSet)
        {
            Debug.Log("Shop::MoveContentRect() Loop ");
            if (true == isInterrupt)
            {
                isInterrupt = false;
                yield break;
            }

            // Subtracting speed * deltaTime moves y down for a positive speed and up for a
            // negative one.
            contentRectTransform.localPosition = new Vector3(contentRectTransform.localPosition.x, contentRectTransform.localPosition.y - (speed * Time.deltaTime), contentRectTransform.localPosition.z);

            if (true == scrollDirection)
            {
                // Going up, the move stops at whichever comes first, the end of the scrollable
                // range (content height minus mask height) or the target, and snaps exactly onto
                // it.
                if ((contentRectTransform.rect.height - maskRectTransform.rect.height) <= contentRectTransform.anchoredPosition.y)
                {
                    Debug.Log("Shop::MoveContentRect() contentRectTransform.rect.height:" + contentRectTransform.rect.height + ", maskRectTransform.rect.height:" + maskRectTransform.rect.height + ", contentRectTransform.anchoredPosition.y:" + contentRectTransform.anchoredPosition.y);
                    isInterrupt = false;
                    contentRectTransform.localPosition = new Vector3(contentRectTransform.localPosition.x, contentRectTransform.rect.height - maskRectTransform.rect.height, contentRectTransform.localPosition.z);
                    bSet = true;
                    break;
                }
                else
                if (endPosY <= contentRectTransform.anchoredPosition.y)
                {
                    Debug.Log("Shop::MoveContentRect() endPosY:" + endPosY + ", contentRectTransform.anchoredPosition.y:" + contentRectTransform.anchoredPosition.y);
                    isInterrupt = false;
                    // Shifts localPosition by the overshoot measured in anchoredPosition, so
                    // anchoredPosition.y lands on endPosY.
                    contentRectTransform.localPosition = new Vector3(contentRectTransform.localPosition.x, contentRectTransform.localPosition.y - (contentRectTransform.anchoredPosition.y - endPosY), contentRectTransform.localPosition.z);
                    bSet = true;
                    break;
                }
            }
            else
            {
                // Going down, the move stops at 0 or at the target, whichever is reached first.
                if (0f >= contentRectTransform.localPosition.y)
                {
                    Debug.Log("Shop::MoveContentRect() contentRectTransform.anchoredPosition.y:" + contentRectTransform.anchoredPosition.y);
                    isInterrupt = false;
                    contentRectTransform.localPosition = new Vector3(contentRectTransform.localPosition.x, 0, contentRectTransform.localPosition.z);
                    bSet = true;
                    break;
                }
                else
                if (endPosY >= contentRectTransform.anchoredPosition.y)
                {
                    Debug.Log("Shop::MoveContentRect() endPosY:" + endPosY + ", contentRectTransform.anchoredPosition.y:" + contentRectTransform.anchoredPosition.y);
                    isInterrupt = false;
                    contentRectTransform.localPosition = new Vector3(contentRectTransform.localPosition.x, contentRectTransform.localPosition.y - (contentRectTransform.anchoredPosition.y - endPosY), contentRectTransform.localPosition.z);
                    bSet = true;
                    break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// After a drag ends, lets the fling coast with decRateStart for 0.25 s, then brakes with
    /// decRateAfter. It finishes by setting vertical velocity to zero once the speed falls below
    /// decSpeed.
    /// </summary>
    IEnumerator IEScrollSpeedControl()
    {
        Debug.Log("Shop::IEScrollSpeedControl() ");

        bool isScroolCheck = true;
        while (true == isScroolCheck)
        {
            releaseTime += Time.deltaTime;
            if (0.25f < releaseTime)
            {
                menuScrollRect.decelerationRate = decRateAfter;
            }

            if (decSpeed > Mathf.Abs(menuScrollRect.velocity.y))
            {
                menuScrollRect.velocity = new Vector2(menuScrollRect.velocity.x, 0.0f);
                isScroolCheck = false;
                yield break;
            }

            yield return null;
        }
    }

    public void MoveSapphire()
    {
        // Each Move method sets the stop flag first, so a move already running ends before the new
        // one starts.
        SetInterrupt();
        StartCoroutine(IEMoveContentRect(sapphireRectTransform, defaultShiftTime));
    }

    public void MoveDice()
    {
        SetInterrupt();
        StartCoroutine(IEMoveContentRect(diceRectTransform, defaultShiftTime));
    }


    public void MoveCoin()
    {
        SetInterrupt();
        StartCoroutine(IEMoveContentRect(coinRectTransform, defaultShiftTime));
    }

    public void MoveExtension()
    {
        SetInterrupt();
        StartCoroutine(IEMoveContentRect(extensionRectTransform, defaultShiftTime));
    }

    public void ReleaseScroll()
    {
        // Restarts the brake timer; EndDrag calls this when a drag ends.
        releaseTime = 0f;

        menuScrollRect.decelerationRate = decRateStart;

        StartCoroutine(IEScrollSpeedControl());

    }

    private void SetInterrupt()
    {
        isInterrupt = true;
    }


    public void ScrollStart()
    {
        Debug.Log("Shop::ScrollStart() dataContainer.shopData.ScrollTarget:" + dataContainer.shopData.ScrollTarget);
        // Scrolls to the section named by shopData.ScrollTarget; an unknown value is only logged.
        switch (dataContainer.shopData.ScrollTarget)
        {
            case eScrollTarget.None:
                break;

            case eScrollTarget.Sapphire:
                MoveSapphire();
                break;

            case eScrollTarget.Dice:
                MoveDice();
                break;

            case eScrollTarget.Coin:
                MoveCoin();
                break;

            case eScrollTarget.Extension:
                MoveExtension();
                break;

            default:
                Debug.Log("Shop::Start() ScrollTarget range over error");
                break;
        }

        // Clears the request so that Update does not repeat it.
        dataContainer.shopData.ScrollTarget = eScrollTarget.None;
    }

    public void PointerDown()
    {
        Debug.Log("Shop::PointerDown() ");
        // Touching the list stops any automatic move in progress.
        SetInterrupt();
    }

    public void PointerUp()
    {
        Debug.Log("Shop::PointerUp() ");
    }

    public void EndDrag()
    {
        Debug.Log("Shop::EndDrag() ");
        ReleaseScroll();
    }

    public void PointerEnter()
    {
        Debug.Log("Shop::PointerEnter() ");
        // Pointer entry also stops an automatic move in progress.
        SetInterrupt();
    }

    public void PointerExit()
    {
        Debug.Log("Shop::PointerExit() ");
    }

    public void BeginDrag()
    {
        Debug.Log("Shop::BeginDrag() ");
    }
}
