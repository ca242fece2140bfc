using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// ダウンロードに使用するリストを取得し、キャッシュ済みデータの取得を行う
public class LoadCacheDisp : TransitionPanel
{
	// ダウンロード管理用のマネージャー
	private DownloadManager downloadManager;

	// ローディングパネル制御用
	private LoadingPanelController loadingPanelController;

	// 必要なリソースがキャッシュにある場合
	private Action succeeded;

	// 必要なリソースがキャッシュにない場合や何らかのエラーが発生
	private Action failed;

	[SerializeField] private GameObject fadeObject;
	[SerializeField] private SceneFade toMainSceneTransition;
	[SerializeField] private TransitionButton toDownloadTransition;
	[SerializeField] private TransitionButton failedTransition;

	// サーバーリクエストに入れるプラットフォーム文字列
	private const string PLATFORM_ANDROID = "1";
	private const string PLATFORM_IOS = "2";

	void Awake()
	{
		// アプリ使用中にスリープしないように設定
		Screen.sleepTimeout = SleepTimeout.NeverSleep;					// スリープしない

	}

	protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
	{
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		downloadManager = GameObject.FindWithTag("DownloadManager").GetComponent<DownloadManager>();

		// コネクション中なのでコネクションアイコンとバックグラウンドを表示する
		loadingPanelController.EnableLoadingIconAndBackground();

		this.succeeded = succeeded;
		this.failed = failed;

		// Androidは"1"、iOSは"2"をサーバーリクエストに入れて情報を取得する
		string platformCategory = PLATFORM_ANDROID;			// default Android
#if UNITY_IOS
		platformCategory = PLATFORM_IOS;					// iOS
#else
		platformCategory = PLATFORM_ANDROID;				// Android
#endif
		
		
		string appVersion = AppVersionManager.GetVersion();			//アプリケーションバージョンを取得して
		// Drops the last dotted part, e.g. "1.2.3" becomes "1.2". The version must contain a dot,
		// or Substring throws.
		appVersion = appVersion.Substring( 0, appVersion.LastIndexOf( '.' ) );

		// サーバー負荷対策として指定する
		string requestUrl = string.Format("asset/bundles/all?pt={0}&version={1}", platformCategory, appVersion);	// この文字列をサーバーに送ってアセットバンドルの情報を返してもらう

		// DownloadManager.OnConnectSucceeded is handed over so the response fills its bundle list,
		// which LoadCache later reads.
		SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(requestUrl,									// ネットワークに接続して
				SuccessGetAssetBundleData,							// 接続に成功したら、アセットバンドルの情報取得
				FailedConnection,									// 失敗したらコールバック
				downloadManager.OnConnectSucceeded,
				true,
				false
			);

	}

	private void SuccessGetAssetBundleData()
	{
		// アセットバンドル情報のDL待機
		// ここからすぐには次のモードへはいけない。
		// 一度元のpanelに戻りAction登録を行う必要がある。
		succeeded();

		// 次のトランジションが開始する前に終了してしまう可能性があるため
		StartCoroutine(LoadCache());
	}

	/// <summary>
	/// Any transition started by succeeded() must finish before the cache check runs.
	/// </summary>
	private IEnumerator LoadCache()
	{
		// 遷移中なら待機
		while(SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning)
		{
			yield return null;
		}

		// キャッシュ済みデータの取得
		yield return StartCoroutine(downloadManager.StartLoadCache());

		// ローディング中のアイコンとバックグランドは非表示にする
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// 必要なリソースがキャッシュにあるかどうかで遷移先を変更
		bool needDownload = downloadManager.CheckNeedDownload();
		if(!needDownload)
		{
			// Sleep is restored only on the direct path to the main scene. The download path keeps
			// the screen awake.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;					// システム設定

			// 必要なリソースがキャッシュに全てあった場合、そのままメインに遷移する
			toMainSceneTransition.SceneLoadWithFadeOut();
		}
		else
		{
			// 必要なリソースがキャッシュに無かった場合
			StartCoroutine(StartDispFadeOut(toDownloadTransition));
		}
	}

	private void FailedConnection(string err)
	{
		// エラー分岐できるように取得できたエラーコードを出力する
		Debug.Log("LoadCacheDisp::FailedConnection() error code=" + err);

		// ローディング中のアイコンとバックグランドは非表示にする
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// failed() may start a transition, so the error popup waits for it to finish.
		failed();


		StartCoroutine(ShowErrorPopup());// エラーメッセージ
	}

	private IEnumerator ShowErrorPopup()
	{
		// トランジション中なら待機
		while(SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning)
		{
			yield return null;
		}

		failedTransition.DoTransition();
	}

	private IEnumerator StartDispFadeOut(TransitionButton button)
	{
		// ブラックアウト
		Color workColor = fadeObject.GetComponent<Image>().color;
		while(1f > workColor.a)
		{
			// Raises alpha by 0.02 per frame from its current value, so a start of 0 reaches 1
			// after about 50 frames.
			workColor.a += 0.02f;// 最終 約50フレーム
			fadeObject.GetComponent<Image>().color = workColor;
			yield return null;
		}

		// 次のTransitionを開始してからパネルをDestroy
		button.DoTransition();
		// The next transition is started first, because destroying this object also stops this
		// coroutine.
		Destroy(this.gameObject);
	}
}
