/*
 * Drives one item cell in a list that either opens an item popup or lets the user pick items and
 * quantities to sell. ItemBaseInit must run first to cache DataContainer. SetItemBaseParam then
 * draws the cell from the per-index arrays itemSelectedCount and isSelected in listWindowData, and
 * ItemBaseAction changes those same arrays on release. Selection state therefore lives in
 * listWindowData, not in the cell, so it carries over when cells are refilled.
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

public class ListItemBase : InputTouchBase
{
	[SerializeField] private GameObject disableImage;
	[SerializeField] private Image favoriteImage;
	[SerializeField] private Text itemIdParam;
	[SerializeField] private Text itemCountParam;
	[SerializeField] private Image itemImage;
	[SerializeField] private Image viewImage;
	[SerializeField] private GameObject sellMark;
	[SerializeField] private Text selectedCountParam;
    [SerializeField] private RawImage iconLight;
    /// <summary>
    /// Index into userItems and the listWindowData selection arrays, so it must stay within their
    /// bounds.
    /// </summary>
    [NonSerialized] public int itemListNum;
    [NonSerialized] public int userItemId;
    [NonSerialized] public bool isSelect;

    private TransitionButton transitionButton;
    private DataContainer dataContainer;
    private eBaseType itemBaseType;
    private bool isAction;
    private IconFlashControl iconFlashCtrl;

    public void ItemBaseInit(IconFlashControl flashCtrl)
	{
		Debug.Log ("ListItemBase::ItemBaseInit()");
        iconFlashCtrl = flashCtrl;
        isAction = true;
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		sellMark.SetActive(false);
		disableImage.SetActive (false);
	}
	
    /// <summary>
    /// Same endless flash loop as the other list cells, driving the light overlay's vertical UV
    /// offset from FlashGain each frame.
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


	public void SetItemBaseParam(int setItemId, int setItemCount, eBaseType baseType, string imageID, int favoriteFlag, int itemNum, int lockedFlag)
	{
        Debug.Log ("ListItemBase::SetItemBaseParam() imageID:" + imageID);
		itemImage.sprite = ResourceManager.Instance.GetSprite(imageID);
		itemIdParam.text = setItemId.ToString ();
		itemCountParam.text = setItemCount.ToString ();
        itemBaseType = baseType;
		userItemId = setItemId;
		itemListNum = itemNum;
		// Shows the sell count and dims the cell whenever a count is stored, before the mode is
		// checked.
		if(dataContainer.listWindowData.itemSelectedCount [itemListNum] == 0){
			selectedCountParam.text = string.Empty;
			sellMark.SetActive(false);
			disableImage.SetActive (false);
		}else{
			selectedCountParam.text = dataContainer.listWindowData.itemSelectedCount [itemListNum].ToString();
			sellMark.SetActive(true);
			disableImage.SetActive(true);
		}
		if(favoriteFlag == 1){
			favoriteImage.gameObject.SetActive (true);
		}else{
			favoriteImage.gameObject.SetActive (false);
		}
        Debug.Log ("ListItemBase::SetItemBaseParam() baseType:" + baseType);
		switch (baseType) {
		case eBaseType.list:
            break;
		case eBaseType.Sell:
			bool lockFlag = false;
			// Locked items (lockedFlag 1) stay dimmed and ignore taps in Sell mode.
			if(lockedFlag == 1){
				disableImage.SetActive (true);
                isAction = false;
				lockFlag = true;
			}
			if(!lockFlag){
				disableImage.SetActive (false);
                isAction = true;
			}
			SelectedSwitch(dataContainer.listWindowData.isSelected [itemListNum]);
			break;
		default:
			Debug.LogError("ListItemBase::SetItemBaseParam() eBaseType:" + baseType);
			break;
		}
	}

	/// <summary>
	/// Orange tint when selected and clear otherwise. It also copies the value into isSelect.
	/// </summary>
	private void SelectedSwitch(bool selected)
	{
		Debug.Log ("ListItemBase::SelectedSwitch() selected:" + selected);
		isSelect = selected;
		if (isSelect) {
			viewImage.color = new Color(0.92f,0.38f,0f,1f);
		} else {
			viewImage.color = Color.clear;
		}
	}

	public void ItemBaseAction()
	{
		Debug.Log ("ListItemBase::ItemBaseAction() baseType:" + itemBaseType + ", id:" + itemIdParam.text);
		switch (itemBaseType) {
		case eBaseType.list:
            dataContainer.listWindowData.isUpdateListAction = true;
            dataContainer.itemListData.selectItemListNum = itemListNum;
            transitionButton = GetComponent<TransitionButton>();
            transitionButton.TransitionMode = TransitionMode.OpenPopup;
            transitionButton.Path = "SamplePanels/Main/Party/Popup/ItemSelectPopup";
            transitionButton.DoTransition();
            break;
		case eBaseType.Sell:
			if(isAction){
				// Each tap on a selected item adds one, up to the owned count, and the tap after
				// that clears it. Example: owning 3 gives counts 1, 2, 3, then 0 and deselected.
				if (dataContainer.listWindowData.isSelected [itemListNum]) {
					if(dataContainer.listWindowData.itemSelectedCount[itemListNum] < dataContainer.itemListData.userItems [itemListNum].count){
						dataContainer.listWindowData.itemSelectedCount[itemListNum] += 1;
						selectedCountParam.text = dataContainer.listWindowData.itemSelectedCount [itemListNum].ToString();
						sellMark.SetActive(true);
						disableImage.SetActive (true);
					}else{
						dataContainer.listWindowData.isSelected [itemListNum] = false;
						dataContainer.listWindowData.selectedLength--;
						dataContainer.listWindowData.itemSelectedCount [itemListNum] = 0;
						selectedCountParam.text = string.Empty;
						sellMark.SetActive(false);
						disableImage.SetActive (false);
					}
				} else if (ConstantValue.Party.sellItemMaxNum > dataContainer.listWindowData.selectedLength) {
					dataContainer.listWindowData.isSelected [itemListNum] = true;
					dataContainer.listWindowData.selectedLength++;
					selectedCountParam.gameObject.SetActive(true);
					dataContainer.listWindowData.itemSelectedCount[itemListNum] += 1;
					selectedCountParam.text = dataContainer.listWindowData.itemSelectedCount [itemListNum].ToString();
					sellMark.SetActive(true);
					disableImage.SetActive (true);
				} 
				Debug.Log ("ListItemBase::ItemBaseAction() selectedLength:" + dataContainer.listWindowData.selectedLength);
				SelectedSwitch(dataContainer.listWindowData.isSelected [itemListNum]);
				// Refreshes the sell button after every Sell-mode tap on an unlocked item.
				dataContainer.listWindowData.SellButtonSwitchAction();
			}
			break;
		default:
			Debug.LogError("ListItemBase::ItemBaseAction() eBaseType:" + itemBaseType);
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

	public override void OnTouchRelease (TouchInfo info)
	{
		ItemBaseAction ();
	}

	public override void OnTouchHold (TouchInfo info)
	{
		// Only Sell mode responds to a hold, by handing off to SetListItemId.
		switch (itemBaseType) {
		case eBaseType.list:
            break;
		case eBaseType.Sell:
			Debug.Log ("SetListCharaId::SetId()");
			gameObject.GetComponent<SetListItemId> ().SetId ();
			break;
		default:
			Debug.LogError("ListItemBase::ItemBaseAction() eBaseType:" + itemBaseType);
			break;
		}
	}

	#endregion

}
