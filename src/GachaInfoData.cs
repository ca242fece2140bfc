/*
 * Wraps the gacha info array; the constructor leaves it null.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaInfoData {
	public GachaInfo[] gachaInfo;					//!< ドラフトガチャ情報

	public GachaInfoData() {

	}
}
