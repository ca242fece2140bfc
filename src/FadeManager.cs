using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Fades the whole screen to a colour and back, blocks UI input on request, and loads a scene
/// behind a fade. One instance serves the whole app: Instance finds it in the scene or makes it on
/// first use, and it survives scene loads.
/// The screen is covered by a full-screen image on its own canvas. The image's colour is the fade
/// colour and its alpha the fade amount; the image stays up, catching every touch, while the screen
/// is faded at all or while EnableUIBlock(true) is in force.
/// isFadeOut turns true when a fade out has fully covered the screen and stays true until a fade in
/// has fully cleared it, so callers wait with WaitUntil(isFadeOut) after StartFadeOut and with
/// WaitWhile(isFadeOut) after StartFadeIn.
/// </summary>
public class FadeManager : MonoBehaviour
{
	private static FadeManager instance;

	/// <summary>
	/// The one fade manager; made, with its cover, on the first use when the scene has none.
	/// </summary>
	public static FadeManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<FadeManager>();
				if (instance == null)
				{
					// Awake registers the new component as the instance.
					new GameObject("FadeManager").AddComponent<FadeManager>();
				}
			}
			return instance;
		}
	}

	private Image fadeImage;
	private Color fadeColor = Color.black;
	private float fadeAlpha;
	private bool isCovered;
	private bool isUIBlock;
	private Coroutine fadeRoutine;

	/// <summary>
	/// True from the end of a fade out until the end of the next fade in.
	/// </summary>
	public bool isFadeOut
	{
		get { return isCovered; }
	}

	private void Awake()
	{
		// A second fade manager, for example one placed in a scene loaded later, removes itself.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		CreateCover();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Blocks (true) or unblocks (false) all UI input. Independent of fading: an unblocked screen is
	/// still covered while it is faded.
	/// </summary>
	public void EnableUIBlock(bool enable)
	{
		Debug.Log("FadeManager::EnableUIBlock() enable:" + enable);
		isUIBlock = enable;
		UpdateCover();
	}

	/// <summary>
	/// Covers the screen with color over interval seconds, starting from the current fade amount. An
	/// interval of 0 or less covers it at once. isFadeOut turns true when the screen is covered.
	/// </summary>
	public void StartFadeOut(Color color, float interval)
	{
		Debug.Log("FadeManager::StartFadeOut() interval:" + interval);
		fadeColor = color;
		StartFade(1f, interval, null);
	}

	/// <summary>
	/// Clears the screen over interval seconds, starting from the current fade amount, in the colour
	/// of the last fade out. isFadeOut turns false when the screen is clear.
	/// </summary>
	public void StartFadeIn(float interval)
	{
		Debug.Log("FadeManager::StartFadeIn() interval:" + interval);
		StartFade(0f, interval, null);
	}

	/// <summary>
	/// Fades to black over interval seconds, loads the scene, and fades back in over interval
	/// seconds.
	/// </summary>
	public void LoadLevel(string scene, float interval)
	{
		Debug.Log("FadeManager::LoadLevel() scene:" + scene + ", interval:" + interval);
		fadeColor = Color.black;
		StartFade(1f, interval, delegate
		{
			SceneManager.LoadScene(scene);
			StartFade(0f, interval, null);
		});
	}

	/// <summary>
	/// Replaces any fade under way with one towards target (1 covered, 0 clear).
	/// </summary>
	private void StartFade(float target, float interval, Action onEnd)
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
			fadeRoutine = null;
		}
		// A fade out counts as covered only once it is complete, and a fade in as clear only once it
		// is complete, even when the fade starts part way.
		isCovered = target <= 0f;
		if (interval <= 0f)
		{
			SetFade(target);
			if (onEnd != null)
			{
				onEnd();
			}
			return;
		}
		fadeRoutine = StartCoroutine(Fade(target, interval, onEnd));
	}

	/// <summary>
	/// Steps the fade amount towards target at a rate of a full fade per interval seconds, so a fade
	/// that starts half way takes half the time. Real time is used, so a paused game still fades.
	/// </summary>
	private IEnumerator Fade(float target, float interval, Action onEnd)
	{
		SetFade(fadeAlpha);
		while (fadeAlpha != target)
		{
			yield return null;
			SetFade(Mathf.MoveTowards(fadeAlpha, target, Time.unscaledDeltaTime / interval));
		}
		fadeRoutine = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}

	private void SetFade(float alpha)
	{
		fadeAlpha = Mathf.Clamp01(alpha);
		if (1f <= fadeAlpha)
		{
			isCovered = true;
		}
		else if (fadeAlpha <= 0f)
		{
			isCovered = false;
		}
		UpdateCover();
	}

	private void UpdateCover()
	{
		if (fadeImage == null)
		{
			return;
		}
		fadeImage.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, fadeAlpha);
		fadeImage.gameObject.SetActive(0f < fadeAlpha || isUIBlock);
	}

	/// <summary>
	/// Builds the cover under this object: a canvas holding one image stretched over the screen,
	/// hidden until needed.
	/// </summary>
	private void CreateCover()
	{
		GameObject canvasObject = new GameObject("FadeCanvas");
		canvasObject.AddComponent<Canvas>();
		canvasObject.AddComponent<GraphicRaycaster>();
		canvasObject.transform.SetParent(transform, false);

		GameObject imageObject = new GameObject("FadeImage");
		fadeImage = imageObject.AddComponent<Image>();
		imageObject.transform.SetParent(canvasObject.transform, false);

		RectTransform rectTransform = fadeImage.rectTransform;
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.sizeDelta = Vector2.zero;

		UpdateCover();
	}
}
