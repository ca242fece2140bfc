/*
 * A not-enough-dice popup. On Start it moves itself under the strengthening confirm popup, found
 * by path. OK goes to the dice shop and Cancel fires that popup's own close transition.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

public class DiceStrengtheningNoDicePopup : MonoBehaviour
{
    private Transform dicePopupTransform;

    private DiceStrengtheningConfirmPopup dicePopup;

    void Start()
    {
        dicePopupTransform = GameObject.Find("MainCanvas/PanelRoot/DiceStrengtheningConfirmPopup").transform;
        // Passing false keeps local layout values rather than preserving the world position.
        transform.SetParent(dicePopupTransform, false);
        dicePopup = dicePopupTransform.GetComponent<DiceStrengtheningConfirmPopup>();
    }

    public void OnClickOKButton()
    {
        dicePopup.GoToDiceShop();
    }

    public void OnClickCancelButton()
    {
        dicePopup.CloseWindow();
    }

}
