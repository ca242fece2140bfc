/*
 * Fills in one character icon: it loads the character sprite, picks a frame sprite from the
 * potential level, and can also show a coloured level number. Awake finds the child image and text
 * components and hides the level text. The two-argument SetCharactorIcon therefore leaves the
 * level hidden, while the four-argument overload turns it on and colours it through
 * SetColorPotentialLV.
 */
using UnityEngine;

using TMPro;

public class CharacterFrameInner : MonoBehaviour
{
	UnityEngine.UI.Image thisCharaImage;
	UnityEngine.UI.Image thisFlame;
	FriendData friendData;
	UnityEngine.UI.Text userName;

	TMPro.TextMeshProUGUI txtLvValue;
	TMPro.TextMeshProUGUI captionLevel;

	readonly string hexTextColorNomal = "#fff4be";
	readonly string hexTextColorSinka = "#ffde00";
	readonly string hexTextColorMAX = "#ff7e00";

	void Awake()
	{
		// ====================================================================
		// AssetBundle
		thisCharaImage = transform.Find("mask/CharaImage").GetComponent<UnityEngine.UI.Image>();
		thisFlame = transform.Find("Flame").GetComponent<UnityEngine.UI.Image>();
		// ====================================================================

		txtLvValue = transform.Find("LevelValueText").GetComponent<TextMeshProUGUI>();
		// Both level labels start hidden; only the four-argument SetCharactorIcon enables them,
		// and nothing here hides them again.
		txtLvValue.enabled = false;
		captionLevel = transform.Find("captionLevel").GetComponent<TextMeshProUGUI>();
		captionLevel.enabled = false;
	}

	/// <summary>
	/// キャラクターアイコンイメージセットメソッド
	/// </summary>
	public void SetCharactorIcon(string imageID, int potentialLV)
	{
		// AssetBundleでの読込処理 =========
		thisCharaImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
		// =================================

		thisFlame.sprite = GetPotensialFrame(potentialLV);
	}

	/// <summary>
	/// キャラクターアイコンイメージセットメソッド
	/// </summary>
	public void SetCharactorIcon(string imageID, int potentialLV, int characterLv, bool isDoneSinkaTenka)
	{
		// AssetBundleでの読込処理 =========
		thisCharaImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
		// =================================

		thisFlame.sprite = GetPotensialFrame(potentialLV);

		txtLvValue.enabled = true;
		captionLevel.enabled = true;

		SetColorPotentialLV(characterLv, isDoneSinkaTenka);
	}

	/// <summary>
	/// ポテンシャルフレームを返す処理
	/// </summary>
	/// <param name="intLV">backendのポテンシャルレベル</param>
	Sprite GetPotensialFrame(int intLV)
	{
		string stringPotentialName = string.Empty;

		// Potential levels 1 to 6 map to frames E, D, C, B, A and S in that order; any other value
		// logs an error, and the sprite lookup still runs with no frame name chosen.
		switch(intLV)
		{
		case (int)ePotentialLevel.PotentialLevel1:
			stringPotentialName = "CharaBaseFrameE";
			break;
		case (int)ePotentialLevel.PotentialLevel2:
			stringPotentialName = "CharaBaseFrameD";
			break;
		case (int)ePotentialLevel.PotentialLevel3:
			stringPotentialName = "CharaBaseFrameC";
			break;
		case (int)ePotentialLevel.PotentialLevel4:
			stringPotentialName = "CharaBaseFrameB";
			break;
		case (int)ePotentialLevel.PotentialLevel5:
			stringPotentialName = "CharaBaseFrameA";
			break;
		case (int)ePotentialLevel.PotentialLevel6:
			stringPotentialName = "CharaBaseFrameS";
			break;
		default:
			Debug.LogError("Potential Level argument Error");
			break;
		}

		return SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", stringPotentialName);
	}

	void SetColorPotentialLV(int characterLv, bool IsDoneSinkaTenka)
	{
		Color color = new Color();
		// The "0" format prints the level as a whole number, e.g. 57 becomes "57".
		string lvString = characterLv.ToString("0");

		// There are three cases: not evolved uses the normal colour and the number; evolved at
		// level 100 uses the MAX colour and the text "MAX"; evolved below 100 uses the evolved
		// colour and the number.
		if (!IsDoneSinkaTenka)
		{
			ColorUtility.TryParseHtmlString(hexTextColorNomal, out color);
		}
		else
		{
			if (characterLv == 100)
			{
				ColorUtility.TryParseHtmlString(hexTextColorMAX, out color);
				lvString = "MAX";
			}
			else 
			{
				ColorUtility.TryParseHtmlString(hexTextColorSinka, out color);
			}
		}
		
		txtLvValue.color = color;
		txtLvValue.text = lvString;
	}
}
