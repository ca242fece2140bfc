/*
 * Builds the quest sapphire shop's six fixed item slots from the sapphire products in the shared
 * shop data, then readies the purchaser in quest mode. Start caches the loading panel, the
 * ServerRequest and the DataContainer, then calls Initialize, which builds slots only when
 * sapphire data exists. Clicking a slot first checks the monthly purchase cap. If the check
 * passes, the chosen index is stored in shop data and a maintenance-status request is sent. Its
 * success callback buys the product at the stored index. Its failure callback may lock every
 * filled slot before moving to the error transition.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.UI;
using TMPro;

public class QuestSapphireShop : MonoBehaviour
{
	private struct ShopItemData
	{
		public string image;
		public string name;
		public string price;
		public string goods;
	}

	/// <summary>
	/// Slot panels found by the child names "SellingItemPanel1" to "SellingItemPanel6". They are
	/// filled in MakeSapphireItemData and reused by maintenanceFailed to lock their buttons.
	/// </summary>
	private GameObject[] itemLabel;

	/// <summary>
	/// Overlay per slot. It is hidden while the slots are built and shown by maintenanceFailed when
	/// purchases are flagged off.
	/// </summary>
	private GameObject[] disableImage;

	private DataContainer dataContainer;

	//バックエンドとのデータのやり取りの全権を担うクラス
	//セッション管理、エラー処理なども行う
	private ServerRequest serverRequest;

	private ShopItemData[] SapphireItemData;

	/// <summary>
	/// Number of sapphire products in shop data. Slots at or beyond this index are hidden, and it
	/// bounds the lock loop in maintenanceFailed.
	/// </summary>
	private int sellSapphireNum;

	//課金処理
	private CompleteProject.Purchaser purchaser;

    private LoadingPanelController loadingPanelController;

	private void Start()
	{
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		// ServerRequestコンポーネントの取得
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance; 
		//サーバー疎通部分
		Initialize ();
	}
	public void Initialize ()
	{
		Debug.Log ("Shop::Initialize() dataContainer.shopData.ScrollTarget:" + dataContainer.shopData.ScrollTarget);
		if(dataContainer.shopData.sapphireData != null)
		{
			MakeSapphireItemData();
		}

	}
	// Sapphireの処理
	/*---------------------------------------------------------------*/
	private void MakeSapphireItemData()
	{
		Debug.Log ("Shop::MakeSapphireItemData() ");

		// The arrays are sized by product count, but the slot loop is fixed at six. With 8
		// products, only indices 0 to 5 are filled and shown.
		sellSapphireNum = dataContainer.shopData.sapphireData.Length;
		// 販売SapphireのList格納用配列(Key,Name,Price)
		SapphireItemData = new ShopItemData[sellSapphireNum];

		// 価格格納用
		int[] autoSortNum = new int[sellSapphireNum];
		int[] prices = new int[sellSapphireNum];

		// ※販売ジャンルは同一ページなので、先ずはスクロール部分のみ作成
		itemLabel = new GameObject[6];

		// ※販売ジャンルは同一ページなので、先ずはスクロール部分のみ作成
		disableImage = new GameObject[6];

		// --------------------------------------------------------------------------
		// Sapphireのセットアップ開始
		// --------------------------------------------------------------------------      
		for (int i = 0; i < 6; i++)
		{
			// Child names are 1-based, so i = 0 finds "SellingItemPanel1" and "DisableImage1". A
			// missing child makes Find return null and the .gameObject access throw.
			itemLabel [i] = this.transform.Find ("SellingItemPanel" + (i + 1)).gameObject;
			disableImage [i] = this.transform.Find ("DisableImage" + (i + 1)).gameObject;
			disableImage [i].SetActive (false);

			if (i < sellSapphireNum)
			{
				itemLabel [i].SetActive (true);

				// 価格を代入
				prices [i] = dataContainer.shopData.sapphireData [i].price;

				// i番目の要素に、i番目のKeyを代入
				autoSortNum [i] = i;

				// Sapphireの概要情報(Name,Price)を格納したリストを作成
				SapphireItemData [i].name = dataContainer.shopData.sapphireData [i].name;
				SapphireItemData [i].price = prices [i].ToString();
				SapphireItemData [i].image = dataContainer.shopData.sapphireData [i].image1;

				SapphireItemData [i].goods = dataContainer.shopData.sapphireData [i].price.ToString();

				// Sapphireのリストを生成
				makeItemList (itemLabel [i], SapphireItemData [i] , i);
			}
			else
			{
				itemLabel [i].SetActive (false);
			}
		}

		// Purchasing is initialised only after the slots exist and needs a Purchaser component on
		// this same GameObject.
		purchaser = GetComponent<CompleteProject.Purchaser>();
		purchaser.InitializePurchasing(CompleteProject.Purchaser.MODE_QUEST);
	}

	// set up item-slot.
	private void makeItemList(GameObject obj, ShopItemData shopItemData , int sellingItemIndex ) {

		// name
		obj.name = shopItemData.name + sellingItemIndex.ToString();

		//商品の商品名部分のテキスト
		Text objText =  obj.transform.Find("ItemText").GetComponent<Text> ();
		objText.text = shopItemData.name;

		//商品の価格部分のテキスト
		Text priceText =  obj.transform.Find("PriceText").GetComponent<Text> ();
		priceText.text = shopItemData.price;

		//商品の写真部分
		Image imageObj = obj.transform.Find("PanelImage").GetComponent<Image> ();
		imageObj.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(shopItemData.image);

		//リスナー登録
		ExtButton datailButton = obj.transform.Find ("ItemButton").GetComponent<ExtButton> ();
		// The lambda captures this slot's index, so a click passes the right product index to
		// OnClickButton.
		datailButton.onClick.AddListener (() => OnClickButton (sellingItemIndex , shopItemData.name));
	}

	/// <summary>
	/// Maps the buy-limit type to a monthly cap of 5000, 20000 or 99999. Over20 always passes. The
	/// other types pass only when monthlyPurchase + price &lt;= max. Example: Under16 with 4000
	/// already spent and a price of 1200 gives 5200 &gt; 5000, so it returns false. Any other type
	/// leaves max at 0, so any positive total fails.
	/// </summary>
	private bool CheckBuyLimit(int price)
	{
		bool canBuy = false;
		int max = 0;
		int monthlyPurchase = dataContainer.shopData.monthlyPurchase;
		switch(dataContainer.shopData.buyLimitType)
		{
		case(ConstantValue.Shop.BuyLimitType.Under16):
			max = 5000;
			break;
		case(ConstantValue.Shop.BuyLimitType.Under20):
			max = 20000;
			break;
		case(ConstantValue.Shop.BuyLimitType.Over20):
			max = 99999;
			break;
		}

		// 20歳以上は制限なし
		if(ConstantValue.Shop.BuyLimitType.Over20 == dataContainer.shopData.buyLimitType)
		{
			canBuy = true;
		}
		// 15歳以下と16歳～19歳は制限あり
		else if(max >= (monthlyPurchase + price))
		{
			canBuy = true;
		}

		return canBuy;
	}

	// 該当商品のボタンがクリックされると起動する関数
	public void OnClickButton( int num , string objName)
	{
		// When the cap check fails, no request is sent and this object's own TransitionButton
		// fires instead.
		if( CheckBuyLimit(dataContainer.shopData.sapphireData [num].price))
		{
            // The index is kept in shared shop data because maintenanceSuccess runs later as a
            // callback and reads it from there.
            dataContainer.shopData.selectSapphireNum = num;

            loadingPanelController.EnableLoadingIconAndBackground();

            serverRequest.GetMaintenanceStatus(new System.Action(maintenanceSuccess),
                new System.Action<string>(maintenanceFailed), true, false);
        }
        else
        {
			GetComponent<TransitionButton>().DoTransition ();
		}

	}

	private void maintenanceSuccess()
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// Buys by the product id at the stored index, not by slot position or name.
		purchaser.BuyChargeID (dataContainer.shopData.sapphireData [dataContainer.shopData.selectSapphireNum].id);
	}

	private void maintenanceFailed(string error)
	{
		// Only purchaseFlg == 1 locks the slots. The loop stops at the smaller of the product
		// count and six, so it never indexes past the slot arrays.
		if(dataContainer.maintenanceData.maintenanceStatus.purchaseFlg == 1)
		{
			for (int i = 0; i < sellSapphireNum && i < disableImage.Length; i++)
			{
				disableImage [i].SetActive (true);
				itemLabel [i].transform.Find ("ItemButton").GetComponent<ExtButton> ().interactable = false;
			}
		}
        loadingPanelController.DisableLoadingIconAndBackground(false);
		// Whatever the flag, the loading overlay is cleared and the ServerRequest object's
		// TransitionButton moves to the error display.
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
