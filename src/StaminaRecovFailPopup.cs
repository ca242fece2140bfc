/*
 * Sets the shop's scroll target to sapphires in the shared DataContainer before it fires the shop
 * button, so the value is in place when the transition runs.
 */
using UnityEngine;

public class StaminaRecovFailPopup : MonoBehaviour
{
    [SerializeField]
    private TransitionButton shopButton;

    public void OnClickBuySapphire()
    {
        UnityEngine.Debug.Log("StaminaRecovFailPopup::OnClickBuySapphire()");
        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        dataContainer.shopData.ScrollTarget = eScrollTarget.Sapphire;
        this.shopButton.DoTransition();
    }
}
