/*
 * Shows the party screen's header for the selected deck: the chosen character's level, name, job
 * and dice images, plus one button image per deck member. DispPartyCharaInit must run first,
 * because it caches the deck number and the button objects. changeCharaInfo refreshes only the
 * header fields when the chosen character changes. Both display methods also publish that
 * character's id to charaStatusData.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スクリプト
/// </summary>
public class DispPartyTopChara : MonoBehaviour
{
	[SerializeField]	private	Text		levelParam;			//レベルパラメータ
	[SerializeField]	private	Text		charaNameParam;		//キャラ名パラメータ
	[SerializeField]	private	Text		jobNameParam;		//ジョブ名パラメータ
	[SerializeField]	private	Image		jobImage;			//ジョブイメージ
	[SerializeField]	private	Image		diceImage;			//ダイスイメージ




	private DataContainer dataContainer;//データコンテナ

	/// <summary>
	/// Copied from SelectDeckNum in DispPartyCharaInit, so later deck changes take effect only
	/// after another init call.
	/// </summary>
	private	int	dispDeckNum;				//表示デッキ番号
	/// <summary>
	/// One button per character in the shown deck, in the order of userDeckCharacters.
	/// </summary>
	private GameObject[] charaButton;		//キャラボタン

	//Start
	void Start()
	{
		// Shows the party tutorial guide when the panel starts; the character display waits for
		// DispPartyCharaInit.
		TutorialGuide.ShowModal(this, "TutorialGuideParty");
	}
	
	//InitCharaInfo
	public void DispPartyCharaInit()
	{
		//データコンテナの取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		dispDeckNum = dataContainer.deckData.SelectDeckNum;


		// The button count follows the deck. With three characters, children Chara1Button to
		// Chara3Button are looked up, and each one must exist, since Find returns null otherwise.
		charaButton = new GameObject[dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters.Length];
		for (int index = 0; index < charaButton.Length; index++)
		{
			charaButton[index] = transform.Find("Chara" + (index + 1) + "Button").gameObject;
		}
		

		// Runs after dataContainer, dispDeckNum and charaButton are set, which DispChara and
		// changeCharaInfo both rely on.
		DispChara();
	}
	
	//DispChara
	public void DispChara()
	{

		// Every header field comes from the character at selectDeckBaseNum in the cached deck. The
		// level text is built by ListCharaBase.getLevelStr from its level and baseJobId.
		levelParam.text = ListCharaBase.getLevelStr(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].level,dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].baseJobId);
		Debug.Log("DispPartyTopChara::DispChara() centerCharaId:" + dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].userCharacterId);
		// Publishing the shown character's id lets charaStatusData target the same character.
		dataContainer.charaStatusData.targetUserCharacterID	= dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].userCharacterId;
		charaNameParam.text		= dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].name;
		jobNameParam.text		= dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].jobName;
		jobImage.sprite		= ResourceManager.Instance.GetSprite(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].jobImage);
		diceImage.sprite		= ResourceManager.Instance.GetSprite(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].diceImage1);

		// Unlike the header fields, each button gets the image of the character at its own index.
		for (int index = 0; index < charaButton.Length; index++)
		{
			charaButton[index].GetComponent<Image>().sprite = 
			ResourceManager.Instance.GetSprite(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[index].image1);
		}
	}

	//DispCharaChange
	public void changeCharaInfo()
	{

		// Refreshes only the chosen character's fields and target id; the button images stay as
		// DispChara set them.
		levelParam.text = ListCharaBase.getLevelStr(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].level,dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].baseJobId);
		Debug.Log("DispPartyTopChara::DispChara() centerCharaId:" + dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].userCharacterId);
		dataContainer.charaStatusData.targetUserCharacterID	= dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].userCharacterId;
		charaNameParam.text		= dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].name;
		jobNameParam.text		= dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].jobName;
		jobImage.sprite		= ResourceManager.Instance.GetSprite(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].jobImage);
		diceImage.sprite		= ResourceManager.Instance.GetSprite(dataContainer.deckData.userDecks[dispDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].diceImage1);

	}
}
