/*
 * Implements a recycled vertical list. CreateScroll creates only as many row objects as are
 * visible, with spacer layout elements above and below sized as if the hidden rows were present. A
 * coroutine polls the content position each frame and derives the index of the top visible row.
 * When that index changes, the coroutine resizes the spacers and passes the new index to the
 * supplied callback. Pointer methods forward to optional callbacks, and releases start a coroutine
 * that cuts inertial scrolling short. ClearScroll destroys the rows and resets this state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class CommonScroll : MonoBehaviour
{

    // =============== 定数 ===============

    private const float decRateStart = 0.9f;	// 減速率　初期
	/// <summary>
	/// ScrollRect keeps this fraction of velocity per second, so switching from 0.9 to 0.0001 makes
	/// motion stop almost at once.
	/// </summary>
	private const float decRateAfter = 0.0001f;	// 減速率　減衰後

    private const float decSpeed = 80f;		// 止まったと判断する値
	private const float brakeTime = 250f;		// 何ms後に減衰するか

    	
	[SerializeField]
	private ScrollRect commonScrollRect;	


	[SerializeField]
	private RectTransform maskRectTransform;    

	[SerializeField]
	private RectTransform contentRectTransform;


	// =============== 余白要素 ===============
	[SerializeField]
	private LayoutElement topSpaceElement;  


	[SerializeField]
	private LayoutElement bottomSpaceElement;	

    // =============== ローカル変数 ===============

    int viewCount;			// 表示数
	int allCount;			// 全表示数
	int headIndex;			// 最上部のINDEX
	float objHeight;		// オブジェクトの縦幅

    float releaseTime;			// タップ解除からの時間計測

	UnityAction<int> changeHead;	// 先頭INDEXが変更されたら呼び出すイベント

    GameObject[] scrollContents;	// スクロールに表示されているオブジェクト

    /// <summary>
    /// Keeps the UpdateScroll loop running; clearing it ends that loop at its next check.
    /// </summary>
    bool scrollEnable;
	public UnityAction OnPointerUP		{ get { return onPointerUP;     } set { onPointerUP =value;     }}
	public UnityAction OnPointerDown	{ get { return onPointerDown;   } set { onPointerDown =value;   }}
	public UnityAction OnBeginDrag		{ get { return onBeginDrag;     } set { onBeginDrag = value;    }}
	public UnityAction OnEndDrag		{ get { return onEndDrag;       } set { onEndDrag = value;      }}
	public UnityAction OnPointerEnter	{ get { return onPointerEnter;  } set { onPointerEnter = value; }}
	public UnityAction OnPointerExit	{ get { return onPointerExit;   } set { onPointerExit = value;  }}
	UnityAction onPointerUP;
	UnityAction onPointerDown;
	UnityAction onBeginDrag;
	UnityAction onEndDrag;
	UnityAction onPointerEnter;
	UnityAction onPointerExit;

	void OnDestroy()
	{
		scrollEnable = false;
	}

    IEnumerator UpdateScroll()
    {
		while (scrollEnable) {
			// Truncating division gives the top row: with a row height of 110, a content y of 350
			// gives 3.
			int nowHead = (int)(contentRectTransform.anchoredPosition.y / objHeight);
			if (headIndex != nowHead) {
				// The head is clamped to the range 0 to allCount - viewCount; with 20 rows and 5
				// visible, it stops at 15.
				if (0 > nowHead) {
					nowHead = 0;
				} 
				if (allCount <= nowHead + viewCount) {
					nowHead = allCount - viewCount;
				}

				// Rechecked after clamping, so scrolling past either end does not resend the same
				// index.
				if (headIndex != nowHead) {
					headIndex = nowHead;
					// With head 3, a height of 110, 20 rows and 5 visible, the top spacer is 330
					// and the bottom is 110 × 12 = 1320.
					topSpaceElement.preferredHeight = objHeight * headIndex;
					bottomSpaceElement.preferredHeight = objHeight * (allCount - headIndex - viewCount);
					if (null != changeHead) {
						changeHead (headIndex);
					}
				}
			}
			yield return null;

		}
    }

    // ================= スクローラー生成 =================
    // objectPath		表示するオブジェクトのパス
    // view				スクロールビューに表示する数
    // all				対象リストの総数
    // callBack			スクロールした際に呼び出される
	public GameObject[] CreateScroll(string objectPath, int view, int all, UnityAction<int> callBack)
    {
        // スクロールに関する初期化
        headIndex = 0;
        viewCount = view;
        allCount = all;
		objHeight = 0;
        

		// オブジェクトの生成と配置
		scrollContents = new GameObject[viewCount];
		for (int i = 0; i < scrollContents.Length; i++) {			
			// Only viewCount rows exist, however large all is.
			scrollContents[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(objectPath);
			scrollContents[i].transform.SetParent(contentRectTransform, false);
			// Taking the bottom spacer's sibling index inserts each row just before that spacer,
			// so the rows stay between the spacers in creation order.
			scrollContents[i].transform.SetSiblingIndex(bottomSpaceElement.transform.GetSiblingIndex());
		}
        
		if (0 < scrollContents.Length) {
			// The row pitch is the first row's height plus the layout group spacing, and every row
			// is taken to match it; the content must have a VerticalLayoutGroup.
			objHeight = scrollContents[0].GetComponent<RectTransform>().rect.height + 
				contentRectTransform.transform.GetComponent<VerticalLayoutGroup>().spacing;
        }
		topSpaceElement.preferredHeight = objHeight * headIndex;
		bottomSpaceElement.preferredHeight = objHeight * (allCount - headIndex - viewCount);
        changeHead = callBack;
		// When every row is already visible, no polling starts and the bottom spacer stays 0.
		if (view != all) {
			scrollEnable = true;
			StartCoroutine (UpdateScroll ());
		}
        return scrollContents;
    }

    // スクローラー初期化
    public void ClearScroll()
    {
		// Cleared first so the polling coroutine exits at its next check instead of dividing by
		// the zeroed height.
		scrollEnable = false;
        if (scrollContents != null)
        {
            foreach (GameObject content in scrollContents) {
                if (content != null) {
                    Destroy(content);
                }
            }
            scrollContents = null;
        }

        headIndex = 0;
        viewCount = 0;
        allCount = 0;
        objHeight = 0;
        changeHead = null;

		topSpaceElement.preferredHeight = 0;
		bottomSpaceElement.preferredHeight = 0;
		// Returns the content to its origin so a later CreateScroll starts at row 0.
		commonScrollRect.content.localPosition = Vector3.zero;
    }


    // ================= スクローラー減速 =================
    IEnumerator IEScrollSpeedControl()
    {
        bool isScroolCheck = true;
        while (isScroolCheck)
        {
            // タップから一定時間後にスクローラー速度減速
            releaseTime += Time.deltaTime;
            // brakeTime is in milliseconds and releaseTime in seconds, so braking starts after
            // 0.25 s.
            if (brakeTime / 1000f < releaseTime)
            {
                commonScrollRect.decelerationRate = decRateAfter;
            }

            // スクロールの止まる速度に達したら停止
            if (decSpeed > Mathf.Abs(commonScrollRect.velocity.y))
            {
                // Once vertical speed is under 80 it is set to zero outright; the x velocity is
                // kept.
                commonScrollRect.velocity = new Vector2(commonScrollRect.velocity.x, 0);
                isScroolCheck = false;
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

	public void ReleaseScroll()
    {
        // 初期化
        releaseTime = default(float);
        // Restores the normal rate because an earlier release left the braking rate in place.
        // PointerUp and EndDrag both call this, and each call starts another coroutine that shares
        // releaseTime.
        commonScrollRect.decelerationRate = decRateStart;

        // コルーチン
        StartCoroutine(IEScrollSpeedControl());
    }

	public void PointerUp()
	{
		if (null != onPointerUP) {
			onPointerUP ();
		}
		// Releasing the pointer starts braking even when no drag took place.
		ReleaseScroll ();
	}

	public void PointerDown()
	{
		if (null != onPointerDown) {
			onPointerDown ();
		}
	}

	public void BeginDrag()
	{
		if (null != onBeginDrag) {
			onBeginDrag ();
		}
	}

	public void EndDrag()
	{
		if (null != onEndDrag) {
			onEndDrag ();
		}
		ReleaseScroll ();
	}

	public void PointerEnter()
	{
		if (null != onPointerEnter) {
			onPointerEnter ();
		}
	}

	public void PointerExit()
	{
		if (null != onPointerExit) {
			onPointerExit ();
		}
	}
}
