/*
 * Shows or hides one blocking object, either directly or through a counter so that overlapping
 * block requests keep it shown until each has been released.
 */
using UnityEngine;

public class ButtonBlocker : MonoBehaviour {
    [SerializeField]
    private GameObject blockObject;

    private int multiCnt;

    private void Start()
    {
        blockObject.SetActive(false);
    }

    public void ButtonBlock(bool active)
    {
        if (blockObject == null)
        {
            return;
        }

        blockObject.SetActive(active);
    }

    public void MultiButtonBlock(bool active)
    {
        if (active)
        {
            multiCnt++;
        }
        else
        {
            multiCnt--;
        }

        // The counter is not clamped, so two true calls and one false leave 1 and the object stays
        // shown.
        if (multiCnt <= 0)
        {
            blockObject.SetActive(false);
        }
        else
        {
            blockObject.SetActive (true);
        }
    }
}
