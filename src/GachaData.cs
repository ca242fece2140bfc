/*
 * Holds the characters a gacha draw can produce; the list starts null.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaData {
	public GachaChara[] gachaCharaList;						//!< ガチャで引ける可能性のあるキャラ一覧

	public GachaData() {
	}
}
