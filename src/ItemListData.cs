/*
 * Carries item-screen state: the user's items, the chosen item and target, and the before and
 * after values of a use for coins and potential level. The constructor sets uiids to empty and
 * both coin counts to 0; every other field keeps its default.
 */
using UnityEngine;

public class ItemListData {

	public UserItems[] userItems;       //!< アイテムリスト一覧
	public string uiids;                //!< 使用したユーザーアイテムID
	public string useItemTargetName;    //!< 使用対象の名前のまとめ
	public int selectItemListNum;       //!< 選択中アイテム番号
	public int beforeCoin;              //!< 使用前のコイン枚数
	public int afterCoin;               //!< 使用後のコイン枚数
	public int beforePotentialLevel;    //!< 使用前の才能レベル
	public int afterPotentialLevel;     //!< 使用後の才能レベル
	public int userDiceId;              //!< 使用対象のキャラクターダイスID
	public int useItemTargetId;         //!< 選択したキャラクターがもつ、キャラクターID
	public int useItemId;               //!< アイテムID
	public int useItemTargetCharacterIndex;     //!< キャラクター所持一覧でのキャラクター指定IDの格納

	public ItemListData() {
		this.uiids = string.Empty;
		this.beforeCoin = 0;
		this.afterCoin = 0;
	}
}
