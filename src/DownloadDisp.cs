/*
 * A transition panel that loads tips and then downloads data while showing progress. PanelUpdate
 * finds the loading panel and DownloadManager by tag, registers the error and finish callbacks,
 * and requests tips; tip success runs the panel's succeeded callback and fades in. OnStartDownload
 * either starts all downloads and a per-frame monitor coroutine that resizes the gauge, or goes
 * straight to completion. Completion stops the monitor, draws the final progress, and loads the
 * next scene with a fade a second later. Errors stop the tips and monitor and show the failure
 * popup after any running transition ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DownloadDisp : TransitionPanel {

    /// <summary> 進捗状況を表示するバー </summary>
    [SerializeField]
    private Image downloadGauge = null;

    /// <summary> 進捗状況を%で表示するテキスト </summary>
    [SerializeField]
    private Text percentageDisp = null;

    /// <summary> ダウンロード処理を行うダウンロードマネージャー </summary>
    private DownloadManager downloadManager = null;

    private LoadingPanelController loadingPanelController = null;

    private RectTransform downloadGaugeRect = null;

    /// <summary>
    /// Full gauge width, read in Start before the gauge is shrunk to zero; progress widths are
    /// scaled from it.
    /// </summary>
    private float gaugeLength;

    private Action succeeded = null;

    private Action failed = null;

    [SerializeField]
    private SceneFade successTransition = null;

    [SerializeField]
    private TransitionButton failedTransition = null;

    /// <summary>
    /// Created once in Awake so StartCoroutine and StopCoroutine act on the same enumerator
    /// instance.
    /// </summary>
    private System.Collections.IEnumerator downloadMonitor = null;

    private TipsDisp tipsDisp = null;

    private void Awake()
    {
        // Keeps the screen awake while this panel exists; OnDestroy restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        downloadMonitor = DownloadMonitor();
    }

    private void OnDestroy()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
    {
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        downloadManager = GameObject.FindWithTag("DownloadManager").GetComponent<DownloadManager>();

        // The loading icon stays up until the tips request succeeds or fails.
        loadingPanelController.EnableLoadingIconAndBackground();

        downloadManager.SetErrorCallBack(ErrorDownload);
        downloadManager.SetFinishedCallBack(this.ReceiveDonwloadComplete);
        this.succeeded = succeeded;
        this.failed = failed;

        //tipsの表示
        tipsDisp = this.GetComponent<TipsDisp>();
        //成功するまで連続で問い合わせ
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet("tips/all/",
                                                                                   SuccessGetTipsInfoData,
                                                                                   FailedConnection,
                                                                                   tipsDisp.OnConnectScceeded,
                                                                                   true,
                                                                                   false);
    }

    // Use this for initialization
    void Start () {

        downloadGaugeRect = downloadGauge.GetComponent<RectTransform>();

        var sizeDelta = downloadGaugeRect.sizeDelta;
        gaugeLength = sizeDelta.x;
        sizeDelta.x = 0;
        downloadGaugeRect.sizeDelta = sizeDelta;

        percentageDisp.text = "0.0";
	}

    //tipsの取得に成功
    private void SuccessGetTipsInfoData()
    {
        succeeded();
        FadeManager.Instance.StartFadeIn(0.5f);
        loadingPanelController.DisableLoadingIconAndBackground(false);
    }


    private void FailedConnection(string err)
    {
        Debug.Log("DownloadDisp::FailedConnection() error code=" + err);
        loadingPanelController.DisableLoadingIconAndBackground(false);
        failed();
        // Runs the panel's failed callback first, then stops tips and the monitor and queues the
        // error popup.
        ErrorDownload();
    }

    //エラー表示
    public void ErrorDownload()
    {
        tipsDisp.StopTipsDisp();
        if (this.downloadMonitor != null)
        {
            StopCoroutine(this.downloadMonitor);
        }

        StartCoroutine(ShowErrorPopup());
    }

    private IEnumerator ShowErrorPopup()
    {
        // Waits frame by frame until no transition is running, so the popup transition does not
        // start in the middle of another.
        while (SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning)
        {
            yield return null;
        }

        failedTransition.DoTransition();
        yield break;
    }

    /// <summary>
    /// ダウンロードを開始する処理。
    /// </summary>
    public void OnStartDownload()
    {
        tipsDisp.StartTipsDisp();
        // When nothing needs downloading, completion runs immediately without starting the
        // monitor.
        if (downloadManager.CheckNeedDownload())
        {
            downloadManager.StartAllDownload();
            StartCoroutine(downloadMonitor);
        }
        else
        {
            ReceiveDonwloadComplete();
        }
    }

    /// <summary>
    /// ダウンロードの進捗状況を毎フレーム取得するコルーチン
    /// </summary>
    private IEnumerator DownloadMonitor()
    {
        var rate = 0.0f;

        // Ends once the reported progress reaches 100; until then it runs each frame unless
        // stopped.
        while (100.0f > rate)
        {
            rate = UpdateDownloadMonitor();

            yield return null;
        }
    }


    /// <summary>
    /// ダウンロード進捗確認メソッド、ダウンロードの進捗状況で更新する、
    /// </summary>
    private float UpdateDownloadMonitor()
    {
        float rate = downloadManager.GetDownloadedProgress();
        // 現在の進捗状況を何%かという表示に整形
        percentageDisp.text = rate.ToString("0.0");
        // バーを画面外から持ってくるイメージ
        var sizeDelta = downloadGaugeRect.sizeDelta;
        // Width scales linearly with the percentage, e.g. a 600-unit gauge at rate 25 gives 600 /
        // 100 * 25 = 150.
        sizeDelta.x = gaugeLength / 100 * rate;
        downloadGaugeRect.sizeDelta = sizeDelta;
        return rate;
    }

    /// <summary>
    /// ダウンロード完了処理
    /// </summary>
    public void ReceiveDonwloadComplete()
    {
        // Stops the per-frame monitor, then one final update so the gauge and text show the last
        // reported progress.
        StopCoroutine(downloadMonitor);
        UpdateDownloadMonitor();
        // Calls DownloadFinished by name after a one-second delay, so renaming that method breaks
        // this call.
        this.Invoke("DownloadFinished", 1);
    }

    public void DownloadFinished()
    {
        successTransition.SceneLoadWithFadeOut();
    }
}
