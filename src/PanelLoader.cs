using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Instantiates panels through ResourceManager and keeps their bundles alive until the panels are
/// deleted.
/// </summary>
public class PanelLoader
{
	/// <summary>
	/// This list is reused on every LoadPanels call, and that call returns the same instance. A
	/// caller that keeps the result sees it cleared and refilled by the next call.
	/// </summary>
	private List<GameObject> panelList = new List<GameObject> ();

	/// <summary>
	/// パネルの複数ロード
	/// </summary>
	/// <returns>The panels.</returns>
	public List<GameObject> LoadPanels (List<string> pathList, Transform parentPanel, Transform subParentPanel, int siblingIndex)
	{
		// リストの初期化
		panelList.Clear ();
		// リスト分ロードする
		for (int i = 0; i < pathList.Count; i++) {
			// パスの取り出し
			string path = pathList [i];
			// ロード
			panelList.Add (LoadPanel (path, parentPanel, subParentPanel, siblingIndex));
		}
		// 返却用のパネルを返す
		return panelList;
	}

	/// <summary>
	/// Does the same as LoadPanel; the buttonPath argument is not read. The sibling index sets the
	/// draw order within the chosen parent.
	/// </summary>
	public GameObject LoadCommonPanel(string popupPath,string buttonPath, Transform parentPanel, Transform subParentPanel, int siblingIndex)
	{
		// パスから名前を取り出す
		string name = GetNameFromPath (popupPath);
		// 名前が空文字以下なら
		if (name == string.Empty) {
			// 終了
			return null;
		}
		// ポップアップprefab取得
		GameObject panel = ResourceManager.Instance.GetPrefab (popupPath);

        // ロードしたパネルのbundleキープ開始
        ResourceManager.Instance.StartKeepBundle(panel.name);
		// 描画レイヤーがUIのとき
		if (panel.layer == LayerMask.NameToLayer("UI")) {
			// パネルの親をパネルルートにセット
			panel.transform.SetParent (parentPanel, false);
		} else {
			// パネルの親をサブパネルルートにセット
			panel.transform.SetParent (subParentPanel, false);
		}
        // 名前を変更
        panel.name = name;

		// parentPanelの中で一番下層に描画されるようにしておく
		panel.transform.SetSiblingIndex (siblingIndex);

		// ロードしたパネルを返却する
		return panel;
	}

	/// <summary>
	/// パネルのロード
	/// </summary>
	/// <returns>The panel.</returns>
	public GameObject LoadPanel (string path, Transform parentPanel, Transform subParentPanel, int siblingIndex)
	{
		// パスから名前を取り出す
		string name = GetNameFromPath (path);
		// 名前が空文字以下なら
		if (name == string.Empty) {
			// 終了
			return null;
		}
		// パスからロードする
		GameObject panel = ResourceManager.Instance.GetPrefab (path);

        // ロードしたパネルのbundleキープ開始
        ResourceManager.Instance.StartKeepBundle(panel.name);
		// 描画レイヤーがUIのとき
		if (panel.layer == LayerMask.NameToLayer("UI")) {
			// パネルの親をパネルルートにセット
			panel.transform.SetParent (parentPanel, false);
		} else {
			// パネルの親をサブパネルルートにセット
			panel.transform.SetParent (subParentPanel, false);
		}
        // 名前を変更
        panel.name = name;

		// parentPanelの中で一番下層に描画されるようにしておく
		panel.transform.SetSiblingIndex (siblingIndex);

		// ロードしたパネルを返却する
		return panel;
	}

	/// <summary>
	/// パネルの削除
	/// </summary>
	/// <param name="objList">Object list.</param>
	public void DeletePanels(List<GameObject> objList){
		// 引数リストがnull または 空のとき
		if (objList == null || objList.Count == 0) {
			// 終了
			return;
		}
		// 引数リストの数だけまわす
		for (int i = 0; i < objList.Count; i++) {
			// パネルの取り出し
			var obj = objList [i];
			// パネルが存在するとき
			if (obj != null) {
				// ロードしたパネルのbundleキープ解除
				ResourceManager.Instance.ReleaseKeepBundle (obj.name);
				// パネルの破棄
				GameObject.Destroy (obj);
			}
		}
		// 未使用のアセットのアンロード
		ResourceManager.Instance.StartCoroutine (UnloadUnusedAssets ());
	}

	/// <summary>
	/// 指定したパネルが存在するか
	/// </summary>
	/// <returns>見つかったパネル。存在しない場合はnull</returns>
	public GameObject CheckExist(List<GameObject> objList, string path){
		// 引数リストがnull または 空のとき
		if (objList == null || objList.Count == 0) {
			// 終了
			return null;
		}
		// パスから名前を取り出す
		string name = GetNameFromPath (path);
		// 引数リストの数だけまわす
		for (int i = 0; i < objList.Count; i++) {
			// パネルの取り出し
			var obj = objList [i];
			// 名前が一致するとき
			if (null != obj && obj.name == name) {
				// 真
				return obj;
			}
		}
		// 偽
		return null;
	}

	/// <summary>
	/// 最後のスラッシュ以降の文字が名前。
	/// 全てのパスにユニークな文字列をつけてあるため、名前被りはない。
	/// </summary>
	/// <returns>The name from path.</returns>
	/// <param name="path">Path.</param>
	private string GetNameFromPath(string path){
		// The text after the last '/' is the name. "a/b/Foo" gives "Foo", and a path ending in '/'
		// gives an empty name, which makes the callers return null.
		string[] array = path.Split ('/');
		// Loaded panels are renamed to this name. CheckExist and ReleaseKeepBundle depend on that
		// name matching.
		return array [array.Length - 1];
	}

	/// <summary>
	/// 未使用のアセットのアンロードをする
	/// </summary>
	/// <returns>The unused assets.</returns>
	private IEnumerator UnloadUnusedAssets()
	{
		// Waits a frame so the Destroy calls finish before garbage collection and asset unloading.
		yield return null;
		System.GC.Collect();
		yield return null;
		Resources.UnloadUnusedAssets();
	}
}
