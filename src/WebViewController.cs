/*
 * Opens a UniWebView-based page on a given object inside insets scaled from a 1080x1920 layout,
 * and shows a loading spinner while it loads. The public WebViewOpen scales the insets, stores the
 * callback and hands GameManager.WebViewURL plus the path to the private overload, which attaches
 * a DrataniaWebView and subscribes its load and inset events. OnLoadComplete shows the view and
 * runs the callback on success. InsetsForScreenOreitation supplies the stored insets, and
 * WebViewClose removes the component and hides the spinner.
 */
using System;
using UnityEngine;

/*
 * WebView は現在Emumulator上では操作が出来ないため実機で確認する必要がある
 */
public class WebViewController : MonoBehaviour
{
    /// <summary>開いたウェブビューのID</summary>
	public DrataniaWebView webView;

    /// <summary>Loading画像</summary>
    private GameObject loadingAnime = null;

    /// <summary>Loading画像の場所</summary>
    private const string loadingAnimePath = "SamplePanels/Main/LoadingPanel/UILoadingPanel";

    private Action callBack;

    /// <summary>
    /// WEBページが表示完了しているか
    /// </summary>
    private bool isLoaded = false;
    public bool IsLoaded
    {
        get
        {
            return isLoaded;
        }
    }

    /// <summary>Y軸上側の範囲</summary>
    private int top = 100;
    /// <summary>Y軸下側の範囲</summary>
    private int bottom = 100;
    /// <summary>X軸左側の範囲</summary>
    private int left = 100;
    /// <summary>X軸右側の範囲</summary>
    private int right = 100;

    /// <summary>
    /// Only the spinner instance is created here; each open reuses it, and WebViewClose only
    /// hides it.
    /// </summary>
    void Awake()
    {
        isLoaded = false;

        //Loading画像の作成
        loadingAnime = Instantiate(Resources.Load<GameObject>(loadingAnimePath));
        SpriteRenderer sr = loadingAnime.transform.GetComponent<SpriteRenderer>();
        if (null != sr)
        {
            sr.color = Color.black;
            sr.sortingOrder = 1;
        }
        loadingAnime.transform.localScale = new Vector3(96.0f, 96.0f, 1.0f);
        loadingAnime.transform.SetParent(this.transform, false);
        // The spinner starts hidden, and WebViewOpen shows it.
        loadingAnime.SetActive(false);
    }
    /// <summary>
    /// WebViewを開く
    /// </summary>
    /// <param name="setObject">webviewを表示するモデル</param>
    /// <param name="path">URL</param>
    /// <param name="aTop">上側の範囲</param>
    /// <param name="aBottom">下側の範囲</param>
    /// <param name="aLeft">左側の範囲</param>
    /// <param name="aRight">右側の範囲</param>
    public void WebViewOpen(GameObject setObject, string path, int aTop, int aBottom, int aLeft, int aRight, Action act = null)
    {
        Debug.Log("ScreenSize0001: " + Screen.width + "x" + Screen.height);
        Debug.Log("ScreenSize0002: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
        Debug.Log("ScreenSize0003: " + UniWebViewHelper.screenWidth + "x" + UniWebViewHelper.screenHeight);

        float addPoint = 0.0f;

        //アスペクト比の独自
        float aspectScaleX = Screen.width / 1080.0f;
        float aspectScaleY = Screen.height / 1920.0f;

    	// The casts drop fractions, and the results take effect when UniWebView asks
    	// InsetsForScreenOreitation for insets.
    	top = (int)(aTop * aspectScaleY);
    	bottom = (int)(aBottom * aspectScaleY);

    	//XのScaleはアスペクト比を変更して、Y軸の比率に合わせる動的比率にする
    	//XはY軸に合わせる・weibviewに渡される数値にも比率を正しく合わせる
    	//上記をしなかった場合、幅が規定値以外の場合、四角形と判定されWebview表示が止まったり、webview表示がずれてしまう
    	//WebViewの仕様上正方形にして表示する
    	right = (int)(aRight * aspectScaleX + addPoint);
    	left = (int)(aLeft * aspectScaleX + addPoint);

        loadingAnime.SetActive(true);
        Debug.Log("addPoint: " + addPoint);

        // Only the latest callback is kept, and it runs once a page loads successfully.
        callBack = act;

        WebViewOpen(setObject, SingletonMonoBehaviour<GameManager>.Instance.WebViewURL + path);
    }

    /// <summary>
    /// WEB Viewではピクセルを
    /// 変換して渡してやるとバグ修正にならないことが判明したためピクセル解析をログに残しています
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public int convertSize(int num)
    {
        Debug.Log("ScreenSize0001: " + Screen.width + "x" + Screen.height);
        Debug.Log("ScreenSize0002: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);

        return num;
    }

    /// <summary>
    /// WEB画面表示
    /// </summary>
    private void WebViewOpen(GameObject setObject, string webURL)

    {
        // The component is added only if it is missing, so reopening on the same object reuses the
        // existing view.
        if (!setObject.gameObject.GetComponent<DrataniaWebView>())
        {
            setObject.gameObject.AddComponent<DrataniaWebView>();
        }
        webView = setObject.gameObject.GetComponent<DrataniaWebView>();
        webView.url = webURL;
        webView.backButtonEnable = false;

        webView.OnLoadComplete += OnLoadComplete;
        webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
        webView.Load();
    }
    /// <summary>
    /// WEB 画面閉じる
    /// </summary>
    public void WebViewClose(GameObject removeObject)
    {
        // Closing hides the spinner too.
        if (removeObject.gameObject.GetComponent<DrataniaWebView>())
        {
            Destroy(removeObject.gameObject.GetComponent<DrataniaWebView>());
        }

        if (loadingAnime != null)
        {
            loadingAnime.SetActive(false);
        }
    }
    /// <summary>
    /// WEB ロード
    /// </summary>
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            if (callBack != null)
            {
                callBack();
            }

            isLoaded = true;
        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
        }

        // The spinner is hidden whether the load succeeded or failed, and on failure the view is
        // not shown.
        loadingAnime.SetActive(false);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        { // When paused.
            // Hides the native view while the app is paused and shows it again on resume, using
            // the view last set by WebViewOpen.
            webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        }
        else
        { //When the game is shown again.
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        }
    }

    private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // UniWebViewEdgeInsets takes top, left, bottom and right in that order, which differs from
        // the parameter order of WebViewOpen.
        return new UniWebViewEdgeInsets(top, left, bottom, right);
    }
}
