/*
 * Keeps a scroll content rect in range each frame. It finds the child at ScrollArea/Mask/Content
 * once at Start and resets NaN positions to zero. It also clamps the anchored y between 0 and the
 * content's own height, which also resets x to 0.
 */
using UnityEngine;

public class CommonScrollChecker : MonoBehaviour {

    RectTransform contentTransform;

	// Use this for initialization
	void Start () {
        contentTransform = gameObject.transform.Find ("ScrollArea/Mask/Content").GetComponent<RectTransform>();
    }
	
	// Update is called once per frame
	void Update () {
        if (float.IsNaN(contentTransform.anchoredPosition.x) || float.IsNaN(contentTransform.anchoredPosition.y))
        {
            contentTransform.anchoredPosition = Vector2.zero;
        }

        if (float.IsNaN(contentTransform.localPosition.x) || float.IsNaN(contentTransform.localPosition.y) || float.IsNaN(contentTransform.localPosition.z))
        {
            contentTransform.localPosition = Vector3.zero;
        }

        if (0f > contentTransform.anchoredPosition.y)
        {
            contentTransform.anchoredPosition = Vector2.zero;
        }

        // With a content height of 1200 and a y of 1300, the position becomes (0, 1200).
        if (contentTransform.anchoredPosition.y > contentTransform.sizeDelta.y)
        {
            contentTransform.anchoredPosition = new Vector2(0f, contentTransform.sizeDelta.y);
        }
	}
}
