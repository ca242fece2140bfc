/*
 * Panel that opens the TransactionsLawPath page in a web view when it starts. Awake adds a
 * WebViewController if none was assigned, so Start always has one to call.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特定商取引法用WebView制御クラス
/// </summary>
public class TransWebPopup : TransitionPanel
{
    // ================= 変数 =================
    [SerializeField] private TransitionButton closeButton = null;
    [SerializeField] private WebViewController webViewController = null;

    private void Awake()
    {
        if (this.webViewController == null)
        {
            this.webViewController = this.gameObject.AddComponent<WebViewController>();
        }
    }

    // Use this for initialization
    void Start ()
    {
        this.webViewController.WebViewOpen(this.gameObject, ConstantValue.WebUrl.TransactionsLawPath, 200, 100, 50, 50, null);
	}
}
