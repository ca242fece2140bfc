using System;
using UnityEngine;

/// <summary>
/// ショップ情報
/// The product lists are filled by SetData.SetSellingItemsData and stay null until then. The
/// bought*/newest* values hold the answer of the last purchase request.
/// </summary>
public class ShopData
{
	public CoinData[]		coinData;						//コイン商品
	public SapphireData[]	sapphireData;					//サファイア商品
	public DiceData[]		diceData;						//ダイス商品
	public DiceLevels[]		diceLevels;						//ダイスのレベル別価格
	public ExtensionData[]	extensionData;					//枠拡張商品

	public ConstantValue.Shop.BuyLimitType buyLimitType;	//年齢による購入制限
	public int				monthlyPurchase;				//今月の課金額

	public int				boughtSapphireNum;				//購入後のサファイア数
	public string			boughtProductId;				//購入したプロダクトID
	public int				purchaseCoinAfter;				//購入後のコイン数
	public int				boughtDiceId;					//購入したユーザーダイスID
	public int				newestDiceCoin;					//購入後のダイス価格
	public int				newestDiceLevel;				//購入後のダイスレベル
	public int				newestDiceMaxPurchasableCount;	//購入後のダイス最大購入可能数
	public int				boughtItemId;					//購入したユーザーアイテムID
	public int				beforeMax;						//拡張前の枠数
	public int				afterMax;						//拡張後の枠数

	public int				selectSapphireNum;				//選択中のサファイア商品
	public int				selectedDiceNum;				//選択中のダイス商品
	public string			selectedSellingItemName;		//選択中の商品のオブジェクト名

	/// <summary>
	/// ショップを開いた時にスクロールする先
	/// </summary>
	public eScrollTarget ScrollTarget { get; set; }

	public ShopData()
	{
		this.buyLimitType = ConstantValue.Shop.BuyLimitType.None;
		this.monthlyPurchase = 0;
		this.boughtProductId = string.Empty;
		this.selectedSellingItemName = string.Empty;
		this.ScrollTarget = eScrollTarget.None;
	}

	/// <summary>
	/// Stores the server's "age_type", which uses the numbers of BuyLimitType (the client posts
	/// the same numbers back). An unknown number is kept as None, so the age is asked again.
	/// </summary>
	public void setAgeData(int ageType)
	{
		if (Enum.IsDefined(typeof(ConstantValue.Shop.BuyLimitType), ageType))
		{
			this.buyLimitType = (ConstantValue.Shop.BuyLimitType)ageType;
		}
		else
		{
			Debug.LogWarning("ShopData::setAgeData() unknown age_type:" + ageType);
			this.buyLimitType = ConstantValue.Shop.BuyLimitType.None;
		}
	}
}
