/*
 * Checks the help list's scroll content every frame. It resets NaN anchored or local positions to
 * zero and clamps the vertical anchored position between zero and the content height.
 */
using UnityEngine;

public class MenuScrollRectChecker : MonoBehaviour
{
	private RectTransform contentTransform;

	private void Start()
	{
		this.contentTransform = base.gameObject.transform.Find("Window/HelpList/Viewport/Content").GetComponent<RectTransform>();
	}

	private void Update()
	{
		if (float.IsNaN(this.contentTransform.anchoredPosition.x) || float.IsNaN(this.contentTransform.anchoredPosition.y))
		{
			this.contentTransform.anchoredPosition = Vector2.zero;
		}
		if (float.IsNaN(this.contentTransform.localPosition.x) || float.IsNaN(this.contentTransform.localPosition.y) || float.IsNaN(this.contentTransform.localPosition.z))
		{
			this.contentTransform.localPosition = Vector3.zero;
		}
		// Both clamps also reset x to 0. For example, y = -15 becomes (0, 0).
		if (this.contentTransform.anchoredPosition.y < 0f)
		{
			this.contentTransform.anchoredPosition = Vector2.zero;
		}
		// With a content height of 800, y = 820 becomes (0, 800).
		if (this.contentTransform.anchoredPosition.y > this.contentTransform.sizeDelta.y)
		{
			this.contentTransform.anchoredPosition = new Vector2(0f, this.contentTransform.sizeDelta.y);
		}
	}
}
