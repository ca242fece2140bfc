using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 自動で大きさが変更されるポップアップ
/// </summary>
public class AutoScalePopup : TransitionPanel
{
	// ウィンドウ
	[SerializeField]
	private RectTransform window;
	// テキスト
	[SerializeField]
	private Text mainText;
	// OKボタン
	[SerializeField]
	private Button okButton;
	/// <summary>
	/// Label text for the OK button; left unchanged when this field is not assigned.
	/// </summary>
	[SerializeField]
	private Text okButtonText;
	// NGボタン
	[SerializeField]
	private Button ngButton;
	/// <summary>
	/// Label text for the NG button; left unchanged when this field is not assigned.
	/// </summary>
	[SerializeField]
	private Text ngButtonText;
	// 現在の行数
	private int currentLineNum;
	// 最大のウィンドウの高さ
	[SerializeField]
	private float maxWindowHeight = 1680f;
	// デフォルトの行数
	[SerializeField]
	private int defaultLineNum = 4;
	// デフォルトのウィンドウの高さ
	private float defaultWindowHeight = -1f;

	/// <summary>
	/// Resets the line count to the default before resizing, so the height change is measured
	/// against a window laid out for defaultLineNum lines. With a default of 4, a 6-line message at
	/// font size 40 adds 80 to the current height.
	/// </summary>
	protected override void PanelUpdate (Action succeeded, Action failed, GameObject obj)
	{
		// 行数の初期化
		currentLineNum = defaultLineNum;
		if (defaultWindowHeight < 0f) {
			defaultWindowHeight = window.sizeDelta.y;
		}
		window.sizeDelta = new Vector2 (window.sizeDelta.x, defaultWindowHeight);

		// ポップアップのウィンドウの更新
		UpdatePopupWindow (obj);

		// ウィンドウの大きさ変更
		ChangeWindoSize ();

		// 遷移完了
		succeeded ();
	}

	/// <summary>
	/// Runs after the failure callback has been forwarded. It only logs here.
	/// </summary>
	protected override void ErrorHandling ()
	{
		Debug.Log ("遷移失敗");
	}

	/// <summary>
	/// ポップアップのウィンドウを更新
	/// </summary>
	private void UpdatePopupWindow(GameObject obj){
		// ポップアップ
		var popup = obj.GetComponent<GeneralPopup> ();
		// Each text field is optional. Null fields are skipped, but the GeneralPopup component on
		// obj is assumed to exist.
		if (mainText != null) {
			// メインテキストの変更
			mainText.text = popup.MainText;
		}
		// The OK label comes from the popup description when the field is assigned.
		if (okButtonText != null) {
			// OKボタンのテキストの変更
			okButtonText.text = popup.OkButtonText;
		}
		// The NG label comes from the popup description when the field is assigned.
		if (ngButtonText != null) {
			// NGボタンのテキストの変更
			ngButtonText.text = popup.NgButtonText;
		}
		okButton.onClick.RemoveAllListeners ();
		ngButton.onClick.RemoveAllListeners ();
		// OKボタンが指定されていれば
		if (popup.OnOkButton != null) {
			// OKボタンをもとから指定されたものにする
			okButton.onClick.AddListener (delegate
			{
				// The listener reads popup.OnOkButton at click time, so it calls whatever value is
				// set then. Earlier listeners are removed each time this method runs.
				popup.OnOkButton.Invoke ();
			});
		}
		// NGボタンが指定されていれば
		if (popup.OnNgButton != null) {
			// NGボタンをもとから指定されたものにする
			ngButton.onClick.AddListener (delegate
			{
				// The guard above tests OnNgButton. This delegate calls OnNgButton when clicked.
				popup.OnNgButton.Invoke ();
			});
		}
	}

	/// <summary>
	/// ウィンドウの大きさを変更
	/// </summary>
	private void ChangeWindoSize() {
		// 行数の計算
		int lineNum = mainText.text.Split('\n').Length;

		// 現在の行数とくらべて
		int diffLineNum = lineNum - currentLineNum;

		// フォントの大きさの取得
		int fontSize = mainText.fontSize;

		// ウィンドウの高さの変更
		float windowHeight = window.sizeDelta.y + (fontSize * diffLineNum);
		// 最大の高さを超えたとき
		if (windowHeight > maxWindowHeight) {
			// 最大の高さに設定
			windowHeight = maxWindowHeight;
		}
		// ウィンドウの高さ変更
		window.sizeDelta = new Vector2 (window.sizeDelta.x, windowHeight);

		// 行数を更新
		currentLineNum = lineNum;
	}
}
