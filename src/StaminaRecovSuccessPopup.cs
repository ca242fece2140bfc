/*
 * Fills the two labels once, in Start, with the before and after stamina values from
 * DataContainer; later changes to those values are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaminaRecovSuccessPopup : MonoBehaviour
{
    [SerializeField]
    private Text beforeStamina;

    [SerializeField]
    private Text afterStamina;

    private void Start()
    {
        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        this.beforeStamina.text = dataContainer.userData.BeforeStamina.ToString();
        this.afterStamina.text = dataContainer.userData.AfterStamina.ToString();
    }
}
