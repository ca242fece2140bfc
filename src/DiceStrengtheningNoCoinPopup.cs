/*
 * A not-enough-coins popup. On Start it moves itself under the strengthening confirm popup, found
 * by path, and its OK button sends the user to the coin shop through that popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceStrengtheningNoCoinPopup : MonoBehaviour
{
    private Transform dicePopupTransform;

    private DiceStrengtheningConfirmPopup dicePopup;

    void Start()
    {
        dicePopupTransform = GameObject.Find("MainCanvas/PanelRoot/DiceStrengtheningConfirmPopup").transform;
        // Passing false keeps the popup's local layout instead of its world position.
        transform.SetParent(dicePopupTransform, false);
        dicePopup = dicePopupTransform.GetComponent<DiceStrengtheningConfirmPopup>();
    }

    public void OnClickOKButton()
    {
        dicePopup.GoToCoinShop();
    }

}
