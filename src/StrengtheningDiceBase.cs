/*
 * Drives one dice cell on the strengthening screen, showing how many copies count toward the next
 * level and whether the user can pay for it. StrengtheningDiceBaseInit must run before
 * SetStrengtheningDiceBaseParam, which reads DataContainer and stores diceCount and
 * strengtheningFlag for the tap handler. A tap first marks a die as chosen through selectedFlag in
 * userDices. A second tap on the chosen die opens the confirm popup, and the list in
 * StrengtheningSelect is then redrawn.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Beltelio;
using Utage;
using System.IO;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using AdvDefine;

public class StrengtheningDiceBase : InputTouchBase
{
	[SerializeField] private Text diceCountParam;
	[SerializeField] private Text diceLevelTextParam;
	[SerializeField] private Text diceLevelParam;
	[SerializeField] private Text levelUpCoinParam;
	[SerializeField] private Image diceImage;
	[SerializeField] private Image diceStrengtheningGauge;
	[SerializeField] private GameObject maxImage;
	[SerializeField] private GameObject levelUpObj;
	[SerializeField] private GameObject favoriteImage;
	[SerializeField] private RawImage iconLight;
	[SerializeField] private Image frame;
	[SerializeField] private GameObject maxGaugeImage;
	[SerializeField] private GameObject notStrengtheningImage;
	[NonSerialized] public int diceListNum;
	[NonSerialized] public int userDiceId;
	[NonSerialized] public bool isSelect;
    [NonSerialized] public bool levelUpFlg;

	private TransitionButton transitionButton;
    private DataContainer dataContainer;
    /// <summary>
    /// Copies counting toward the current level. It is set to 1 for dice that cannot be
    /// strengthened.
    /// </summary>
    private int diceCount;
    private float diceStrengtheningLength;
    /// <summary>
    /// True when the user's coins cover levelUpCoin.
    /// </summary>
    private bool strengtheningFlag;
    private IconFlashControl iconFlashCtrl;

    public void StrengtheningDiceBaseInit(IconFlashControl flashCtrl)
	{
		Debug.Log ("StrengtheningDiceBase::StrengtheningDiceBaseInit()");
        iconFlashCtrl = flashCtrl;
        isSelect = false;
        strengtheningFlag = false;
		maxImage.SetActive (false);
		levelUpObj.SetActive (false);
		notStrengtheningImage.SetActive (false);
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		diceStrengtheningGauge.transform.localScale = new Vector3(1,1,1);
	}

    IEnumerator IEIconFlash()
    {
        bool isLoop = true;
        while (isLoop)
        {
            iconLight.uvRect = new Rect(iconLight.uvRect.x, iconFlashCtrl.FlashGain, iconLight.uvRect.width, iconLight.uvRect.height);
            yield return null;
        }
    }

	public void SetStrengtheningDiceBaseParam(int setDiceId, int setDiceCount, 
        int setDiceBasicId, string setDiceName, string imageID, int diceNum,
        int favoriteFlag, int setDiceLevel, int levelUpCoin, int jobId)
	{
        Debug.Log ("StrengtheningDiceBase::SetStrengtheningDiceBaseParam() imageID:" + imageID);
        diceImage.sprite = ResourceManager.Instance.GetSprite(imageID);
        userDiceId = setDiceId;
        diceListNum = diceNum;
		diceLevelParam.text = setDiceLevel.ToString();
		if(jobId != 0){
			frame.sprite = ResourceManager.Instance.GetSprite ("UI_Party", "UIParty_ListWindow_DiceBaseFrameJob");
		} else {
			frame.sprite = ResourceManager.Instance.GetSprite ("UI_Party", "UIParty_ListWindow_DiceBaseFrameNormal");
		}

        // selectedFlag 1 marks the die picked by a first tap and shows its level-up marker.
        if (dataContainer.diceListData.userDices[diceListNum].selectedFlag == 1)
        {
            levelUpObj.SetActive(true);
        }
        else
        {
            levelUpObj.SetActive(false);
        }
		
        levelUpCoinParam.text = levelUpCoin.ToString();

        // Coins below the cost turn the price red, and the second tap then only logs instead of
        // opening the popup.
        if (dataContainer.userData.Coin < levelUpCoin)
        {
            levelUpCoinParam.color = Color.red;
            strengtheningFlag = false;
        }
        else
        {
            levelUpCoinParam.color = Color.white;
            strengtheningFlag = true;
        }

		if(favoriteFlag == 1){
			favoriteImage.SetActive (true);
		}else{
			favoriteImage.SetActive (false);
		}
		// Basic id 1 and max-level dice set diceCount to 1, so a tap ends in the lack branch
		// whenever diceStrengtheningMaxNum is above 1.
		if(setDiceBasicId == 1)
		{
			diceLevelTextParam.text = string.Empty;
			diceLevelParam.text = string.Empty;
			maxImage.SetActive (false);
			notStrengtheningImage.SetActive (true);
			diceCountParam.text = "-";
			diceCount = 1;
			gameObject.GetComponent<Button> ().interactable = true;
			gameObject.GetComponent<Image> ().color = Color.clear;
			levelUpFlg = false;
		}else{
			diceLevelTextParam.text = "Lv.";
			if (ConstantValue.Party.diceLevelMaxNum <= setDiceLevel) {
				diceLevelParam.text = "MAX";
				diceLevelParam.color = Color.red;
				notStrengtheningImage.SetActive (true);
				diceCountParam.text = "-";
				diceCount = 1;
				levelUpFlg = false;
			} else {
                diceLevelParam.text = setDiceLevel.ToString();
				diceLevelParam.color = Color.white;
                // Removes ten copies for each level already gained. Example: level 3 with 25
                // copies leaves 25-20 = 5 toward level 4.
                setDiceCount -= (setDiceLevel - 1) * 10;
				diceCountParam.text = setDiceCount.ToString () + "/" + ConstantValue.Party.diceStrengtheningMaxNum.ToString();
                diceCount = setDiceCount;
				maxImage.SetActive (false);
				notStrengtheningImage.SetActive (false);
				// Gauge fill is that count over diceStrengtheningMaxNum. At or above 1 it is
				// clamped, and the full-gauge image and levelUpFlg are set in place of scaling the
				// bar.
				diceStrengtheningLength = (float)setDiceCount / ConstantValue.Party.diceStrengtheningMaxNum;
				if (1f <= diceStrengtheningLength) {
					diceStrengtheningLength = 1f;
					maxGaugeImage.SetActive(true);
					levelUpFlg = true;
				} else {
					maxGaugeImage.SetActive(false);
					levelUpFlg = false;
					diceStrengtheningGauge.transform.localScale = new Vector3(diceStrengtheningLength,1,1);
				}
			}
			gameObject.GetComponent<Button> ().interactable = true;
			gameObject.GetComponent<Image> ().color = Color.clear;
		}
	}

    public void StrengtheningDiceBaseAction()
    {
        Debug.Log("StrengtheningDiceBase::StrengtheningDiceBaseAction()");
        // Only dice with enough copies react to a tap.
        if (diceCount >= ConstantValue.Party.diceStrengtheningMaxNum)
        {
            if (dataContainer.diceListData.userDices[diceListNum].selectedFlag == 1)
            {
                if (strengtheningFlag)
                {
                    transitionButton = GetComponent<TransitionButton>();
                    transitionButton.TransitionMode = TransitionMode.OpenPopup;
                    transitionButton.Path = "SamplePanels/Main/Party/Popup/DiceStrengtheningConfirmPopup";
                    // Stores the chosen index and id before DoTransition and clears the flag
                    // after, so the die leaves the chosen state once the popup is opened.
                    dataContainer.diceListData.selectDiceListNum = diceListNum;
                    dataContainer.diceListData.selectDiceId = userDiceId;
                    transitionButton.DoTransition();
                    dataContainer.diceListData.userDices[diceListNum].selectedFlag = 0;
                }
                else
                {
                    Debug.Log("StrengtheningDiceBase::StrengtheningDiceBaseAction() coin is few");
                }

            }
            else
            {
                // Clears the first other die found with the flag set, then flags this one, keeping
                // one choice at a time.
                for (var i = 0; i < dataContainer.diceListData.userDices.Length; i++)
                {
                    if (dataContainer.diceListData.userDices[i].selectedFlag == 1)
                    {
                        dataContainer.diceListData.userDices[i].selectedFlag = 0;
                        break;
                    }
                }
                dataContainer.diceListData.userDices[diceListNum].selectedFlag = 1;
                Debug.Log("StrengtheningDiceBase::StrengtheningDiceBaseAction() selected diceNum:" + diceListNum);
            }
            // Redraws the list so the level-up marker follows the new choice.
            GameObject.Find("StrengtheningSelect").GetComponent<DiceList>().PublicUpdateList();
        }
        else
        {
            Debug.Log("StrengtheningDiceBase::StrengtheningDiceBaseAction() Lack Dice");
        }
    }

	#region UNITY_METHOD

	public override UnityEngine.Collider2D TouchCollider2d
	{
		get { return GetComponent<Collider2D>(); }
	}

	public override bool IsHoldTouchEnable ()
	{
		return true;
	}

	public override void OnTouchRelease (TouchInfo info)
	{
        StrengtheningDiceBaseAction ();
	}

	public override void OnTouchHold (TouchInfo info)
	{
		gameObject.GetComponent<SetListDiceId> ().SetId ();
	}

	#endregion
}
