using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Starts open or close animations on panels and reports how long to wait for the slowest one.
/// </summary>
public class PanelAnimator {
	/// <summary>
	/// 複数パネルのアニメーションを制御する。最も長い再生時間を返す。
	/// </summary>
	/// <returns>The animation.</returns>
	/// <param name="panelList">Panel list.</param>
	/// <param name="animationSpeed">Animation speed.</param>
	/// <param name="isOpen">If set to <c>true</c> is open.</param>
	public float PanelAnimation(List<GameObject> panelList, float animationSpeed, bool isOpen){
		// パネルリストがnullのとき
		if (panelList == null) {
			// 終了
			return 0;
		}
		// パネル数が0のとき
		if (panelList.Count == 0) {
			// 終了
			return 0;
		}
		// 返却用の変数
		float returnValue = 0;
		// パネルリストの数だけまわす
		for (int i = 0; i < panelList.Count; i++) {
			// パネルの指定
			GameObject panel = panelList [i];
			// アニメーションの再生
			returnValue = Mathf.Max (returnValue, this.PanelAnimation (panel, animationSpeed, isOpen));
		}
		// 返却用の値を返す
		return returnValue;
	}

	/// <summary>
	/// 単一パネルのアニメーションを制御する。最も長い再生時間を返す。
	/// </summary>
	/// <returns>The animation.</returns>
	/// <param name="panel">Panel.</param>
	/// <param name="animationSpeed">Animation speed.</param>
	/// <param name="isOpen">If set to <c>true</c> is open.</param>
	private float PanelAnimation(GameObject panel, float animationSpeed, bool isOpen){
		// パネルがnullのとき
		if (panel == null) {
			// 終了
			return 0;
		}
		// 子パネルのトランジションアニメーションを取得(非アクティブのものも含む)
		var childAnimations = panel.GetComponentsInChildren<TransitionAnimation> (true);
		// 返却用の時間変数
		float returnValue = 0f;
		// トランジションアニメーションの数だけまわす
		for (int i = 0; i < childAnimations.Length; i++) {
			// 取り出し
			var animation = childAnimations [i];
			// プレイタイムを取得して、一番長いものを更新していく
			returnValue = Mathf.Max (returnValue, animation.Playtime);
			// 開かれているときは
			if (isOpen) {
				// アニメーション開始
				animation.StartOpenAnimation (animationSpeed);
			} else {
				// アニメーション開始
				animation.StartCloseAnimation (animationSpeed);
			}
		}
		// Gives the longest Playtime among the child TransitionAnimations, inactive ones included,
		// or 0 when there are none. Delays are not included in this time.
		return returnValue;
	}
}
