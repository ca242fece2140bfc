/*
 * Plays a potential-level-up cut-in after an item is used on a character. Start waits for this
 * object's Animation, spawns the flash effect, then after 1.5 s spawns a character sprite and sets
 * the before and after potential badges from ItemListData. ChangeDisplay fades the fade image to
 * opaque, swaps the spawned effect and character for the UI image, fades back, and then enables
 * the close button. The fade object is created in Start and destroyed in OnDestroy. Closing sets
 * the list type to items and transitions.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PartyItemEffectDisp : MonoBehaviour {

	private const string evolutionCutInObjectPath = "SamplePanels/Main/AbilityBoard/Effect/EvolutionCutInCanvas";

	/// <summary>
	/// Resource path of the flash effect prefab, loaded through ResourceManager.
	/// </summary>
	[SerializeField]
	private string flashEffect;

	[SerializeField]
	private string characterSprite;

	[SerializeField]
	private GameObject backGround;

	[SerializeField]
	private GameObject characterImage;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private Image beforePotentialLevel;

	[SerializeField]
	private Image afterPotentialLevel;

	[SerializeField]
	private Sprite potentialS;
	[SerializeField]
	private Sprite potentialA;
	[SerializeField]
	private Sprite potentialB;
	[SerializeField]
	private Sprite potentialC;
	[SerializeField]
	private Sprite potentialD;
	[SerializeField]
	private Sprite potentialE;

	private DataContainer dataContainer;

	private GameObject effect;

	private GameObject character;

	private GameObject fadeObject;
	private Image fadeImage;

	// Use this for initialization
	IEnumerator Start () {
		// Kept hidden until ChangeDisplay reveals it while the screen is covered.
		characterImage.SetActive(false);
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		// フェード用のオブジェクトを生成
		fadeObject = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(evolutionCutInObjectPath);
		EvolutionCutInControl fadeControl = fadeObject.transform.GetComponent<EvolutionCutInControl>();
		fadeImage = fadeControl.FadeImage;

		Animation anim = GetComponent<Animation>();
		while (anim.isPlaying) {
			yield return null;
		}
		effect = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(flashEffect);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_68_EvolutionEffect", 1f, false);

		yield return new WaitForSeconds(1.5f);
		character = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(characterSprite);

		// The target character is picked by useItemTargetCharacterIndex in the character list.
		string imageID = dataContainer.charaListData.userCharacters[dataContainer.itemListData.useItemTargetCharacterIndex].image1;

		beforePotentialLevel.sprite = GetPotentialSprite(dataContainer.itemListData.beforePotentialLevel);
		afterPotentialLevel.sprite = GetPotentialSprite(dataContainer.itemListData.afterPotentialLevel);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_61_DispCharacterInEffect", 1f, false);

		Sprite spriteData = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
		// The same sprite goes to the SpriteRenderer used during the effect and to the UI Image
		// shown after the fade.
		character.GetComponent<SpriteRenderer>().sprite = spriteData;
		characterImage.GetComponent<Image>().sprite = spriteData;

		yield return new WaitForSeconds(1.5f);
		StartCoroutine(ChangeDisplay());
	}

	private void OnDestroy()
	{
		// フェード用のオブジェクトを削除する
		if (null != fadeObject)
		{
			fadeImage = null;
			// fadeImage is cleared first because it belongs to the object being destroyed.
			DestroyImmediate(fadeObject);
			fadeObject = null;
		}
	}

	IEnumerator ChangeDisplay()
	{
		Animation anim = character.GetComponent<Animation>();
		while (anim.isPlaying) {
			yield return null;
		}

		yield return new WaitForSeconds(1.0f);

		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_68_EvolutionEffect");
		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_61_DispCharacterInEffect");

		// フェードアウト
		while (1.0f > fadeImage.color.a)
		{
			Color fadeColor = fadeImage.color;
			fadeColor.a += 0.02f;
			fadeImage.color = fadeColor;
			yield return null;
		}

		// 先にキャラクターSpriteを消す
		Destroy(effect);
		Destroy(character);
		characterImage.SetActive(true);
		backGround.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/AbilityBoard/AbilityBoard_55_SkillRelease", 1f, false);

		// フェードイン
		while (0.0f < fadeImage.color.a)
		{
			Color fadeColor = fadeImage.color;
			fadeColor.a -= 0.02f;
			fadeImage.color = fadeColor;
			yield return null;
		}

		yield return new WaitForSeconds(1.0f);
		// The close button is enabled only after the whole sequence and a further second.
		closeButton.GetComponent<Button>().interactable = true;
	}

	public void OnCloseEffectDisp()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/AbilityBoard/AbilityBoard_55_SkillRelease");
		dataContainer.listWindowData.showListType = eShowListType.item;
		closeButton.GetComponent<TransitionButton>().DoTransition();
	}

	/// <summary>
	/// Maps potential levels 1 through 6 to the E through S sprites; any other value returns null.
	/// </summary>
	private Sprite GetPotentialSprite(int level) {
		Sprite potentialSprite = null;
		switch (level)
		{
		case 1:
			potentialSprite = potentialE;
			break;
		case 2:
			potentialSprite = potentialD;
			break;
		case 3:
			potentialSprite = potentialC;
			break;
		case 4:
			potentialSprite = potentialB;
			break;
		case 5:
			potentialSprite = potentialA;
			break;
		case 6:
			potentialSprite = potentialS;
			break;
		default:
			potentialSprite = null;
			break;
		}
		return potentialSprite;
	}
}
