/*
 * Plays the gacha outlet animation while a BlockPanel child blocks input. An animation event calls
 * GachaPerformDispAnimEnd, which stops the animation and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : GachaCounterDisp
 * 
 **********************************************************************/
public class GachaCounterDisp : MonoBehaviour
{

	private GameObject blockPanel;	// ガチャ演出中の操作を防ぐブロック
	private string prefabPath = "SamplePanels/Main/Gacha/Popup/BlockPanel";

	private void Awake()
	{
		//ガチャを引いている間用のブロック
		blockPanel = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(prefabPath, new Vector3(0f, 0f, 0f), Quaternion.identity);
		// Parented with worldPositionStays false, so the panel keeps its prefab local layout under
		// this object.
		blockPanel.transform.SetParent(transform, false);
		transform.GetComponent<Animation>().Play(); // ガチャの排出口が動くアニメションを再生
	}

	//アニメーションが終了し、ガチャ結果表示に遷移した場合アニメーションがまた再生される
	//アニメーションEventに設定
	public void GachaPerformDispAnimEnd()
	{
		transform.GetComponent<Animation>().Stop();
		Destroy(blockPanel);	// アニメーションが終わると同時にブロックも破棄
	}
}
