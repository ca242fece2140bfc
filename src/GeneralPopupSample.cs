/*
 * Opens a sample one-button popup. It needs a GeneralPopup component on the same GameObject.
 */
using UnityEngine;

public class GeneralPopupSample : MonoBehaviour
{
    public GeneralPopupSample()
    {

    }

    public void ShowPopup()
    {
        GeneralPopup generalPopup = this.gameObject.GetComponent<GeneralPopup>();

        string mainText = "あいうえお\nあいうえおあいうえお\nあいうえお\nあいうえお\nあいうえお";
        string okButtonText = "オッケ～";

		generalPopup.OpenGeneralPopup(mainText, okButtonText);
    }
}
