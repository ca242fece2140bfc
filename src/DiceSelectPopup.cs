/*
 * Closes or confirms the dice detail popup by delegating to
 * DispDiceDetail.ChangeFavoriteStateAndTransition, passing 1 for close and 0 for equip.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceSelectPopup : MonoBehaviour
{
    [SerializeField] private DispDiceDetail dispDiceDetail;

    public void CloseWindow()
    {
        Debug.Log("DiceSelectPopup::CloseWindow()");

        // Re-enables flicking on whichever list window is present, checking ListWindow first. If
        // neither exists, only the detail call runs.
        if (GameObject.Find("ListWindow") != null)
        {
            GameObject.Find("ListWindow").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(false);
        }else if(GameObject.Find("StrengtheningSelect") != null)
        {
            GameObject.Find("StrengtheningSelect").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(false);
        }
        
        dispDiceDetail.ChangeFavoriteStateAndTransition(1);
    }

    public void EquipButtonAction()
    {
        Debug.Log("DiceSelectPopup::EquipButtonAction()");
        dispDiceDetail.ChangeFavoriteStateAndTransition(0);
    }
}
