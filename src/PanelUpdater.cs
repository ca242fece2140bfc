using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Calls UpdatePanel on each panel's TransitionPanel and reports success once, after every counted
/// panel has called back.
/// </summary>
public class PanelUpdater{
	/// <summary>
	/// A reusable one-element list for the single-panel overloads. It is cleared on each call.
	/// </summary>
	private List<GameObject> panelList = new List<GameObject>();

	/// <summary>
	/// 複数のパネルを更新
	/// </summary>
	/// <param name="panelList">Panel list.</param>
	/// <param name="succeeded">Succeeded.</param>
	/// <param name="failed">Failed.</param>
	public void UpdatePanels(List<GameObject> panelList, Action succeeded, Action failed, GameObject obj){
		#region 更新可能なパネルの数を計算
		// 更新可能なパネルの数
		int panelCount = 0;
		// リストの数だけ回す
		for (int i = 0; i < panelList.Count; i++) {
			// パネルの取り出し
			var panel = panelList [i];
			// パネルが存在しない場合
			if (panel == null) {
				// 次に進む
				continue;
			}
			// TransitionPanelが存在しない場合
			var transitionPanel = panel.GetComponent<TransitionPanel> ();
			// Only panels that have a TransitionPanel count toward the callbacks needed, so
			// success is not left waiting on panels that will never call back.
			if (transitionPanel == null) {
				// 次に進む
				continue;
			}
			// カウントを増やす
			panelCount++;
		}
		// もし更新可能なパネルが無い場合は終了
		if (panelCount == 0) {
			// 成功通知
			succeeded ();
			// 終了
			return;
		}
		#endregion

		#region 更新していく
		// 更新した数
		int callbackCount = 0;
		// リストの数だけ回す
		for (int i = 0; i < panelList.Count; i++) {
			// パネルの取り出し
			var panel = panelList [i];
			// パネルが存在しない場合
			if (panel == null) {
				// 次に進む
				continue;
			}
			// パネルの表示
			panel.SetActive (true);
			// TransitionPanelが存在しない場合
			var transitionPanel = panel.GetComponent<TransitionPanel> ();
			// A panel without a TransitionPanel is still activated but is not updated. When the
			// count is zero, success fires right away.
			if (transitionPanel == null) {
				// 次に進む
				continue;
			}
			// 更新処理
			transitionPanel.UpdatePanel (delegate {
				// 更新した数を増やす
				callbackCount++;
				// 更新した数がそろったら
				if (callbackCount >= panelCount) {
					// 成功通知
					succeeded.Invoke ();
				}
			}, delegate {
				// 失敗
				failed.Invoke ();
			}, obj);
		}
		#endregion
	}

	/// <summary>
	/// 単一のパネルを更新
	/// </summary>
	/// <param name="panel">Panel.</param>
	/// <param name="succeeded">Succeeded.</param>
	/// <param name="failed">Failed.</param>
	public void UpdatePanel(GameObject panel, Action succeeded, Action failed, GameObject obj){
		// パネルリストをクリア
		panelList.Clear ();
		// 単一のパネルをリストに加える
		panelList.Add (panel);
		// 全パネル更新処理
		this.UpdatePanels (panelList, succeeded, failed, obj);
	}

	/// <summary>
	/// This mirrors UpdatePanels but calls UpdateCommonPanel and passes popupNum on. A single
	/// failure calls failed, but success can still fire later if the other panels finish.
	/// </summary>
	public void UpdateCommonPanels(List<GameObject> panelList, Action succeeded, Action failed, GameObject obj, int popupNum)
	{
		#region 更新可能なパネルの数を計算
		// 更新可能なパネルの数
		int panelCount = 0;
		// リストの数だけ回す
		for (int i = 0; i < panelList.Count; i++) {
			// パネルの取り出し
			var panel = panelList [i];
			// パネルが存在しない場合
			if (panel == null) {
				// 次に進む
				continue;
			}
			// TransitionPanelが存在しない場合
			var transitionPanel = panel.GetComponent<TransitionPanel> ();
			// The count must match the panels that will call back, or the success check never
			// fires.
			if (transitionPanel == null) {
				// 次に進む
				continue;
			}
			// カウントを増やす
			panelCount++;
		}
		// もし更新可能なパネルが無い場合は終了
		if (panelCount == 0) {
			// 成功通知
			succeeded ();
			// 終了
			return;
		}
		#endregion

		#region 更新していく
		// 更新した数
		int callbackCount = 0;
		// リストの数だけ回す
		for (int i = 0; i < panelList.Count; i++) {
			// パネルの取り出し
			var panel = panelList [i];
			// パネルが存在しない場合
			if (panel == null) {
				// 次に進む
				continue;
			}
			// パネルの表示
			panel.SetActive (true);
			// TransitionPanelが存在しない場合
			var transitionPanel = panel.GetComponent<TransitionPanel> ();
			// Activation happens before the update, so panels can change their active children
			// during the update.
			if (transitionPanel == null) {
				// 次に進む
				continue;
			}
			// 更新処理
			transitionPanel.UpdateCommonPanel (delegate {
				// 更新した数を増やす
				callbackCount++;
				// 更新した数がそろったら
				if (callbackCount >= panelCount) {
					// 成功通知
					succeeded.Invoke ();
				}
			}, delegate {
				// 失敗
				failed.Invoke ();
			}, obj, popupNum);
		}
		#endregion
	}

	/// <summary>
	/// 単一の共通ポップアップを更新
	/// </summary>
	/// <param name="panel">Panel.</param>
	/// <param name="succeeded">Succeeded.</param>
	/// <param name="failed">Failed.</param>
	public void UpdateCommonPanel(GameObject panel, Action succeeded, Action failed, GameObject obj, int popupNum)
	{
		// パネルリストをクリア
		panelList.Clear ();
		// 単一のパネルをリストに加える
		panelList.Add (panel);
		// 全パネル更新処理
		this.UpdateCommonPanels (panelList, succeeded, failed, obj, popupNum);
	}
}
