/*
 * Shows the credits page in a web view added to this panel at start. The back button is shown only
 * while the web view reports history to go back to, checked whenever WebViewOpen invokes the
 * loadComp callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreditPopup : TransitionPanel
{
	// 固有メンバ変数
	[SerializeField] private GameObject BackButton;
	private WebViewController webViewController;

	// -------------------------------------------------------------------

	/// <summary>
	/// 初期値処理
	/// </summary>
	private void Start()
	{
		Debug.Log("InformationPopup::GetQuestProgressSucceeded()");
		webViewController = base.gameObject.AddComponent<WebViewController>();
		webViewController.WebViewOpen(base.gameObject,ConstantValue.WebUrl.CreditPath,250,138,84,84,loadComp);

		// Hidden until the first loadComp call reports that the web view can go back.
		BackButton.SetActive(false);
	}

	/// <summary>
	/// スクシ―ンロード処理
	/// </summary>
	private void loadComp()
	{
		BackButton.SetActive(webViewController.webView.CanGoBack());

	}

	/// <summary>
	/// 1ページ戻る
	/// </summary>
	public void BackWebView()
	{
		webViewController.webView.GoBack();
	}

}
