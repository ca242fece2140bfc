/*
 * Holds an inspector-set flash gain value, exposed read-write through the FlashGain property.
 */
using UnityEngine;
public class IconFlashControl : MonoBehaviour {
    [SerializeField]
    private float flashGain;

    public float FlashGain {
        set {
            flashGain = value;
        }
        get {
            return flashGain;
        }
    }
}
