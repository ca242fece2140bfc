/*
 * Shows an information page in a web view, with a back button that is visible only while the page
 * can go back. Closing shuts the web view and picks the transition by whether an object tagged
 * Header exists.
 */
using UnityEngine;

public class InformationPopup : TransitionPanel
{
  // 遷移ボタン.
  [SerializeField]
  private TransitionButton closeButton;  // 閉じる【お知らせ. 形状.ヘッダー付帯】.
  [SerializeField]
  private TransitionButton homeTransitionButton;  // 閉じる【お知らせ. 形状.唯一のGameObject】.

  // 付帯スクリプト.
  [SerializeField]
  private WebViewController webViewController;
  // その他.
  [SerializeField]
  private GameObject BackButton;

  private GameObject header;  // ヘッダー格納欄.

  // 初期処理.
  private void Start()
  {
    // Replaces any inspector-assigned WebViewController with a newly added component before it
    // opens the view.
    Debug.Log("InformationPopup::Start()");

    // WebViewController生成.
    this.webViewController = gameObject.AddComponent<WebViewController>();

    // WebView生成.
    this.webViewController.WebViewOpen(this.gameObject, ConstantValue.WebUrl.InfoPath, 204, 92, 64, 64, loadComp);

    // 最初は非アクティブ
    BackButton.SetActive(false);
  }

  // 全て読み込んだ後に実施.
  private void loadComp()
  {
    // Runs as the completion callback given to WebViewOpen, so the back button shows the web
    // view's history state at that point.
    BackButton.SetActive(webViewController.webView.CanGoBack());
  }

  // WebView 戻る.
  public void BackWebView()
  {
    webViewController.webView.GoBack();
  }

  // WebView 閉じる.
  public void OnClickCloseButton()
  {
    // ヘッダーオブジェクトの取得.
    this.header = null;
    this.header = GameObject.FindWithTag("Header");

    //WebViewの終了.
    this.webViewController.WebViewClose(this.gameObject);

    // ヘッダー付帯と判定されればcloseButtonで遷移.
    if (null != this.header)
    {
      this.closeButton.DoTransition();
    }
    // ヘッダーが無ければhomeTransitionButtonで遷移.
    else
    {
      this.homeTransitionButton.DoTransition();
    }
  }
}
