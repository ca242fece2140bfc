/*
 * Title-screen terms popup. It shows the terms in a web view and moves itself to the last sibling
 * every frame so it draws above its siblings. The consent button is enabled only while the check
 * is on. Start sets checkFlg to false, so consent stays disabled until the first click.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 利用規約Webポップアップ
/// </summary>
public class TitleTermsWebPopup : TransitionPanel {

	// チェックボタン
	[SerializeField] GameObject checkButton;
	[SerializeField] GameObject consentButton;
	// WebView
	[SerializeField] private WebViewController webViewController;
	// チェック状態確認フラグ
	private bool checkFlg;
    
    void Awake()
	{
		if (webViewController == null)
		{
			webViewController = base.gameObject.AddComponent<WebViewController>();
		}
	}
	void Update()
	{
		// In uGUI later siblings draw over earlier ones, so repeating this every frame keeps the
		// popup on top even if other panels are added.
		base.transform.SetAsLastSibling();
	}	

	// 初期化
	void Start()
	{
		webViewController.WebViewOpen(base.gameObject,ConstantValue.WebUrl.TermsPath,200,400,50,50, null);
		checkFlg = false;
		setShowCheck();
	}
	
	/// <summary>
	/// WebView閉じるボタン
	/// </summary>
	public void closeWebView(){
		webViewController.WebViewClose(base.gameObject);
	}

	/// <summary>
	/// チェックボタン押すと動く
	/// </summary>
	public void clickCheckBtn(){
		// Each click flips the flag, then refreshes the check mark and the consent button.
		checkFlg = (checkFlg)? false : true;
		setShowCheck();
	}

	/// <summary>
	/// チェック状態に応じて、動作を変える
	/// </summary>
	private void setShowCheck(){

		// Requires a child named CheckOn under the check button.
		checkButton.transform.Find("CheckOn").gameObject.SetActive(checkFlg);
		consentButton.GetComponent<Button>().interactable = (checkFlg)? true : false;
	}

}
