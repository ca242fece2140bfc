/*
 * Dims everything outside the highlighted rectangle viewRect by placing the Top, Bottom, Right and
 * Left pieces of blackScreen along its edges, with a pointer mark shown on top. Start finds the
 * canvas tagged MainCanvas, lays out the mask, hides blockScreen and shows blackScreen. When
 * enableCancelling is set, it also starts CheckTouch, which polls the first touch every frame. A
 * touch that starts inside viewRect swaps the dim overlay and pointer for blockScreen, and lifting
 * the finger swaps them back.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// チュートリアルで表示される指示画面
/// </summary>
public class TutorialLeadPointScreen : MonoBehaviour
{
    /// <summary>
    /// Shown while waiting for a touch inside viewRect and hidden while such a touch is held;
    /// EnableBlackScreen toggles it together with blackScreen.
    /// </summary>
    [SerializeField]
    GameObject pointMark = null;
    /// <summary>
    /// Inactive at start; CheckTouch shows it only while a qualifying touch is held, always
    /// opposite to blackScreen.
    /// </summary>
    [SerializeField]
    GameObject blockScreen = null;
    /// <summary>
    /// Parent of the Top, Bottom, Right and Left pieces that SetViewMask positions around viewRect.
    /// </summary>
    [SerializeField]
    GameObject blackScreen = null;
    [SerializeField]
    public RectTransform viewRect = null;

    [SerializeField]
    public bool enableCancelling = false;

    Rect prevViewRect = Rect.zero;

    bool isPointDisp = false;

    /// <summary>
    /// Holds the CheckTouch enumerator and is also that loop's run condition, so OnDestroy clearing
    /// it ends the loop.
    /// </summary>
    IEnumerator checkTouch = null;

    RectTransform mainCanvas = null;

    // Use this for initialization
    void Start()
    {
        mainCanvas = GameObject.FindWithTag("MainCanvas").GetComponent<RectTransform>();

        isPointDisp = true;
        checkTouch = CheckTouch();

        SetViewMask();

        blockScreen.SetActive(false);
        blackScreen.SetActive(true);

        if (enableCancelling)
        {
            StartCoroutine(checkTouch);
        }
    }

    void Update()
    {
    }
    
    /// <summary>
    /// 表示位置微調整
    /// </summary>
    public void SetViewMask()
    {
        // キャンバスサイズ取得
        Rect rt = blackScreen.GetComponent<RectTransform>().rect;

        // Top and Bottom go to the upper and lower edges of viewRect at x = 0, and Right and Left
        // go to its side edges at its centre height. For viewRect at (100, 200) sized 300 by 100,
        // this gives Top (0, 250), Bottom (0, 150), Right (250, 200) and Left (-50, 200).
        Vector2 t = viewRect.localPosition;
        t += new Vector2(0.0f, viewRect.rect.height * 0.5f);
        t.x = 0.0f;

        Vector2 u = viewRect.localPosition;
        u += new Vector2(0.0f, -(viewRect.rect.height * 0.5f));
        u.x = 0.0f;

        Vector2 r = viewRect.localPosition;
        r += new Vector2(viewRect.rect.width * 0.5f, 0.0f);

        Vector2 l = viewRect.localPosition;
        l += new Vector2(-(viewRect.rect.width * 0.5f), 0.0f);


        blackScreen.transform.Find("Top").transform.localPosition = t;
        blackScreen.transform.Find("Bottom").transform.localPosition = u;
        blackScreen.transform.Find("Right").transform.localPosition = r;
        blackScreen.transform.Find("Left").transform.localPosition = l;

        // Right and Left take viewRect's height so they fill only the band between Top and Bottom;
        // Left also takes Right's width.
        Vector2 s = blackScreen.transform.Find("Right").GetComponent<RectTransform>().sizeDelta;
        s.y = viewRect.rect.height;
        blackScreen.transform.Find("Right").GetComponent<RectTransform>().sizeDelta = s;
        blackScreen.transform.Find("Left").GetComponent<RectTransform>().sizeDelta = s;

        // 次回サイズ変更をチェックするためにビュー矩形を保存しておく
        prevViewRect = viewRect.rect;
    }

    void OnDestroy()
    {
        checkTouch = null;
    }

    public void EnableBlackScreen(bool enable)
    {
        pointMark.SetActive(enable);
        blackScreen.SetActive(enable);
    }

    // タップチェック
    IEnumerator CheckTouch()
    {
        // Stays true until the current touch leaves viewRect, so a finger that strays outside
        // cannot trigger the swap again until it is lifted.
        bool firstTouch = true;
        while (checkTouch != null)
        {
            if (0 < Input.touchCount)
            {
                // タッチ座標
                Vector2 touchPos = Input.touches[0].position;
                // タッチポイントとビューをそろえる
                Vector3 pos = Camera.main.ScreenToWorldPoint(touchPos);
                Vector3 viewPos = Camera.main.WorldToViewportPoint(pos);
                // Viewport coordinates from 0 to 1 are scaled to the canvas size and shifted so
                // the canvas centre is the origin; on a 1080 by 1920 canvas, viewport (0.5, 0.75)
                // gives (0, 480).
                Vector2 worldPos = new Vector2((viewPos.x * mainCanvas.sizeDelta.x) - (mainCanvas.sizeDelta.x * 0.5f), (viewPos.y * mainCanvas.sizeDelta.y) - (mainCanvas.sizeDelta.y * 0.5f));
                // エリアの設定
                float l = (viewRect.localPosition.x - (viewRect.rect.width * 0.5f));
                // The bounds treat viewRect.localPosition as the rectangle's centre, the same
                // space as the touch position computed above.
                float r = (viewRect.localPosition.x + (viewRect.rect.width * 0.5f));
                float b = (viewRect.localPosition.y - (viewRect.rect.height * 0.5f));
                float t = (viewRect.localPosition.y + (viewRect.rect.height * 0.5f));
                // エリア内だったら
                if (worldPos.x >= l && worldPos.x <= r && worldPos.y >= b && worldPos.y <= t)
                {
                    // isPointDisp makes the swap happen once per hold instead of every frame the
                    // finger stays inside.
                    if (isPointDisp && firstTouch)
                    {
                        pointMark.SetActive(false);
                        isPointDisp = false;
                        blockScreen.SetActive(true);
                        blackScreen.SetActive(false);
                    }
                }
                else
                {
                    // エリア外だったら（この後指がエリア内に戻ってきても反応しない）
                    firstTouch = false;
                }
            }
            else
            {
                // 指が離れたら
                firstTouch = true;
                // Restores the pointer and dim overlay only if a touch had hidden them.
                if (!isPointDisp)
                {
                    pointMark.SetActive(true);
                    isPointDisp = true;
                    blockScreen.SetActive(false);
                    blackScreen.SetActive(true);
                }
            }

            yield return null;
        }
    }
}
