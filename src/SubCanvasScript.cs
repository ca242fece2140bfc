/*
 * At Start, makes this object its own nested canvas that can receive UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubCanvasScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();
    }
	
	
}
