/*
 * Stores a popup's text and callbacks in fields and then asks TransitionManager to open a
 * one-button or two-button popup prefab, passing this GameObject. The opened popup can read the
 * stored values through the read-only properties. The shorter overloads forward to the two full
 * versions and use the current field values as defaults.
 */
using UnityEngine;
using System;

/// <summary>
/// 汎用ポップアップ
/// </summary>
public class GeneralPopup : MonoBehaviour
{
    private System.Action onOkButton = null;
    private System.Action onNgButton = null;
    private string oneButtonPopupPath = "GeneralPopup/OneButtonPopup";
    private string twoButtonPopupPath = "GeneralPopup/TwoButtonPopup";
    private string mainText = string.Empty;
    private string okButtonText = "OK";
    private string ngButtonText = "Cancel";

    public string MainText { get { return mainText; } }
    public string OkButtonText { get { return okButtonText; } }
    public string NgButtonText { get { return ngButtonText; } }
    public System.Action OnOkButton { get { return onOkButton; } }
    public System.Action OnNgButton { get { return onNgButton; } }

    public void OpenGeneralPopup(string mainText)
    {
        // The default is the last stored OK text, not always "OK". After OpenGeneralPopup("a",
        // "Yes"), a later OpenGeneralPopup("b") shows "Yes".
        OpenGeneralPopup(mainText, okButtonText, null);
    }

    public void OpenGeneralPopup(string mainText, string okButtonText)
    {
        OpenGeneralPopup(mainText, okButtonText, null);
    }

    public void OpenGeneralPopup(string mainText, string okButtonText, System.Action onOkButton)
    {
		// The one-button path passes the current ngButtonText and onNgButton back in unchanged, so
		// values from an earlier two-button popup stay stored.
		StorePopupData(mainText, okButtonText, ngButtonText, onOkButton, onNgButton);

		SingletonMonoBehaviour<TransitionManager>.Instance.OpenPopup(oneButtonPopupPath, this.gameObject);
    }

    public void OpenGeneralPopup(string mainText, System.Action onOkButton)
    {
        // This overload opens the two-button popup with the last stored cancel text and no cancel
        // callback.
        OpenGeneralPopup(mainText, okButtonText, ngButtonText, onOkButton, null);
    }

    public void OpenGeneralPopup(string mainText, string okButtonText, string ngButtonText, System.Action onOkButton)
    {
        OpenGeneralPopup(mainText, okButtonText, ngButtonText, onOkButton, null);
    }

	public void OpenGeneralPopup(string mainText, string okButtonText, string ngButtonText, System.Action onOkButton, System.Action onNgButton)
    {
        StorePopupData(mainText, okButtonText, ngButtonText, onOkButton, onNgButton);

        SingletonMonoBehaviour<TransitionManager>.Instance.OpenPopup(twoButtonPopupPath, this.gameObject);
	}

	/// <summary>
	/// Every open call overwrites all five fields, so only one popup's data is held at a time.
	/// </summary>
	private void StorePopupData(string mainText, string okButtonText, string ngButtonText, System.Action onOkButton, System.Action onNgButton)
	{
		this.mainText = mainText;
		this.okButtonText = okButtonText;
		this.ngButtonText = ngButtonText;
		this.onOkButton = onOkButton;
		this.onNgButton = onNgButton;
	}
}
