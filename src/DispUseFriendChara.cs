/*
 * Fills the friend-character panel from deckData.userFriendCharacter: the character image, level,
 * frame and job icon, the dice image and level, both ids and a flash effect. The data container is
 * fetched in Start, so DispUseFriendCharaRun must be called after Start.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スクリプト
/// </summary>
public class DispUseFriendChara : MonoBehaviour
{
	//使用キャラ情報
	[SerializeField]	private	Image		charaImage;			// ユーザキャラ画像
	[SerializeField]	private	Text		charaLevelParam;			// レベルパラメータ
	/// <summary>
	/// Chosen by potentialLevel: a potentialLevel of 2 gives the sprite "CharaBaseFrame2" from the
	/// UI_Party set.
	/// </summary>
	[SerializeField]	private	Image		charaFlame;	//Flame

	//ダイス情報
	[SerializeField]	private	Image		diceImage;			// ダイス画像
	[SerializeField]	private	Text		diceLevelText;			// LVダイステキスト
	[SerializeField]	private	Text		diceLevelParam;			// レベルパラメータ
	/// <summary>
	/// Always set to the shared "CharaBaseFrameDice" sprite from UI_Party.
	/// </summary>
	[SerializeField]	private	Image		diceFlame;	//Flame

	[SerializeField]	private	Text			charaIdParam;		//キャラidパラメータ
	[SerializeField]	private	Text			diceIdParam;		//ダイスidパラメータ

	[SerializeField]	private	Image		jobIcon;			// 職業Icon
	[SerializeField]	private	GameObject flashAnime;		// フラッシュ演出

	/// <summary>
	/// Set in Start; DispUseFriendCharaRun dereferences it.
	/// </summary>
	private DataContainer dataContainer;					//データコンテナ

	//Start
	void Start()
	{
		//データコンテナの取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	//InitCharaInfo
	public void DispUseFriendCharaRun()
	{
		//*************** charaInfo ***************
		charaImage.sprite		= ResourceManager.Instance.GetSprite(dataContainer.deckData.userFriendCharacter.image2);
		charaLevelParam.text	= dataContainer.deckData.userFriendCharacter.level.ToString();
		// The field is replaced by whatever getLevel returns, built from the level text, the level
		// and character_type.
		charaLevelParam	= ListCharaBase.getLevel(charaLevelParam, dataContainer.deckData.userFriendCharacter.level,dataContainer.deckData.userFriendCharacter.character_type);

		//*************** diceInfo ***************
		diceImage.sprite	= ResourceManager.Instance.GetSprite(dataContainer.deckData.userFriendCharacter.diceImage1);
		// userDiceTypeId 1 shows no dice level, so both the label and the number are blanked.
		if(dataContainer.deckData.userFriendCharacter.userDiceTypeId == 1){//通常ダイスの場合非表示
			diceLevelText.text	= string.Empty;
			diceLevelParam.text	= string.Empty;
		}else{
			diceLevelText.text	= "Lv.";
			diceLevelParam.text	= dataContainer.deckData.userFriendCharacter.diceLevel.ToString();
		}

		//userCharacterId
		charaIdParam.text = dataContainer.deckData.userFriendCharacter.userCharacterId.ToString();
		//userDiceId
		diceIdParam.text = dataContainer.deckData.userFriendCharacter.userDiceId.ToString();


		// FrameImage
		charaFlame.sprite	=  ResourceManager.Instance.GetSprite("UI_Party","CharaBaseFrame"+dataContainer.deckData.userFriendCharacter.potentialLevel);
		//テクスチャマージ対応
		diceFlame.sprite	=  ResourceManager.Instance.GetSprite("UI_Party","CharaBaseFrameDice");


		// 職業アイコン表示
		jobIcon.sprite	= ResourceManager.Instance.GetSprite(dataContainer.deckData.userFriendCharacter.jobImage);
			
		// フラッシュ演出
		if(dataContainer.deckData.userFriendCharacter.character_type <= 1){
			// The flash effect is shown only when character_type is above 1.
			flashAnime.SetActive(false);
		}else{
			flashAnime.SetActive(true);
		}
	}

}
