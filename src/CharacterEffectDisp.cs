/*
 * Plays the full-screen reveal for evolution, conversion or mastery, then leaves a still picture
 * of the character until the screen is closed. Start hides the main panel root, loads the cut-in
 * and starts WaitAnimation. WaitAnimation waits for this object's own animation, picks the effect
 * and messages, runs the cut-in through EvolutionCutInControl and spawns the animated character.
 * ChangeDisplay then fades to opaque, swaps the spawned objects for the still image, fades back
 * and enables the close button. OnClose undoes the hiding and pausing and fires the close
 * transition.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterEffectDisp : MonoBehaviour
{
	private const string evolutionCutInObjectPath = "SamplePanels/Main/AbilityBoard/Effect/EvolutionCutInCanvas";
	[SerializeField] string evolutionEffect;
	[SerializeField] string conversionEffect;
	[SerializeField] string masteryEffect;
	[SerializeField] string characterSprite;
	[SerializeField] GameObject backGround;
	[SerializeField] GameObject characterImage;
	[SerializeField] GameObject closeButton;
	[SerializeField] TransitionButton transitionButton;

	[SerializeField] Sprite evolutionSprite;
	[SerializeField] Sprite convertionSprite;
	[SerializeField] Sprite masterySprite;
	[SerializeField] Sprite completeSprite;
	[SerializeField] Transform overMessage;
	[SerializeField] Transform underMessage;
	[SerializeField] TransitionButton closeTransition;

	private GameObject cutInObject;
	private EvolutionCutInControl cutInControl;
	private Image fadeImage;
	private GameObject effect;
	private GameObject character;

	private GameObject mainPanelRoot;
	private Transform subCanvasRoot;

	private DataContainer dataContainer;

	private EN_EFFECT_TYPE effectType;

	private enum EN_EFFECT_TYPE { Evolution, Conversion, Mastery }

	private void Start()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		mainPanelRoot = GameObject.FindWithTag("PanelRoot");
		// Stays hidden for the whole effect; only OnClose turns it back on.
		mainPanelRoot.SetActive(false);
		subCanvasRoot = this.transform.parent;

		cutInObject = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(evolutionCutInObjectPath);
		cutInControl = cutInObject.transform.GetComponent<EvolutionCutInControl>();
		fadeImage = cutInControl.FadeImage;
		StartCoroutine(WaitAnimation());
	}

	private void OnDestroy()
	{
		if (null != cutInObject)
		{
			cutInControl = null;
			// Removes the loaded cut-in object together with this component.
			DestroyImmediate(cutInObject);
			cutInObject = null;
		}
	}
	

	public void OnClose()
	{
		mainPanelRoot.SetActive(true);
		SetStatusChartPause(false);
		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_55_SkillRelease");
		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_56_MasteryRelease");
		closeTransition.DoTransition();
	}

	private IEnumerator WaitAnimation()
	{
		Animation anim = GetComponent<Animation>();
		while(anim.isPlaying) yield return null;

		string imageID = string.Empty;
		string backEffect;
		// Mastery is checked first. Otherwise afterCharacterIndex 0 means evolution and any other
		// index means conversion, and both use that index into afterCharacters to get the image.
		if(dataContainer.abilityBoardTransitionData.isMastery)
		{
			effectType = EN_EFFECT_TYPE.Mastery;

			backEffect = masteryEffect;
			imageID = dataContainer.abilityboardData.abilityUserCharacter.image1;
			overMessage.GetComponent<Image>().sprite = masterySprite;
			// Each message image is resized to its sprite's rect, so it shows at the sprite's own
			// pixel size.
			overMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(masterySprite.rect.width, masterySprite.rect.height);
			underMessage.GetComponent<Image>().sprite = completeSprite;
			underMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(completeSprite.rect.width, completeSprite.rect.height);
			
		}
		else if(dataContainer.abilityBoardTransitionData.afterCharacterIndex == 0)
		{
			effectType = EN_EFFECT_TYPE.Evolution;

			backEffect = evolutionEffect;
			imageID = dataContainer.charaInfoData.character.afterCharacters[dataContainer.abilityBoardTransitionData.afterCharacterIndex].image1;
			underMessage.GetComponent<Image>().sprite = evolutionSprite;
			underMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(evolutionSprite.rect.width, evolutionSprite.rect.height);
		}
		else
		{
			effectType = EN_EFFECT_TYPE.Conversion;

			backEffect = conversionEffect;
			imageID = dataContainer.charaInfoData.character.afterCharacters[dataContainer.abilityBoardTransitionData.afterCharacterIndex].image1;
			underMessage.GetComponent<Image>().sprite = convertionSprite;
			underMessage.GetComponent<RectTransform>().sizeDelta = new Vector2(convertionSprite.rect.width, convertionSprite.rect.height);
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_68_EvolutionEffect", 1, false);
		transitionButton.DoTransition();

		// Hides the status panel and puts this object last among its siblings, so the effect draws
		// over them.
		SetStatusChartPause(true);
		this.transform.SetAsLastSibling();
		effect = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(backEffect);

		cutInControl.PlayCutIn(imageID);
		// EvolutionCutInControl clears IsCutInPlaying only after its last cut-in has finished.
		while (cutInControl.IsCutInPlaying)
		{
			yield return null;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_61_DispCharacterInEffect", 1, false);
		// One sprite serves both the animated character prefab and the still image shown after the
		// fade.
		Sprite spriteData = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
		character = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(characterSprite);
		character.GetComponent<SpriteRenderer>().sprite = spriteData;
		characterImage.GetComponent<Image>().sprite = spriteData;
		yield return new WaitForSeconds(1.5f);
		StartCoroutine(ChangeDisplay());
	}

	private IEnumerator ChangeDisplay()
	{
		Animation anim = character.GetComponent<Animation>();
		while (anim.isPlaying) yield return null;
		yield return new WaitForSeconds(1.5f);

		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_68_EvolutionEffect");
		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_61_DispCharacterInEffect");

		// Alpha rises by 0.02 per frame, so from 0 it needs about 50 frames to reach 1. The effect
		// and the character are destroyed only once the screen is covered.
		while (1.0f > fadeImage.color.a)
		{
			Color fadeColor = fadeImage.color;
			fadeColor.a += 0.02f;
			fadeImage.color = fadeColor;
			yield return null;
		}

		Destroy(effect);
		Destroy(character);

		characterImage.SetActive(true);
		backGround.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		// Evolution and conversion share one release sound and mastery has its own; OnClose stops
		// both.
		switch (effectType)
		{
			case EN_EFFECT_TYPE.Evolution:
			case EN_EFFECT_TYPE.Conversion:
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_55_SkillRelease", 1, false);
				break;

			case EN_EFFECT_TYPE.Mastery:
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_56_MasteryRelease", 1, false);
				break;
		}

		// Fades back out at the same rate, revealing the still image on a white background.
		while (0 < fadeImage.color.a)
		{
			Color fadeColor = fadeImage.color;
			fadeColor.a -= 0.02f;
			fadeImage.color = fadeColor;
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		// The close button becomes interactable only here, one second after the fade ends.
		closeButton.GetComponent<Button>().interactable = true;
	}

    // キャラクターステータス情報の停止
    private void SetStatusChartPause(bool isPause)
    {
        // Searches only the direct children of this object's parent, by that name; if none exists,
        // the call does nothing. Pausing also hides the panel, and unpausing shows it.
        var charaStatus = subCanvasRoot.Find("ChangedCharacterStatus");
        if (null != charaStatus)
        {
            charaStatus.GetComponent<CharacterStatusDisp>().isPauseStatusChart = isPause;
            charaStatus.gameObject.SetActive(!isPause);
        }
    }
}
