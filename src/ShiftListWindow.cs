/*
 * Slides a horizontal strip of three lists (item, chara and dice) inside the party list window,
 * either by finger drag or by tab buttons. Each tab rests at x = -1080 × tab number, with item -1,
 * chara 0 and dice 1, so the slots are 1080, 0 and -1080. Drags go through FlickMove and moveDeck
 * and snap in setCenterList, while button taps go through ShiftListSwitch and ShiftList.
 * slideMoveTime and buttonMove mark a running animation and block the other path, and
 * ShowListWindow.nowType records which list is current.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShiftListWindow : MonoBehaviour {
    [SerializeField]
    private GameObject  itemScroll;
    [SerializeField]
    private GameObject  charaScroll;
    [SerializeField]
    private GameObject  diceScroll;

    [SerializeField]
    private ShowListWindow  showListWindow;

    [SerializeField]
    private GameObject itemNum;
    [SerializeField]
    private GameObject charaNum;
    [SerializeField]
    private GameObject diceNum;

    private GameObject ListOffset;

    private TransitionButton orderSelectButtonTransition;
    private Button orderSelectButtonInteractable;

    private Sprite charaActiveImage;
    private Sprite diceActiveImage;
    private Sprite itemActiveImage;
    private Sprite charaInactiveImage;
    private Sprite diceInactiveImage;
    private Sprite itemInactiveImage;

    /// <summary>
    /// Drags move the strip only while this is true; it is set through setSlideEnable.
    /// </summary>
    private bool slideEnable;
    private const float deckWidth = 1080.0f;
    private const float scrollWidth = 150f;

    private TouchEvent touch;
    private float leftLimit;
    private float rightLimit;

    /// <summary>
    /// Above zero while the snap coroutine runs. Flicks and tab switches are ignored until it is
    /// reset to 0.
    /// </summary>
    private float slideMoveTime = 0.0f;
    private int selectTabNumber;
    /// <summary>
    /// True from a tab button press until ShiftList finishes, so drags cannot move the strip
    /// mid-shift.
    /// </summary>
    private bool buttonMove;

    private const float SLIDE_MOVE_MAX_TIME = 0.2f;
    private const float moveTime = 0.5f;

    private bool pressing = false;

    private bool StopFlick;

    private void Awake() {
        charaActiveImage    = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_CharaActiveButton");
        diceActiveImage     = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceActiveButton");
        itemActiveImage     = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_ItemActiveButton");
        charaInactiveImage  = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_CharaInactiveButton");
        diceInactiveImage   = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_DiceInactiveButton");
        itemInactiveImage   = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "UIParty_ListWindow_ItemInactiveButton");
    }

    // Use this for initialization
    void Start() {
        Debug.Log("ShiftListWindow::Start()");

        StopFlick       = false;

        ListOffset      = gameObject;
        // Requires a scene object named OrderSelectButton carrying both a TransitionButton and a
        // Button; setTab toggles and retargets it.
        orderSelectButtonTransition = GameObject.Find("OrderSelectButton").GetComponent<TransitionButton>();
        orderSelectButtonInteractable = GameObject.Find("OrderSelectButton").GetComponent<Button>();

        touch = GetComponent<TouchEvent>();
        touch.setEvent(FlickMove);
        touch.setTouchArea(0, -230, deckWidth, 1000);
        leftLimit           = 0f;
        // x is clamped between -1080 and 1080 when an item list exists, and between -1080 and 0
        // otherwise.
        if (itemScroll!=null ) {
            leftLimit       = deckWidth;
        }
        rightLimit         = -1080f;

        // itemNum is optional here, but the chara and dice counters are used unchecked and must be
        // assigned.
        if (null != itemNum) {
            itemNum.SetActive(false);
        }
        charaNum.SetActive(false);
        diceNum.SetActive(false);

        // Starts on the chara tab, then sets the tab sprites for the type setTab just stored.
        setTab(0);
        setTabButton(showListWindow.nowType);
    }

    private void FlickMove(float powerX, float powerY, bool press) {
        // Drags are ignored during any snap or button shift, and while SetFlickStop(true) is in
        // effect.
        if (slideMoveTime > 0.0f || buttonMove || StopFlick) {
            return;
        }

        // Only horizontal movement over 4 units counts as a drag. Smaller jitters leave pressing
        // unset, so a tap never triggers a snap.
        if (press && slideEnable) {
            if (Mathf.Abs(powerX) > 4f) {
                pressing    = true;
                showListWindow.SetTouchBlocker(true);
                moveDeck(powerX);
            }
        } else {
            // On release after a real drag, the strip snaps to a tab. The touch blocker raised
            // above is lowered at the end of setCenterList.
            if (pressing) {
                StartCoroutine(setCenterList());
            }
            pressing    = false;
        }
    }

    private void moveDeck(float powerX) {
        // Clamps to [rightLimit, leftLimit]; for example, at x 1000 with powerX 200 and an item
        // list, x stops at 1080. Counters are hidden only when the move stays inside the limits.
        // At a limit they keep their state. z is set to 1.
        float nextX = base.gameObject.transform.localPosition.x + powerX;
        if (nextX > leftLimit) {
            nextX   = leftLimit;
        } else if (nextX < rightLimit) {
            nextX   = rightLimit;
        } else {
            if (null != itemNum) {
                itemNum.SetActive(false);
            }
            charaNum.SetActive(false);
            diceNum.SetActive(false);
        }
        base.gameObject.transform.localPosition = new Vector3(nextX, base.gameObject.transform.localPosition.y, 1);
    }

    /// <summary>
    /// Vertical scrolling of each list is switched off while sliding is on and back on when it is
    /// off. Each assigned list must have a ScrollArea child with a ScrollRect.
    /// </summary>
    public void setSlideEnable(bool flg) {
        slideEnable     = flg;

        if (itemScroll != null) {
            itemScroll.transform.Find("ScrollArea").GetComponent<ScrollRect>().vertical = !flg;
        }
        if (charaScroll != null) { 
            charaScroll.transform.Find("ScrollArea").GetComponent<ScrollRect>().vertical = !flg;
        }
        if (diceScroll != null) { 
            diceScroll.transform.Find("ScrollArea").GetComponent<ScrollRect>().vertical = !flg;
        }
    }

    /// <summary>
    /// Each tab button found by name gets its Active sprite when it is not the shown type and its
    /// Inactive sprite when it is. Missing buttons or images are skipped.
    /// </summary>
    private void setTabButton(eShowListType showType) {
        GameObject itemButton = GameObject.Find("ItemTabButton");
        if (null != itemButton) {
            Image itemButtonImg = itemButton.GetComponent<Image>();
            if (null != itemButtonImg) {
                if (showType != eShowListType.item) {
                    itemButtonImg.sprite = itemActiveImage;
                } else {
                    itemButtonImg.sprite = itemInactiveImage;
                }
            }
        }

        GameObject charaButton = GameObject.Find("CharaTabButton");
        if (null != charaButton) {
            Image charaButtonImg = charaButton.GetComponent<Image>();
            if (null != charaButtonImg) {
                if (showType != eShowListType.chara) {
                    charaButtonImg.sprite = charaActiveImage;
                } else {
                    charaButtonImg.sprite = charaInactiveImage;
                }
            }
        }

        GameObject diceButton = GameObject.Find("DiceTabButton");
        if (null != diceButton) {
            Image diceButtonImg = diceButton.GetComponent<Image>();
            if (null != diceButtonImg) {
                if (showType != eShowListType.dice) {
                    diceButtonImg.sprite = diceActiveImage;
                } else {
                    diceButtonImg.sprite = diceInactiveImage;
                }
            }
        }
    }

    //デッキ整列
    private System.Collections.IEnumerator setCenterList() {
        // startPos is the strip's resting x for the current tab, and distance is how far the drag
        // left it. Example: on chara (tab 0) dragged to x -200, distance is 200, which exceeds
        // scrollWidth 150. move is then (int)(50/1080) = 0, so addPos becomes 1 (dice) and the
        // strip glides from -200 to -1080. A drag of 150 or less keeps addPos and glides back.
        float startPos  = -1080f * selectTabNumber;
        float distance  = -gameObject.transform.localPosition.x + startPos;

        if (Mathf.Abs(distance) > 0.0f) {
            slideMoveTime           = SLIDE_MOVE_MAX_TIME;

            int addPos              = selectTabNumber;
            if (Mathf.Abs(distance) > scrollWidth) {
                // Each further full deck width beyond the first 150 units skips one more tab.
                int move    = (int)((Mathf.Abs(distance)-scrollWidth) / deckWidth);

                if (distance > 0.0f) {
                    addPos          = addPos + 1 + move;
                } else {
                    addPos          = addPos - 1 - move;
                }
                //SE
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Common/Common_64_Slide");
            }

            // The remaining distance is spread over 0.2 seconds. Each frame moves moveDistance ×
            // deltaTime / 0.2, and moveDeck still clamps it.
            float moveDistance = (addPos * -1080f) - gameObject.transform.localPosition.x;
            float addTime = Time.deltaTime;

            // Stops once the next frame would overrun the time budget. The position is then set
            // exactly, and the tab, buttons and counters are updated.
            while (slideMoveTime-addTime > 0.0f) {
                moveDeck(moveDistance * addTime / SLIDE_MOVE_MAX_TIME);
                slideMoveTime -= addTime;
                addTime = Time.deltaTime;
                yield return null;
            }

            // This snap sets y and z to 0, unlike moveDeck, which keeps y and uses z 1.
            gameObject.transform.localPosition = new Vector3(-1080f * addPos, 0f, 0f);
            setTab(addPos);
            setTabButton(showListWindow.nowType);

            slideMoveTime           = 0f;
        }

        // Runs even when distance was 0, so the blocker raised in FlickMove is lowered after every
        // drag release.
        showListWindow.SetTouchBlocker(false);
    }

    //-1=item, 0=chara 1=dice
    private void setTab(eShowListType showType) {
        // ボタン変える
        switch(showType) {
        case eShowListType.item:
            selectTabNumber = -1;
            orderSelectButtonInteractable.interactable = false;
            showListWindow.nowType = eShowListType.item;
            itemNum.SetActive(true);
            break;
        case eShowListType.chara:
            selectTabNumber = 0;
            orderSelectButtonInteractable.interactable = true;
            showListWindow.nowType = eShowListType.chara;
            orderSelectButtonTransition.Path = "SamplePanels/Main/Party/Popup/CharaOrderSelectPopup";
            charaNum.SetActive(true);
            break;
        case eShowListType.dice:
            selectTabNumber = 1;
            orderSelectButtonInteractable.interactable = true;
            showListWindow.nowType = eShowListType.dice;
            orderSelectButtonTransition.Path = "SamplePanels/Main/Party/Popup/DiceOrderSelectPopup";
            diceNum.SetActive(true);
            break;
        default:
            break;
        }
    }
    
    //-1=item, 0=chara 1=dice
    private void setTab(int tabNumber) {
        switch(tabNumber) {
        case -1:
            selectTabNumber = -1;
            orderSelectButtonInteractable.interactable = false;
            showListWindow.nowType = eShowListType.item;
            itemNum.SetActive(true);
            break;
        case 0:
            selectTabNumber = 0;
            orderSelectButtonInteractable.interactable = true;
            orderSelectButtonTransition.Path = "SamplePanels/Main/Party/Popup/CharaOrderSelectPopup";
            charaNum.SetActive(true);
            showListWindow.nowType = eShowListType.chara;
            break;
        case 1:
            selectTabNumber = 1;
            orderSelectButtonInteractable.interactable = true;
            orderSelectButtonTransition.Path = "SamplePanels/Main/Party/Popup/DiceOrderSelectPopup";
            showListWindow.nowType = eShowListType.dice;
            diceNum.SetActive(true);
            break;
        default:
            break;
        }
    }

	// -----------------------------------------------------------------------
    // パブリックメソッド
	// -----------------------------------------------------------------------

    public void ShiftCharaList() {
        ShiftListSwitch(eShowListType.chara);
    }

    public void ShiftItemList() {
        ShiftListSwitch(eShowListType.item);
    }

    public void ShiftDiceList() {
        ShiftListSwitch(eShowListType.dice);
    }

	/// <summary>
	/// Ignored while a drag snap is running. Picking another type blocks touch, sets buttonMove,
	/// hides all counters, stores the new type and starts ShiftList toward that list. Picking the
	/// current type only lowers the touch blocker. TabButtonDisable runs in both cases.
	/// </summary>
	public void ShiftListSwitch(eShowListType showType) {
        if (slideMoveTime > 0.0f) {
            Debug.Log("ShiftListWindow::ShiftListSwitch() move now");
            return;
        }

        Debug.Log("ShiftListWindow::ShiftListSwitch()");

        if (showListWindow.nowType != showType) {
            showListWindow.SetTouchBlocker(true);
            buttonMove          = true;
            // Re-applies the tab being left, so selectTabNumber matches the current type before
            // the counters are hidden below.
            setTab(showListWindow.nowType);

            if (null != itemNum) {
                itemNum.SetActive(false);
            }
            charaNum.SetActive(false);
            diceNum.SetActive(false);

            showListWindow.nowType  = showType;
            switch(showType) {
                case eShowListType.chara:
                    orderSelectButtonInteractable.interactable = true;
                    orderSelectButtonTransition.Path = "SamplePanels/Main/Party/Popup/CharaOrderSelectPopup";
                    StartCoroutine(ShiftList(charaScroll.GetComponent<RectTransform>(),showType));
                    break;
                case eShowListType.item:
                    orderSelectButtonInteractable.interactable = false;
                    StartCoroutine(ShiftList(itemScroll.GetComponent<RectTransform>(),showType));
                    break;
                case eShowListType.dice:
                    orderSelectButtonInteractable.interactable = true;
                    orderSelectButtonTransition.Path = "SamplePanels/Main/Party/Popup/DiceOrderSelectPopup";
                    StartCoroutine(ShiftList(diceScroll.GetComponent<RectTransform>(),showType));
                    break;
                default:
                    break;
            }
        } else if (showListWindow.nowType == showType) {
            showListWindow.SetTouchBlocker(false);
        } else {
            Debug.LogError("ShiftListWindow::ShiftListSwitch() showType is Missing!");
        }

        showListWindow.TabButtonDisable();
    }

    private System.Collections.IEnumerator ShiftList(RectTransform trans, eShowListType showType) {
        float shiftTime     = moveTime;
        // The strip ends where the target list's anchored x is cancelled out; for example, a list
        // at 1080 gives endPos -1080.
        float endPos        = trans.anchoredPosition.x*-1;
        // This is a speed, not a distance: the gap to endPos divided by 0.5 seconds. Going from
        // the chara slot at 0 to endPos -1080 gives -2160 per second.
        float shiftLength   = ((-1*ListOffset.GetComponent<RectTransform>().anchoredPosition.x) - trans.anchoredPosition.x) / shiftTime;

        yield return null;

        float passageTime   = 0.0f;
        bool isShift        = true;

        while (isShift) {
            ListOffset.transform.localPosition  = new Vector3(ListOffset.transform.localPosition.x + shiftLength * Time.deltaTime, ListOffset.transform.localPosition.y, ListOffset.transform.localPosition.z);
            passageTime += Time.deltaTime;

            // Once more than 0.5 seconds have passed, the strip is set to endPos, removing any
            // overshoot from the last frame's step.
            if (shiftTime < passageTime) {
                isShift         = false;
                ListOffset.transform.localPosition  = new Vector3(endPos, ListOffset.transform.localPosition.y, ListOffset.transform.localPosition.z);
            }

            yield return null;
        }

        switch(showType) {
            case eShowListType.chara:
                charaNum.SetActive(true);
                break;
            case eShowListType.item:
                itemNum.SetActive(true);
                break;
            case eShowListType.dice:
                diceNum.SetActive(true);
                break;
        }
        
        // Clears the shared flags so drags and further tab presses work again.
        slideMoveTime = 0f;

        buttonMove           = false;
        showListWindow.SetTouchBlocker(false);
    }

    /// <summary>
    /// While true, FlickMove ignores all drags, including the release that would snap.
    /// </summary>
    public void SetFlickStop(bool flg){
        StopFlick   = flg;
    }
}
