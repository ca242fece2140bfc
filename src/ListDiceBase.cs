/*
 * Drives one dice cell in a list, shown either as a browse list or as a picker for changing a
 * character's dice. DiceBaseInit caches the shared DataContainer and must run before
 * SetDiceBaseParam, which reads it to decide whether the cell can be chosen. Releasing a touch
 * runs DiceBaseAction, which either opens a detail popup or writes the choice into diceListData
 * and tells the change-dice window. A hold hands off to SetListDiceId instead.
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

public class ListDiceBase : InputTouchBase
{
	[SerializeField] private Text diceLevelTxt;
	[SerializeField] private Text diceLevelParam;
	[SerializeField] private Image diceImage;
	[SerializeField] private GameObject equipmentText;
	[SerializeField] private GameObject disableImage;
	[SerializeField] private GameObject favoriteImage;
	[SerializeField] private bool isStrengthening;
	[SerializeField] private RawImage iconLight;
	[SerializeField] private Image frame;
	[SerializeField] private GameObject selectImage;
	/// <summary>
	/// Index into diceListData.userDices. SetDiceBaseParam sets it, and the DiceSelect checks and
	/// actions index with it.
	/// </summary>
	[NonSerialized] public int diceListNum;
	[NonSerialized] public int userDiceId;
	[NonSerialized] public bool isSelect;

	private TransitionButton transitionButton;
    private DataContainer dataContainer;
    private eBaseType diceBaseType;
    private int diceBasicId;
    /// <summary>
    /// False marks the cell as not selectable in DiceSelect mode, and DiceBaseAction then only
    /// logs.
    /// </summary>
    private bool isAction;
    private IconFlashControl iconFlashCtrl;

    public void DiceBaseInit(IconFlashControl flashCtrl)
	{
		Debug.Log("ListDiceBase::DiceBaseInit()");
        iconFlashCtrl = flashCtrl;
		isSelect = false;
        isAction = true;
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		disableImage.SetActive(false);
		equipmentText.SetActive (false);
		selectImage.SetActive (false);
	}

    /// <summary>
    /// Loops without end once started, copying the shared FlashGain into the vertical UV offset of
    /// the light overlay each frame, so cells sharing one IconFlashControl flash in step.
    /// </summary>
    IEnumerator IEIconFlash()
    {
        bool isLoop = true;
        while (isLoop)
        {
            iconLight.uvRect = new Rect(iconLight.uvRect.x, iconFlashCtrl.FlashGain, iconLight.uvRect.width, iconLight.uvRect.height);
            yield return null;
        }
    }

    public void SetDiceBaseParam(int setDiceId, int setDiceLevel, int setDiceBasicId, eBaseType baseType, string setDiceName, string imageID, int diceNum
        , int favoriteFlag, int jobId)
	{
        Debug.Log ("ListDiceBase::SetDiceBaseParam()");
        Debug.Log ("ListDiceBase::SetDiceBaseParam() imageID:" + imageID);
		diceImage.sprite = ResourceManager.Instance.GetSprite(imageID);
        diceBaseType = baseType;
        diceBasicId = setDiceBasicId;
		userDiceId = setDiceId;
		diceListNum = diceNum;
        if (jobId != 0)
        {
            frame.sprite = ResourceManager.Instance.GetSprite ("UI_Party", "UIParty_ListWindow_DiceBaseFrameJob");
        }
        else
        {
            frame.sprite = ResourceManager.Instance.GetSprite ("UI_Party", "UIParty_ListWindow_DiceBaseFrameNormal");
        }
		// Basic id 1 gets no level text at all. Any other die shows "Lv." with its level, or "MAX"
		// in gold when the level equals diceLevelMaxNum.
		if(setDiceBasicId == 1)
		{
			diceLevelTxt.text = string.Empty;
			diceLevelParam.text = string.Empty;
		}else{
			diceLevelTxt.text = "Lv.";
			if(ConstantValue.Party.diceLevelMaxNum == setDiceLevel){
				diceLevelParam.text = "MAX";
				diceLevelParam.color = new Color(1f,0.87f,0f,1f);
			}else{
				diceLevelParam.text = setDiceLevel.ToString();
				diceLevelParam.color = Color.white;
			}
		}
		if(favoriteFlag == 1){
			favoriteImage.SetActive (true);
		}else{
			favoriteImage.SetActive (false);
		}
        Debug.Log ("ListDiceBase::SetDiceBaseParam() baseType:" + baseType);
		switch (baseType) {
		case eBaseType.list:
            isAction = true;
			disableImage.SetActive (false);
			gameObject.GetComponent<Image> ().color = Color.clear;
			break;
		case eBaseType.DiceSelect:
            // A die counts as the one already equipped if either its basic id or its user id
            // matches equipmentDiceId. It stays visible but locked, and its index is saved as
            // beforeDiceNum for the swap.
            if ((setDiceBasicId == dataContainer.diceListData.equipmentDiceId) || (setDiceId == dataContainer.diceListData.equipmentDiceId)) {
                isAction = false;
                disableImage.SetActive(true);
                dataContainer.diceListData.beforeDiceNum = diceListNum;
                equipmentText.SetActive(true);
            } else if (setDiceBasicId != 1 && !dataContainer.diceListData.isFriend) {
                // A die whose basic id is already in a slot of the selected deck is locked and
                // tinted red.
                bool findDice = FindDiceOverlap();
                if(findDice){
                    isAction = false;
                    disableImage.SetActive(true);
                    gameObject.GetComponent<Image> ().color = Color.red;
                    equipmentText.SetActive(false);
                }else{
                    // Job id 0 is usable by any character. A job die is usable only when it
                    // matches the selected character's job or base job.
                    if (dataContainer.diceListData.userDices[diceListNum].jobId != 0) {
                        if (dataContainer.diceListData.userDices[diceListNum].jobId == dataContainer.diceListData.selectCharaJobId || dataContainer.diceListData.userDices[diceListNum].jobId == dataContainer.diceListData.selectCharaBaseJobId) {
                            isAction = true;
                            disableImage.SetActive (false);
                            gameObject.GetComponent<Image> ().color = Color.clear;
                            equipmentText.SetActive (false);
                        } else {
                            isAction = false;
                            disableImage.SetActive (true);
                            gameObject.GetComponent<Image> ().color = Color.red;
                            equipmentText.SetActive (false);
                        }
                    } else {
                        isAction = true;
                        disableImage.SetActive (false);
                        gameObject.GetComponent<Image> ().color = Color.clear;
                        equipmentText.SetActive (false);
                    }
                }
            }else {
                isAction = true;
                disableImage.SetActive(false);
                gameObject.GetComponent<Image>().color = Color.clear;
                equipmentText.SetActive(false);
            }
			// Marks the cell matching the current selection, whether or not it is locked.
			if(dataContainer.diceListData.selectDiceListNum == diceListNum){
				selectImage.SetActive(true);
			}else{
				selectImage.SetActive(false);
			}
			break;
		default:
			Debug.LogError("ListDiceBase::SetDiceBaseParam() eBaseType:" + baseType);
			break;
		}
	}

    private bool FindDiceOverlap()
    {
        for (var i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
        {
            // Compares this cell's basic id with each of the deckCharaMaxNum slot dice ids of the
            // deck at SelectDeckNum, returning on the first match.
            if(diceBasicId == dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters [i].diceId){
                return true;
            }
        }
        return false;
    }

    public void DiceBaseAction()
	{
		Debug.Log ("ListDiceBase::DiceBaseAction() baseType:" + diceBaseType);
		switch (diceBaseType) {
		case eBaseType.list:
            dataContainer.listWindowData.isUpdateListAction = true;
            dataContainer.diceListData.isConnected = false;
			dataContainer.diceListData.selectDiceListNum = diceListNum;
			// Stops list flicking in whichever of the two list windows is found, checking
			// ListWindow first, before the detail popup opens.
			if(GameObject.Find ("ListWindow") != null){
				GameObject.Find ("ListWindow").GetComponent<ShowListWindow> ().shiftListWindow.SetFlickStop (true);
			}else if (GameObject.Find ("StrengtheningSelect") != null) {
				GameObject.Find ("StrengtheningSelect").GetComponent<ShowListWindow> ().shiftListWindow.SetFlickStop (true);
			}
			transitionButton = GetComponent<TransitionButton>();
			transitionButton.TransitionMode = TransitionMode.OpenPopup;
			transitionButton.Path = "SamplePanels/Main/Party/Popup/DiceDetailPopup";
			transitionButton.DoTransition();
			break;
		case eBaseType.DiceSelect:
			// Fills the selection fields before calling UpdateDiceListAction and AfterDiceChange,
			// so they hold this die when those calls run.
			if (isAction) {
				dataContainer.diceListData.selectDiceName = dataContainer.diceListData.userDices[diceListNum].name;
				dataContainer.diceListData.selectDiceId = userDiceId;
                dataContainer.diceListData.afterDiceNum = diceListNum;
                dataContainer.diceListData.selectDiceListNum = diceListNum;
				dataContainer.listWindowData.UpdateDiceListAction();
				GameObject.Find ("ChangeDice").GetComponent<ShowChangeDiceWindow> ().AfterDiceChange ();
			} else {
				Debug.Log ("ListDiceBase::DiceBaseAction() isAction:" + isAction);
			}
			break;
		default:
			Debug.LogError("ListDiceBase::DiceBaseAction() eBaseType:" + diceBaseType);
			break;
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

	/// <summary>
	/// Releasing a touch runs the action for the cell's current mode.
	/// </summary>
	public override void OnTouchRelease (TouchInfo info)
	{
		DiceBaseAction ();
	}

	public override void OnTouchHold (TouchInfo info)
	{
		gameObject.GetComponent<SetListDiceId> ().SetId ();
	}

	#endregion
}
