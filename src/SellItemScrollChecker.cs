/*
 * Each frame, resets the sell item scroll content to zero when its position holds NaN, when it is
 * dragged above the start, or when it goes past its own height.
 */
using UnityEngine;

public class SellItemScrollChecker : MonoBehaviour
{
    private RectTransform contentTransform;

    void Start()
    {
        // Found once by path in Start; every Update dereferences it.
        contentTransform = gameObject.transform.Find("Window/ScrollView/Viewport/SellItemFrame").GetComponent<RectTransform>();
    }

    void Update()
    {
        // NaNチェック
        if (float.IsNaN(contentTransform.anchoredPosition.x) || float.IsNaN(contentTransform.anchoredPosition.y))
        {
            contentTransform.anchoredPosition = Vector2.zero;
        }
        if (float.IsNaN(contentTransform.localPosition.x) || float.IsNaN(contentTransform.localPosition.y) || float.IsNaN(contentTransform.localPosition.z))
        {
            contentTransform.localPosition = Vector3.zero;
        }

        if (contentTransform.anchoredPosition.y < 0.0f)                                 // 一番上に行ったらスクロールしない
        {
            contentTransform.anchoredPosition = Vector2.zero;
        }
        // Overscroll past the bottom resets to the top rather than clamping. A content height of
        // 300 and a y of 320 ends at 0.
        if (contentTransform.anchoredPosition.y > contentTransform.sizeDelta.y)         // 一番下に行ったらスクロールしない
        {
            contentTransform.anchoredPosition = Vector2.zero;
        }
    }
}
