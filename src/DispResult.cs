/*
 * Drives the quest result window: it fills the dungeon, stage and reward texts from the shared
 * DataContainer, then animates the experience gauge one segment at a time across any rank-ups
 * before enabling the next button. Start must run first, because it fetches the DataContainer and
 * locks the next button. Either Disp method seeds the rank-up counters and calls
 * SetMoveExpGaugeSize. That starts MoveExpGauge, which calls SetMoveExpGaugeSize again when it
 * finishes, until the counter drops below zero and stopExpGauge sets the final width. A segment
 * that fills to the top asks for a rank-up popup, which OnClosing destroys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

public class DispResult : MonoBehaviour
{
    [SerializeField] private Text dungeonName;
    [SerializeField] private Text stageName;
    [SerializeField] private Text rewardCoinParam;
    [SerializeField] private Text rewardExpParam;
    [SerializeField] private Text rewardAbilityStoneParam;
    [SerializeField] private Text expParam;
    [SerializeField] private Image expGauge;
    [SerializeField] private GameObject rewardChara;
    [SerializeField] private GameObject rewardItem;
    [SerializeField] private GameObject rewardCharaText;
    [SerializeField] private GameObject rewardItemText;
	[SerializeField]
	private DrataniaButton nextButton;

    /// <summary>
    /// Public so other code can clear it; Start sets it true, and OnClosing restarts the main BGM
    /// only while it is still true.
    /// </summary>
    [NonSerialized]
    public bool isStartBGM;
    DataContainer dataContainer;
    /// <summary>
    /// levelUpNum holds the total ranks gained and stays fixed during the animation. levelUpCount
    /// starts equal to it and drops after each gauge segment, so comparing the two tells the first
    /// segment from the later ones.
    /// </summary>
    int levelUpNum;
    int levelUpCount;
    float expLength;
    GameObject rankupPopup;
    private const float GAUGE_MIN_WIDTH = 0f;
    /// <summary>
    /// Gauge widths for 0% and 100%; a fraction t becomes Mathf.Lerp(0, 690, t), so 0.5 gives 345.
    /// </summary>
    private const float GAUGE_MAX_WIDTH = 690f;

    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        expGauge.transform.localScale = new Vector3(1f, 1f, 1f);
        isStartBGM = true;

        expParam.text = string.Empty;
		// Stays locked until stopExpGauge runs at the end of the gauge animation.
		nextButton.interactable = false;
    }

	public void DispSingleResultWindow()
	{
		dungeonName.text = dataContainer.dungeonMultiData.StageDataInfo.dungeonName;
		stageName.text = dataContainer.dungeonMultiData.StageDataInfo.stageName;

		rewardCoinParam.text = dataContainer.resultData.gotRewards.rewardCoin.ToString();
        rewardExpParam.text = dataContainer.resultData.gotRewards.rewardExp.ToString();
        rewardAbilityStoneParam.text = dataContainer.resultData.gotRewards.rewardAbilityStone.ToString();

		// A positive rankUp is taken as the new rank, so the ranks gained are rankUp minus
		// beforeRank, e.g. 5 - 3 = 2; zero or less means no rank-up.
		if (dataContainer.resultData.rankUp > 0)
		{
			levelUpNum = dataContainer.resultData.rankUp - dataContainer.resultData.beforeRank;
			levelUpCount = dataContainer.resultData.rankUp - dataContainer.resultData.beforeRank;
		}
		else
		{
			levelUpNum = 0;
			levelUpCount = 0;
		}

        SetMoveExpGaugeSize();

		OptionalRewardDisp();
	}

	public void DispMultiResultWindow(bool isMaster)
	{
        dungeonName.text = dataContainer.dungeonMultiData.StageDataInfo.dungeonName;
        stageName.text = dataContainer.dungeonMultiData.StageDataInfo.stageName;

        rewardCoinParam.text = dataContainer.resultData.gotRewards.rewardCoin.ToString();
        rewardExpParam.text = dataContainer.resultData.gotRewards.rewardExp.ToString();
        rewardAbilityStoneParam.text = dataContainer.resultData.gotRewards.rewardAbilityStone.ToString();

        if (dataContainer.resultData.rankUp > 0)
        {
            levelUpNum = dataContainer.resultData.rankUp - dataContainer.resultData.beforeRank;
            levelUpCount = dataContainer.resultData.rankUp - dataContainer.resultData.beforeRank;
        }
        else
        {
            levelUpNum = 0;
            levelUpCount = 0;
        }

        SetMoveExpGaugeSize();

		OptionalRewardDisp();
	}

	/// <summary>
	/// Each reward slot is shown only when its image id is non-null, and its sprite goes into the
	/// slot's child named IconImage.
	/// </summary>
	private void OptionalRewardDisp()
	{
		if (dataContainer.resultData.gotRewards.rewardCharaImageId != null)
		{
			rewardCharaText.SetActive(true);
			rewardChara.SetActive(true);
			rewardChara.transform.Find("IconImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.gotRewards.rewardCharaImageId);
		}
		else
		{
			rewardCharaText.SetActive(false);
			rewardChara.SetActive(false);
		}

		if (dataContainer.resultData.gotRewards.rewardItemImageId != null)
		{
			rewardItemText.SetActive(true);
			rewardItem.SetActive(true);
			rewardItem.transform.Find("IconImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.gotRewards.rewardItemImageId);
		}
		else
		{
			rewardItemText.SetActive(false);
			rewardItem.SetActive(false);
		}
	}

	private void SetExpGaugeSize()
	{
		// Example: Exp 150 in a rank spanning 100 to 200 gives (150 - 100) / (200 - 100) = 0.5, a
		// 345-wide gauge and a remaining text of 50.
		expLength = ((float)dataContainer.userData.Exp - (float)dataContainer.userData.CurrentRankExp) / ((float)dataContainer.userData.NextRankExp - (float)dataContainer.userData.CurrentRankExp);
		expGauge.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(GAUGE_MIN_WIDTH, GAUGE_MAX_WIDTH, expLength), expGauge.rectTransform.sizeDelta.y);
        expParam.text = (dataContainer.userData.NextRankExp - dataContainer.userData.Exp).ToString();
	}

	private void ShowRankUpMessage()
	{
		if (dataContainer.resultData.rankUp > 0)
		{
			StartCoroutine(ShowRankUp());
		}
	}

	/// <summary>
	/// Waits until any Animation on this object stops playing, then replaces the earlier popup, so
	/// only one popup exists at a time.
	/// </summary>
	private IEnumerator ShowRankUp()
	{
		Animation anim = gameObject.GetComponent<Animation>();
		if (anim != null)
		{
			while (anim.isPlaying)
			{
				yield return null;
			}
		}

		if (null != rankupPopup)
		{
			DestroyImmediate(rankupPopup);
			rankupPopup = null;
		}

		Transform subPanelRoot = transform.parent;

		rankupPopup = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Popup/RankUpPopUp");
		// Parented to this window's parent and moved last among its siblings, so it draws on top
		// of them.
		rankupPopup.transform.SetParent(subPanelRoot, false);
		rankupPopup.transform.SetAsLastSibling();
	}

	public void OnClosing()
	{
		if (null != rankupPopup)
		{
			DestroyImmediate(rankupPopup);
			rankupPopup = null;
		}

		if (isStartBGM)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM/MainTheme", true, 0.3f, 0.3f);
		}
        
		SwitchFriendRequest switchFriendRequest = this.transform.GetComponent<SwitchFriendRequest>();
		switchFriendRequest.SwitchFriendRequestPath();
	}

    /// <summary>
    /// Chooses the range for the next gauge segment, using fractions of a rank. Example with two
    /// ranks gained: the first segment runs from the old fraction to full, the second from empty to
    /// full, and once the count reaches 0 the last runs from empty to the new fraction. With no
    /// rank-up, one segment runs from the old fraction to the new one.
    /// </summary>
    private void SetMoveExpGaugeSize()
    {
        if (levelUpCount > 0)
        {
            if (levelUpCount == levelUpNum)
            {
                float lastlevel_tmpLength = ((float)dataContainer.resultData.boforeExp - (float)dataContainer.resultData.beforeCurrentExp) / ((float)dataContainer.resultData.beforeNextExp - (float)dataContainer.resultData.beforeCurrentExp);
                StartCoroutine(MoveExpGauge(lastlevel_tmpLength, 1));
            }
            else
            {
                StartCoroutine(MoveExpGauge(0, 1));
            }
        }
        else
        {
            float tmpLength = ((float)dataContainer.resultData.boforeExp - (float)dataContainer.resultData.beforeCurrentExp) / ((float)dataContainer.resultData.beforeNextExp - (float)dataContainer.resultData.beforeCurrentExp);

            expLength = ((float)dataContainer.userData.Exp - (float)dataContainer.userData.CurrentRankExp) / ((float)dataContainer.userData.NextRankExp - (float)dataContainer.userData.CurrentRankExp);

            if (levelUpNum == 0)
            {
                StartCoroutine(MoveExpGauge(tmpLength, expLength));
            }
            else
            {
                StartCoroutine(MoveExpGauge(0, expLength));
            }
        }
    }

    IEnumerator MoveExpGauge(float min, float max)
    {
        float nowPoint = min;
        // Stepping by the span times deltaTime makes each segment take about one second, whatever
        // its length; if min is not below max, the loop is skipped.
        float def = max - min;

        expGauge.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(GAUGE_MIN_WIDTH, GAUGE_MAX_WIDTH, nowPoint), expGauge.rectTransform.sizeDelta.y);

        while (nowPoint < max)
        {
            nowPoint += def * Time.deltaTime;
            expGauge.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(GAUGE_MIN_WIDTH, GAUGE_MAX_WIDTH, nowPoint), expGauge.rectTransform.sizeDelta.y);
            yield return null;
        }

        // The recursion stops once this count goes negative, so there are levelUpNum plus one
        // segments in all.
        levelUpCount--;
        // Only a segment that ends at full asks for the popup, and ShowRankUpMessage still
        // requires a positive rankUp.
        if (max == 1)
        {
            //次のレベルに行くときは一瞬リセットを見せる
            ShowRankUpMessage();
        }

        if (levelUpCount >= 0) SetMoveExpGaugeSize();
        else stopExpGauge();
    }

    private void stopExpGauge()
    {
        StopCoroutine("MoveExpGauge");

        // Sets the gauge to the exact final fraction, because the per-frame steps can overshoot
        // max slightly.
        expGauge.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(GAUGE_MIN_WIDTH, GAUGE_MAX_WIDTH, expLength), expGauge.rectTransform.sizeDelta.y);
        expParam.text = (dataContainer.userData.NextRankExp - dataContainer.userData.Exp).ToString();
		nextButton.interactable = true;
    }
}
