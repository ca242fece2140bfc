/*
 * Shows one minesweeper cell and applies its state changes: close, flag, open with a number
 * sprite, or mine. ChangePanel adds sounds, vibration and particle effects, while
 * NoEffectedChangePanel applies the same transitions with only the open animation. Opened and Mine
 * are final, and a flagged cell accepts only FlagOff. For TigersEye and Item, EnableEffect waits
 * for the open animation to finish, then DisableEffect hides the effect when its longest particle
 * system stops, with isEffectAnimation true in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MineSweeperPanel : MonoBehaviour
{
	[System.NonSerialized]
	public bool opened = false;
	public int PosX { get; private set; }
	public int PosY { get; private set; }

	[System.NonSerialized]
	public bool flaged = false;

	[SerializeField]
	SpriteRenderer panelSprite;
	[SerializeField]
	SpriteRenderer panelReverseSprite;
	[SerializeField]
	SpriteRenderer numberSprite;

	[SerializeField]
	GameObject tigersEyeObject;
	[SerializeField]
	SpriteRenderer tigersEyeSprite;

	[SerializeField]
	Sprite flagSprite;
	[SerializeField]
	Sprite mineSprite;
	[SerializeField]
	Sprite closeSprite;

	/// <summary>
	/// Indexed by the num passed with an opening state; larger indices fall back to the last
	/// sprite.
	/// </summary>
	[SerializeField]
	Sprite[] numberImages;

	[SerializeField]
	GameObject mineSweeperPanel;

	[SerializeField]
	GameObject tigersEyeEffect;
	[SerializeField]
	GameObject itemEffect;

	[System.NonSerialized]
	public bool isEffectAnimation = false;

	[SerializeField]
	Animation panelOpenAnim;

	[SerializeField]
	AudioClip[] soundEffectArray;

	/// <summary>
	/// Changed only by the two ChangePanel methods; it only ever holds Close, FlagOn, Opened or
	/// Mine.
	/// </summary>
	private PanelState currentState;

	void Start ()
	{
		currentState = PanelState.Close;
	}

	public void SetPos (int x, int y)
	{
		PosX = x;
		PosY = y;
	}

	public void ChangePanel (PanelState newState, int num)
	{
		// Later requests, flag changes included, are ignored once the cell is open or a mine.
		if (currentState == PanelState.Opened || currentState == PanelState.Mine) {
			return;
		}

		if (currentState == PanelState.FlagOn ) {
			//フラグのついているパネルは、フラグをおとす処理が来ない限り開かない
			if(newState != PanelState.FlagOff)
				return;
		}

		int numberIndex = 0;

		switch (newState) {
		case PanelState.FlagOn: 
			// The guards above leave only Close possible here, so this check always passes.
			if (currentState != PanelState.Opened && currentState != PanelState.FlagOn) {
				panelReverseSprite.sprite = flagSprite;
				currentState = PanelState.FlagOn;
				flaged = true;
			}
			break;

		case PanelState.FlagOff: 
			if (currentState != PanelState.Opened) {
				if (currentState == PanelState.FlagOn) {
					panelReverseSprite.sprite = closeSprite;
					currentState = PanelState.Close;
					flaged = false;
				}
			}
			break;
		case PanelState.Number:
			// Number, TigersEye and Item all end in Opened and share the reveal step below, with
			// num choosing the sprite.
			numberIndex = num;
			currentState = PanelState.Opened;
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_7_PanelTouch");
			break;

		case PanelState.TigersEye:
			StartCoroutine (TigersEyeFadeOutEffect ());
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_12_GetTiggersEye");
			numberIndex = num;
			currentState = PanelState.Opened;
			StartCoroutine (EnableEffect (tigersEyeEffect));
			break;

		case PanelState.Item:
			numberIndex = num;
			currentState = PanelState.Opened;
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_14_GetItem");
			StartCoroutine (EnableEffect (itemEffect));
			break;

		// A mine stays out of the Opened step, so no number sprite, animation or opened flag is
		// set.
		case PanelState.Mine:
			panelReverseSprite.sprite = mineSprite;
			SingletonMonoBehaviour<AudioManager>.Instance.vibration ();
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_8_BombTouch");
			currentState = PanelState.Mine;
			break;
		}

		if (currentState == PanelState.Opened) {
			// With 9 sprites, num 12 is clamped to index 8.
			if (numberIndex >= numberImages.Length) {
				numberIndex = numberImages.Length - 1;
			}
			numberSprite.sprite = numberImages [numberIndex];
			panelOpenAnim.Play ();
			opened = true;
		}
	}

	// 演出なしでのめくり.
	public void NoEffectedChangePanel (PanelState newState, int num)
	{
		if (currentState == PanelState.Opened || currentState == PanelState.Mine) {
			return;
		}

		if (currentState == PanelState.FlagOn) {
			//フラグのついているパネルは、フラグをおとす処理が来ない限り開かない
			if (newState != PanelState.FlagOff)
				return;
		}

		int numberIndex = 0;

		// Mirrors ChangePanel's transitions exactly, so both methods leave a cell in the same
		// state.
		switch (newState) {
		case PanelState.FlagOn:
			if (currentState != PanelState.Opened && currentState != PanelState.FlagOn) {
				panelReverseSprite.sprite = flagSprite;
				currentState = PanelState.FlagOn;
				flaged = true;
			}
			break;
		case PanelState.FlagOff:
			if (currentState != PanelState.Opened) {
				if (currentState == PanelState.FlagOn) {
					panelReverseSprite.sprite = closeSprite;
					currentState = PanelState.Close;
					flaged = false;
				}
			}
			break;
		case PanelState.Number:
			numberIndex = num;
			currentState = PanelState.Opened;
			break;
		case PanelState.TigersEye:
			numberIndex = num;
			currentState = PanelState.Opened;
			break;
		case PanelState.Item:
			numberIndex = num;
			currentState = PanelState.Opened;
			break;
		case PanelState.Mine:
			panelReverseSprite.sprite = mineSprite;
			currentState = PanelState.Mine;
			break;
		}

		if (currentState == PanelState.Opened) {
			if (numberIndex >= numberImages.Length) {
				numberIndex = numberImages.Length - 1;
			}
			numberSprite.sprite = numberImages [numberIndex];
			panelOpenAnim.Play ();
			opened = true;
		}
	}
		
	IEnumerator TigersEyeFadeOutEffect ()
	{
		tigersEyeObject.SetActive (true);
		// Alpha falls linearly from 1 to 0 over 2 s; after 0.5 s it is 0.75. The object stays
		// active at alpha 0.
		Color workColor = new Color (1f, 1f, 1f, 1f);
		float fadeTime = 2f;
		float delayTimer = 0f;

		while (delayTimer < fadeTime) {
			delayTimer += Time.deltaTime;
			workColor.a = Mathf.Lerp (1f, 0f, delayTimer / fadeTime);
			tigersEyeSprite.color = workColor;
			yield return null;
		}

		workColor.a = 0f;
		tigersEyeSprite.color = workColor;
	}

	IEnumerator EnableEffect (GameObject obj)
	{
		// ChangePanel starts this coroutine before calling panelOpenAnim.Play, so waiting one
		// frame lets isPlaying see the animation.
		yield return null;
		while (panelOpenAnim.isPlaying) {
			yield return null;
		}
		obj.SetActive (true);
		isEffectAnimation = true;

		StartCoroutine (DisableEffect (obj));
	}

	IEnumerator DisableEffect (GameObject obj)
	{
		ParticleSystem workps = null;
		ParticleSystem maxps = null;
		float maxDuration = 0;

		// Without a ParticleSystem on the root, the effect is hidden at once.
		workps = obj.GetComponent<ParticleSystem> ();
		if (null == workps) {
			obj.SetActive (false);
			yield break;
		}

		maxps = workps;

		// Only direct children are scanned; the one with the longest main duration is watched
		// (children of 1.5 s and 3 s pick the 3 s one), and the root stays watched if none has a
		// positive duration.
		for (int i = 0; i < obj.transform.childCount; i++) {

			workps =  obj.transform.GetChild(i).GetComponent<ParticleSystem>();

			if (null != workps) {
				if (maxDuration < workps.main.duration) {
					maxDuration = workps.main.duration;
					maxps = workps;
				}
			}
		}

		// A looping system keeps isPlaying true, holding this coroutine until it is stopped
		// elsewhere.
		while (maxps.isPlaying) {
			yield return null;
		}

		isEffectAnimation = false;
		obj.SetActive (false);
	}
}
