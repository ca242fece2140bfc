using UnityEngine;

/// <summary>
/// The shine on a list icon, as four edge strengths from 0 (no shine) to 1 (full shine).
/// ListIconFadeController adds it to the icon and sweeps the shine across: left and top rise, then
/// right and bottom, then left and top fall, then right and bottom. This class only holds the
/// strengths: drawing the shine over the icon is the renderer's part, and nothing is drawn here.
/// </summary>
public class ListIconFader : MonoBehaviour
{
	private float alphaLeft;
	private float alphaTop;
	private float alphaRight;
	private float alphaBottom;

	/// <summary>Shine at the left edge, kept within 0 to 1.</summary>
	public float AlphaLeft
	{
		get { return alphaLeft; }
		set { alphaLeft = Mathf.Clamp01(value); }
	}

	/// <summary>Shine at the top edge, kept within 0 to 1.</summary>
	public float AlphaTop
	{
		get { return alphaTop; }
		set { alphaTop = Mathf.Clamp01(value); }
	}

	/// <summary>Shine at the right edge, kept within 0 to 1.</summary>
	public float AlphaRight
	{
		get { return alphaRight; }
		set { alphaRight = Mathf.Clamp01(value); }
	}

	/// <summary>Shine at the bottom edge, kept within 0 to 1.</summary>
	public float AlphaBottom
	{
		get { return alphaBottom; }
		set { alphaBottom = Mathf.Clamp01(value); }
	}
}
