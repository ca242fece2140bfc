/*
 * Two checks on the player's sapphire count. One turns a Text red at Start when the count is zero.
 * The other uses the same test to pick the failure or success stamina-recovery popup path and
 * starts that transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchSapphireColor : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (SingletonMonoBehaviour<DataContainer>.Instance.userData.Sapphire == 0)
        {
            this.gameObject.GetComponent<Text>().color = Color.red;
        }
    }
}

public class SwitchStaminaPopup : MonoBehaviour
{
    public void SwitchStaminaPopupRun()
    {
        if (SingletonMonoBehaviour<DataContainer>.Instance.userData.Sapphire == 0)
        {
            this.gameObject.GetComponent<TransitionButton>().Path = "SamplePanels/Main/Header/Popup/StaminaRecovFailPopup";
            Debug.Log("SapphireNone");
        }
        else
        {
            // Any nonzero count, including a negative one, takes the success path.
            this.gameObject.GetComponent<TransitionButton>().Path = "SamplePanels/Main/Header/Popup/StaminaRecovSuccessPopup";
            Debug.Log("SapphireExist");
        }
        Debug.Log("path:" + this.gameObject.GetComponent<TransitionButton>().Path);
        this.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
