/*
 * Shows the login bonus popup: a ten-slot calendar of bonus items with a title and ribbon image.
 * Start plays a voice clip and caches the slot icons and day labels. It then draws the first
 * special bonus campaign if the shared specialDailyBonusData has one, and otherwise the regular
 * daily bonus. Each tap advances specialCount. While campaigns remain, slideList moves the ribbon
 * and window off screen, redraws with the next campaign, or with the regular bonus after the last
 * one, and slides them back. After that the popup's TransitionButton is run. isSlide blocks taps
 * during an animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShowDailyBonus : TransitionPanel
{
    [SerializeField]
    private UnityEngine.UI.Image titleImage;
    [SerializeField]
    private UnityEngine.UI.Image ribbonImage;
    /// <summary>
    /// Number of calendar slots on one page; the prefab must contain BonusItemImage1 through
    /// BonusItemImage10 under Window/ItemListWindow.
    /// </summary>
    private static int MAX_ITEM_NUM = 10;
    private DataContainer dataContainer;
    private GameObject Ribbon;
    private GameObject ListObject;

    private Image[] itemIcon;
    private Text[] itemDayText;
    /// <summary>
    /// Index into dailyList of the campaign on screen; when it equals the list length the regular
    /// bonus is shown, and one past that the popup transitions away.
    /// </summary>
    private int specialCount;

    /// <summary>
    /// Counts down the time left in one slide phase.
    /// </summary>
    private float slideMoveTime;
    private const float SLIDE_MOVE_MAX_TIME = 0.3f;
    private bool isSlide;
    /// <summary>
    /// Total vertical offset of one slide phase in local units: the ribbon moves up 360 and the
    /// window down 790 over SLIDE_MOVE_MAX_TIME seconds.
    /// </summary>
    private float MOVE_RIBBON_POW = 360f;
    private float MOVE_LIST_POW = -790f;

	void Start()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("VOICE/Meito_na10");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();

        Ribbon = base.gameObject.transform.Find("Ribbon").gameObject;
        ListObject = base.gameObject.transform.Find("Window").gameObject;

        itemIcon = new Image[MAX_ITEM_NUM];
        itemDayText = new Text[MAX_ITEM_NUM];

        for (int count = 0; count < MAX_ITEM_NUM; count++)
        {
            // Slot n (0-based) maps to child BonusItemImage(n+1), so slot 0 is BonusItemImage1,
            // and the slot's day label is its DateBg/Text child.
            itemIcon[count] = base.gameObject.transform.Find("Window/ItemListWindow/BonusItemImage" + (count + 1)).GetComponent<UnityEngine.UI.Image>();
            itemDayText[count] = base.gameObject.transform.Find("Window/ItemListWindow/BonusItemImage" + (count + 1) + "/DateBg/Text").GetComponent<UnityEngine.UI.Text>();
        }

        isSlide = false;
        specialCount = 0;
        // A null dailyList and an empty one both fall back to the regular bonus.
        if (dataContainer.specialDailyBonusData.dailyList != null)
        {
            if (dataContainer.specialDailyBonusData.dailyList.Length > 0)
            {
                int specialListCount = dataContainer.specialDailyBonusData.dailyList.Length;
                // specialCount is still 0 here, so each pass draws dailyList[0]; later campaigns
                // are reached only through OnClickPopup.
                for (int count = 0; count < specialListCount; count++)
                {
                    DispSpecialBonus();
                }
            }
            else
            {
                DispBonus();
            }
        }
        else
        {
            DispBonus();
        }
    }

    public void DispBonus()
    {
        // The regular bonus uses the default title and ribbon sprites at their native texture size
        // and fully opaque. This also undoes any transparency or 1080×330 sizing that a special
        // campaign applied.
        Sprite TitleSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("DailyBonus/DailyBonus");
        Sprite RibbonSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("DailyBonus/ribbon");

        titleImage.GetComponent<RectTransform>().sizeDelta = new Vector2(TitleSprite.textureRect.width, TitleSprite.textureRect.height);
        ribbonImage.GetComponent<RectTransform>().sizeDelta = new Vector2(RibbonSprite.textureRect.width, RibbonSprite.textureRect.height);

        titleImage.sprite = TitleSprite;
        ribbonImage.sprite = RibbonSprite;

        titleImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        ribbonImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        titleImage.gameObject.SetActive(true);
        ribbonImage.gameObject.SetActive(true);

        Image[] icon = itemIcon;
        Text[] text = itemDayText;
        // With a history, slots before historyItem.Length are days already claimed, with the
        // GetItem mark and the item dimmed to 0.6 grey. The slot at index Length holds today's
        // item at full colour, and later slots show only the NoGetItem marker. For example, 3
        // entries give claimed slots 0–2, today at slot 3 and pending slots 4–9; with 10 or more
        // entries no slot is marked as today.
        if (SingletonMonoBehaviour<DataContainer>.Instance.dailyBonusData.historyItem != null)
        {
            for (int Count = 0; Count < MAX_ITEM_NUM; Count++)
            {
                // Slots are reactivated because DispSpecialBonus hides those beyond a campaign's
                // maxDay.
                icon[Count].gameObject.SetActive(true);
                itemDayText[Count].text = (Count + 1) + "日目";
                if (SingletonMonoBehaviour<DataContainer>.Instance.dailyBonusData.historyItem.Length > Count)
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                    icon[Count].transform.Find("NoGetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(SingletonMonoBehaviour<DataContainer>.Instance.dailyBonusData.historyItem[Count].ImgPath);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(0.6f, 0.6f, 0.6f);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                }
                else if (SingletonMonoBehaviour<DataContainer>.Instance.dailyBonusData.historyItem.Length == Count)
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("NoGetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(SingletonMonoBehaviour<DataContainer>.Instance.dailyBonusData.dailBbonusItemImage1);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f, 1.0f);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                }
                else
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("NoGetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f, 1.0f);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // With no history the player is on day one: slot 0 shows today's item from
            // dailBbonusItemImage1, and slots 1–9 are pending.
            for (int Count = 0; Count < MAX_ITEM_NUM; Count++)
            {
                icon[Count].gameObject.SetActive(true);
                itemDayText[Count].text = (Count + 1) + "日目";
                if (Count == 0)
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("NoGetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(SingletonMonoBehaviour<DataContainer>.Instance.dailyBonusData.dailBbonusItemImage1);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f, 1.0f);
                }
                else
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("NoGetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f, 1.0f);
                }
            }
        }
    }

    public void DispSpecialBonus()
    {
        // specialCount must be a valid index into dailyList; callers invoke this only while
        // specialCount < dailyList.Length.
        SpecialDailyList specialBonus = SingletonMonoBehaviour<DataContainer>.Instance.specialDailyBonusData.dailyList[specialCount];
        Sprite TitleSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("DailyBonus/DailyBonus");
        Sprite RibbonSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("DailyBonus/ribbon");
        // A null or "0" image name means the campaign has no title image, so the image is made
        // fully transparent and keeps the default sprite.
        if (specialBonus.image1 == null || specialBonus.image1.Equals("0"))
        {
            titleImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
        else
        {
            titleImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            TitleSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(specialBonus.image1);
            // Campaign art is drawn at a fixed 1080×330 rather than at the sprite's own size.
            titleImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1080.0f, 330.0f);
        }
        if (specialBonus.image2 == null || specialBonus.image2.Equals("0"))
        {
            ribbonImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
        else
        {
            ribbonImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            RibbonSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(specialBonus.image2);
            ribbonImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1080.0f, 330.0f);
        }
        titleImage.sprite = TitleSprite;
        ribbonImage.sprite = RibbonSprite;
        Image[] icon = itemIcon;
        Text[] text = itemDayText;
        // nowDay is a 1-based day number held as a string, and int.Parse throws if it is not
        // numeric. dayRange is today's 0-based index and Brank is the first day of its ten-day
        // page. For example, nowDay "14" gives dayRange 13 and Brank 10, so the slots show days
        // 10–19 (0-based) and slot 3 is today.
        int dayRange = int.Parse(specialBonus.nowDay) - 1;
        int Brank = (dayRange / MAX_ITEM_NUM) * MAX_ITEM_NUM;
        for (int Count = 0; Count < MAX_ITEM_NUM; Count++)
        {
            int numCount = Count + Brank;
            // Slots past the campaign length are hidden: with maxDay 15 on the page that starts at
            // 10, slots 5–9 are hidden. history is read up to index maxDay − 1, so it must hold at
            // least maxDay entries.
            if (numCount < specialBonus.maxDay)
            {
                icon[Count].transform.Find("NoGetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                icon[Count].gameObject.SetActive(true);
                icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(specialBonus.history[numCount].ImgPath);
                icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                // The day label comes from the history entry rather than from the slot position.
                text[Count].text = specialBonus.history[numCount].nowDay + "日目";
                // Earlier days get the GetItem mark and 0.6 grey, today is drawn at full colour,
                // and future days get a darker 0.43 grey without the mark.
                if (dayRange > numCount)
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(true);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(0.6f, 0.6f, 0.6f);
                }
                else if (dayRange == numCount)
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f, 1.0f);
                }
                else
                {
                    icon[Count].transform.Find("GetItem").GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
                    icon[Count].transform.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().color = new Color(0.43f, 0.43f, 0.43f);
                }
            }
            else
            {
                icon[Count].gameObject.SetActive(false);
            }
        }
    }

    public void OnClickPopup()
    {
        // Ignoring taps mid-animation stops specialCount from advancing twice and keeps two slide
        // coroutines from moving the same objects.
        if (isSlide)
        {
            return;
        }

        specialCount++;
        if (dataContainer.specialDailyBonusData.dailyList != null)
        {
            // With two campaigns, tap 1 (specialCount 1) slides to dailyList[1], tap 2 (2 equals
            // Length) slides to the regular bonus, and tap 3 (3 exceeds Length) runs the
            // transition. With an empty list the first tap runs the transition at once.
            if (dataContainer.specialDailyBonusData.dailyList.Length > specialCount)
            {
                isSlide = true;
                StartCoroutine(slideList());
            }
            else if (dataContainer.specialDailyBonusData.dailyList.Length == specialCount)
            {
                isSlide = true;
                StartCoroutine(slideList());
            }
            else
            {
                this.GetComponent<TransitionButton>().DoTransition();
            }
        }
        else
        {
            this.GetComponent<TransitionButton>().DoTransition();
        }
    }

    private IEnumerator slideList()
    {
        slideMoveTime = SLIDE_MOVE_MAX_TIME;
        // Each frame moves by the share of the total offset that dTime is of SLIDE_MOVE_MAX_TIME,
        // so a phase covers the offset in about 0.3 s at any frame rate.
        float dTime = Time.deltaTime;
        // The loop stops before a step would overrun the time left, and the position snap below
        // closes the remaining gap.
        while (slideMoveTime - dTime > 0)
        {
            SlideMove(MOVE_RIBBON_POW * dTime / SLIDE_MOVE_MAX_TIME, MOVE_LIST_POW * dTime / SLIDE_MOVE_MAX_TIME);
            slideMoveTime -= dTime;
            dTime = Time.deltaTime;
            yield return null;
        }
        // Snapping to the resting positions 800 and -520 plus the full offset clears accumulated
        // per-frame error before the content is swapped while off screen.
        Ribbon.transform.localPosition = new Vector3(0, 800 + MOVE_RIBBON_POW, 0);
        ListObject.transform.localPosition = new Vector3(0, -520 + MOVE_LIST_POW, 0);
        // This repeats the index check from OnClickPopup to pick the next campaign or, past the
        // last one, the regular bonus.
        if (dataContainer.specialDailyBonusData.dailyList.Length > specialCount)
        {
            DispSpecialBonus();
        }
        else if (dataContainer.specialDailyBonusData.dailyList.Length == specialCount)
        {
            DispBonus();
        }
        slideMoveTime = SLIDE_MOVE_MAX_TIME;
        // The second phase reverses the offsets to bring both objects back; dTime carries over
        // from the last frame of the first phase.
        while (slideMoveTime - dTime > 0)
        {
            SlideMove(-MOVE_RIBBON_POW * dTime / SLIDE_MOVE_MAX_TIME, -MOVE_LIST_POW * dTime / SLIDE_MOVE_MAX_TIME);
            slideMoveTime -= dTime;
            dTime = Time.deltaTime;
            yield return null;
        }
        slideMoveTime = 0;
        // Each slide ends on these resting positions, so they must match the prefab layout.
        Ribbon.transform.localPosition = new Vector3(0, 800, 0);
        ListObject.transform.localPosition = new Vector3(0, -520, 0);
        // Taps are accepted again only once both objects are back in place.
        isSlide = false;
    }

    private void SlideMove(float powerRibbon, float powerList)
    {
        // Adds the step to the current local y, while x and z are reset to 0 on every call.
        float y1 = Ribbon.transform.localPosition.y + powerRibbon;
        float y2 = ListObject.transform.localPosition.y + powerList;
        Ribbon.transform.localPosition = new Vector3(0, y1);
        ListObject.transform.localPosition = new Vector3(0, y2);
    }
}
