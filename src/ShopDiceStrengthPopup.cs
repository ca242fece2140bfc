/*
 * Shows the name of the dice chosen in the shop, read from the index OnClickDiceButton stored. On
 * confirmation, it sets the list window to show dice and then runs the YES button's transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopDiceStrengthPopup : MonoBehaviour
{
    [SerializeField]
    private Text diceName;

    [SerializeField]
    private TransitionButton YESButton;

    // Use this for initialization
    void Start()
    {
        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        diceName.text = dataContainer.shopData.diceData[dataContainer.shopData.selectedDiceNum].name;
    }


    public void StrengtheningWindowTransition()
    {
        Debug.Log("ShopDiceStrengthPopup::StrengtheningWindowTransition()");
        SingletonMonoBehaviour<DataContainer>.Instance.listWindowData.showListType = eShowListType.dice;
        YESButton.DoTransition();
    }
}
