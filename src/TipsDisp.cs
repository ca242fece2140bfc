/*
 * Shows a rotating set of tip cards on a loading screen, each with a title, a text, a voice-cast
 * name and an image. OnConnectScceeded fills tipsData from a response dictionary, and
 * StartTipsDisp must come after it: it picks the saved start index, shows that card and starts an
 * auto-advance coroutine. Flicks and the next and previous handlers move the index with
 * wrap-around, save the following index to ClientPrefs and redraw the card. Each card's image is
 * polled from ResourceManager, with a download requested between tries, until the image appears or
 * the card changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// TIPS情報の表示処理
/// ロード画面での処理からはずして独立
/// </summary>
/// <remarks>要素の名称が10人用になっていますが、TIPSの件数に応じてテーブルの数が増減するため、入力値をそのまま表示します。</remarks>
public class TipsDisp : InputTouchBase
{
    // タッチ判定に使う移動ピクセル数の閾値
    const float FLICK_THRESHOLD = 100.0f;

    /// <summary>
    /// orderNo is stored but not used for sorting; cards show in the order they were received.
    /// </summary>
    struct TipsData
    {
        public string title;
        public string tips;
        public string image;
        public int orderNo;
        public string cvName;
    }

    TipsData[] tipsData;                                // TIPSデータ格納配列

    [SerializeField] Image characterImage;              // キャラクター画像
    [SerializeField] Text characterName;                // キャラクター名
    [SerializeField] Text characterDescription;         // TIPS説明
    [SerializeField] Text characterVoiceName;           // 声優名
    [SerializeField] float autoChangeTime;              // 自動で切り替わるまでの時間
    float idleTime;                                     // 無操作時間

    DownloadManager downloadManager;                    // ダウンロードマネージャ

    System.Action succeeded;
    System.Action failed;

    int dispCharaIndex;                                 // 現在の表示キャラ

    bool waitImageFlag;
    Coroutine imageLoad;
    Color32 enableColor = new Color32(255, 255, 255, 255);
    Color32 disableColor = new Color32(255, 255, 255, 0);

    IEnumerator autoDispChange = null;

    bool isStarted;

    /// <summary>
    /// Cards keep the order of the "tips" list; a missing key or a wrong type there throws.
    /// </summary>
    public void OnConnectScceeded(Dictionary<string, object> setTipsInfoDict, System.Action onSucceeded, System.Action<string> onFailed)
    {
        // tipsの件数を取得
        List<object> tips = setTipsInfoDict["tips"] as List<object>;

        // tipsの件数分領域確保
        tipsData = new TipsData[tips.Count];

        for(int i = 0; i < tips.Count; i++)
        {
            // tipsの情報のリストに CONNECTで取得した情報をつっこむ
            Dictionary<string, object> tip = tips[i] as Dictionary<string, object>;

            tipsData[i] = new TipsData();

            tipsData[i].title = (string)DictToParam.StringToString(tip, "title");
            tipsData[i].tips = (string)DictToParam.StringToString(tip, "tips");
            tipsData[i].image = (string)DictToParam.StringToString(tip, "image1");
            tipsData[i].orderNo = (int)DictToParam.StringToInt(tip, "order_no");
            tipsData[i].cvName = (string)DictToParam.StringToString(tip, "character_voice");

        }

        // 主処理
        onSucceeded();
    }


    /// <summary>
    /// 開始
    /// </summary>
    public void StartTipsDisp()
    {
        isStarted = true;

        // キャラ情報表示
        downloadManager = GameObject.FindWithTag("DownloadManager").GetComponent<DownloadManager>();
        dispCharaIndex = ClientPrefs.Instance.DownloadTipsStartIndex;
        // A saved index past the end, for example 7 with 5 tips, restarts at 0.
        if(dispCharaIndex >= tipsData.Length ){ dispCharaIndex = 0; }
        // Saves the index after the shown card, so the next display starts one card later.
        SetNextStartIndex(dispCharaIndex);
        DispCharaInfo(dispCharaIndex);

        // 自動切替開始	
        autoDispChange = AutoDispChange();
        StartCoroutine(autoDispChange);
    }


    /// <summary>
    /// 終了
    /// </summary>
    public void StopTipsDisp()
    {
        if(autoDispChange != null)
        {
            StopCoroutine(autoDispChange);
        }
    }


    /// <summary>
    /// キャラクター情報を設定
    /// </summary>
    /// <param name="index">現在読み込んでいるデータの番号</param>
    void DispCharaInfo(int index)
    {
        // The image loop runs while this is true. Any earlier loop is stopped here before the
        // new card starts its own.
        if (imageLoad != null) { StopCoroutine(imageLoad); }
        waitImageFlag = true;
        imageLoad = StartCoroutine(SetImageResource(tipsData[index].image));

        characterName.text = tipsData[index].title;
        characterDescription.text = tipsData[index].tips;
        characterVoiceName.text = "CV: " + tipsData[index].cvName;
    }

    /// <summary>
    /// 自動キャラ切替
    /// </summary>
    IEnumerator AutoDispChange()
    {
        // 規定時間経ったら次のキャラに変わる
        while (true)
        {
            // idleTime grows by each frame's time. Once it reaches autoChangeTime, for example 5
            // seconds, the display advances once and the count restarts.
            idleTime += Time.deltaTime;
            if (autoChangeTime <= idleTime)
            {
                OnClickNext();
                idleTime = 0;
            }
            yield return null;
        }
    }

    /// <summary>
    /// スワイプ判定用
    /// </summary>
    public override void OnTouchFlick(TouchInfo info)
    {
        // Ignored until StartTipsDisp has run, since tipsData and downloadManager are set up
        // there.
        if (!isStarted) { return; }

        float direction = 0;
        // 移動距離が規定ピクセル以上ならスワイプ
        if (info.DragDistance > FLICK_THRESHOLD)
        {
            // Uses the flick's horizontal part, or the drag delta when that is zero. A leftward
            // move (negative x) shows the next card and a rightward move shows the previous one.
            direction = info.FlickVec.x;

            if (direction == 0)
            {
                direction = info.DeltaVec.x;
            }
        }

        if (direction < 0)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Sounds/SE/Common/Common_61_ButtonTap", 1f, false);
            OnClickNext();
        }
        if (direction > 0)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Sounds/SE/Common/Common_61_ButtonTap", 1f, false);
            OnClickPrevious();
        }
    }

    #region NextButton
    /// <summary>
    /// Nextボタンクリック
    /// </summary>
    public void OnClickNext()
    {
        StartCoroutine(OnClickNextProc());

        // Resetting idleTime delays the next automatic change by a full period.
        idleTime = 0;
    }

    IEnumerator OnClickNextProc()
    {
        // Clearing the flag ends the current image loop at its next check, and the one-frame yield
        // gives it that chance before DispCharaInfo starts a new loop.
        waitImageFlag = false;
        yield return null;

        dispCharaIndex++;

        if (dispCharaIndex >= tipsData.Length){
            // With 5 tips, index 4 plus one wraps to 0.
            dispCharaIndex = 0;
        }

        SetNextStartIndex(dispCharaIndex);
        DispCharaInfo(dispCharaIndex);
    }
    #endregion

    #region BackButton
    //Backボタンクリック   
    public void OnClickPrevious()
    {
        StartCoroutine(OnClickPreviousProc());
        idleTime = 0;
    }

    IEnumerator OnClickPreviousProc()
    {
        waitImageFlag = false;
        yield return null;

        dispCharaIndex--;

        if (dispCharaIndex < 0){
            // Going back from 0 wraps to the last card, which is index 4 with 5 tips.
            dispCharaIndex = tipsData.Length - 1;
        }

        SetNextStartIndex(dispCharaIndex);
        DispCharaInfo(dispCharaIndex);
    }
    #endregion

    void SetNextStartIndex(int index)
    {
        // Index 4 with 5 tips saves 0 as the next start.
        int nextIndex = index + 1;

        if(nextIndex >= tipsData.Length){
            nextIndex = 0;
        }

        ClientPrefs.Instance.DownloadTipsStartIndex = nextIndex;
    }

    #region 画像データの取得
    // ファイルがあれば画像を張り替え
    // ※両端キャンセルした時に非表示になるため URLだけでなくIDを取得してチェックする様に変更
    IEnumerator SetImageResource(string imageID)
    {
        // The image is hidden by zero alpha until a sprite is found.
        characterImage.color = disableColor;

        Sprite sprite = null;

        while (waitImageFlag)
        {
            // GetSprite returns null until the image is available. Each miss asks DownloadManager
            // for the image and waits for that request before trying again.
            sprite = ResourceManager.Instance.GetSprite(imageID);
            if (null != sprite)
            {
                characterImage.color = enableColor;
                characterImage.sprite = sprite;
                waitImageFlag = false;
                yield break;
            }

            yield return StartCoroutine(downloadManager.RequestDownload(DownloadManager.ResourceType.images, imageID));

            yield return null;
        }
    }
    #endregion

}
