/*
 * Forwards a back action to the done-button handler of the object named ChangeDice.
 */
using UnityEngine;

public class FindDiceBack:MonoBehaviour {

    public void FindDiceBackAction() {
        GameObject.Find("ChangeDice").GetComponent<ChangeDice>().OnClickDoneButton();
    }
}
