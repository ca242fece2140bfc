/*
 * Opens the terms page in a web view on this panel at Start, using the serialized
 * WebViewController or one added in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 利用規約Webポップアップ
/// </summary>
public class TermsWebPopup : TransitionPanel {

	// 閉じるボタン
	[SerializeField] TransitionButton closeButton;

	// WebView
	[SerializeField] private WebViewController webViewController;
    
    void Awake()
	{
		// Awake runs before Start, so a controller exists by the time Start opens the view.
		if (webViewController == null)
		{
			webViewController = base.gameObject.AddComponent<WebViewController>();
		}
	}

	// 初期化
	void Start()
	{
		webViewController.WebViewOpen(base.gameObject,ConstantValue.WebUrl.TermsPath,200,100,50,50, null);
	}
}
