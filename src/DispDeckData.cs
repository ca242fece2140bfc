/*
 * Builds and maintains a horizontally paged view of the user's decks. Each panel shows one deck's
 * characters and dice, read from the shared DataContainer. Start must run before DispDeck: it
 * caches the container, resets the multi-select arrays in deckData, records the display type and
 * finds the list object that new panels are parented under. DispDeck creates panels starting from
 * the deck before the selected one, with one panel per deck in single mode and three in the other
 * modes. It fills them through one of the make*CharaData methods, calls ShiftDeckList.FirstShift
 * and builds the pager. After a move, refreshDeckData shifts content between panels 0 to 2,
 * reloads only the panel that came into view and updates the pager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DispDeckData : MonoBehaviour
{
	/// <summary>
	/// Assigned in the Inspector. DispDeck calls its FirstShift with the display type once every
	/// panel for that type has been built and filled.
	/// </summary>
	[SerializeField]
	private ShiftDeckList shiftDeckList;
	/// <summary>
	/// Cached singleton set in Start. Every other method reads deck, user and helper data through
	/// it, so none of them can run before Start.
	/// </summary>
	private DataContainer dataContainer;
	/// <summary>
	/// Found by tag in Start. It is used only to locate the single-mode deck list, which sits under
	/// this window rather than under this object.
	/// </summary>
	private GameObject standbyWindow;
	/// <summary>
	/// Parent for single-mode deck panels, assigned in Start only when type is single.
	/// </summary>
	private GameObject singleDeckList;
	/// <summary>
	/// Parent for multiHost and multiMember panels, found under this object in Start.
	/// </summary>
	private GameObject multiDeckList;
	/// <summary>
	/// Parent for party panels, found under this object in Start.
	/// </summary>
	private GameObject partyDeckList;
	/// <summary>
	/// Helper character panel, looked up under this object in the single branch of DispDeck and
	/// filled from the helper selected in helperData.
	/// </summary>
	private GameObject helperChara;
	private GameObject[] singleDeckChara;
	private DeckCharaParam[] deckCharaParam;
	/// <summary>
	/// Scratch position, overwritten for each panel placement in DispDeck.
	/// </summary>
	private Vector3 vector;
	/// <summary>
	/// Chooses which list Start looks up and which branch DispDeck takes. Start also copies it into
	/// deckData.deckType.
	/// </summary>
	public eShowDeckType type;
	[NonSerialized]
	public GameObject[] decks;
	[NonSerialized]
	public GameObject[][] deckCharas;
	/// <summary>
	/// One pager dot per deck, indexed by deck number. setPage lights only the dot at
	/// SelectDeckNum.
	/// </summary>
	private GameObject[] pageDots;
	private const float singleDeckWidth = 690f;

	/// <summary>
	/// Allocates each multi-select array in deckData with deckCharaMaxNum entries, replacing any
	/// previous contents, and finds the panel container for the current type. pageDots is sized
	/// here from MaxDeck, and DispDeck later fills exactly MaxDeck entries of it.
	/// </summary>
	private void Start()
	{
		this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		this.standbyWindow = GameObject.FindWithTag("StandbyWindow");
		this.dataContainer.deckData.multipleSelectChara = new string[ConstantValue.Party.deckCharaMaxNum];
		this.dataContainer.deckData.multipleSelectCharaImage = new string[ConstantValue.Party.deckCharaMaxNum];
		this.dataContainer.deckData.multipleSelectCharaPotential = new string[ConstantValue.Party.deckCharaMaxNum];
		this.dataContainer.deckData.multipleSelectCharaLevel = new int[ConstantValue.Party.deckCharaMaxNum];
		this.dataContainer.deckData.multipleSelectJobImage = new string[ConstantValue.Party.deckCharaMaxNum];
		this.dataContainer.deckData.multipleSelectBaseJobId = new int[ConstantValue.Party.deckCharaMaxNum];
		this.vector = new Vector3(0f, 0f, 0f);
		this.dataContainer.deckData.deckType = this.type;
		this.pageDots = new GameObject[this.dataContainer.userData.MaxDeck];
		eShowDeckType eShowDeckType = this.type;
		// Single mode looks up its list under the tagged standby window, while party and both
		// multi types look under this object. Any other type leaves all three list fields unset,
		// and DispDeck then only logs an error for it.
		switch (eShowDeckType)
		{
		case eShowDeckType.single:
			this.singleDeckList = this.standbyWindow.transform.Find("SingleDeckMask/SingleDeckList").gameObject;
			break;
		default:
			if (eShowDeckType == eShowDeckType.party)
			{
				this.partyDeckList = base.transform.Find("PartyDeckMask/PartyDeckList").gameObject;
			}
			break;
		case eShowDeckType.multiHost:
		case eShowDeckType.multiMember:
			this.multiDeckList = base.transform.Find("MultiDeckMask/MultiDeckList").gameObject;
			break;
		}
		TutorialGuide.ShowModal(this, "TutorialGuideDeck");
	}

	/// <summary>
	/// Builds every deck panel and the pager for the current type. showDeckNum is only written to
	/// the log; which decks are shown comes entirely from deckData.SelectDeckNum.
	/// </summary>
	public void DispDeck(int showDeckNum)
	{
		UnityEngine.Debug.Log(string.Concat(new object[]
		{
			"DispDeckData::DispDeck() showDeckNum:",
			showDeckNum,
			", type:",
			this.type
		}));
		// The outer array gets MaxDeck rows, so any panel index up to MaxDeck-1 can be filled.
		// Each branch below then allocates the rows themselves with deckCharaMaxNum slots.
		this.deckCharas = new GameObject[this.dataContainer.userData.MaxDeck][];
		eShowDeckType eShowDeckType = this.type;
		switch (eShowDeckType)
		{
		case eShowDeckType.single:
		{
			UnityEngine.Debug.Log("DispDeckData::DispDeck() DeckType.Single");
			this.decks = new GameObject[this.dataContainer.userData.MaxDeck];
			for (int i = 0; i < this.dataContainer.userData.MaxDeck; i++)
			{
				this.deckCharas[i] = new GameObject[ConstantValue.Party.deckCharaMaxNum];
			}
			// HelperChara is found under this object, even though the single deck list itself
			// lives under the standby window.
			this.helperChara = base.transform.Find("HelperChara").gameObject;
			// selectDeckId is taken from the deck at SelectDeckNum, so SelectDeckNum must be a
			// valid index into userDecks before DispDeck runs.
			this.dataContainer.deckData.selectDeckId = this.dataContainer.deckData.userDecks[this.dataContainer.deckData.SelectDeckNum].id;
			// Single mode builds one panel per deck. Panel j shows deck SelectDeckNum - 1 + j,
			// wrapped by getDeckNo. With MaxDeck 5 and SelectDeckNum 0, panels 0 to 4 show decks
			// 4, 0, 1, 2, 3, so the selected deck lands in panel 1.
			for (int j = 0; j < this.dataContainer.userData.MaxDeck; j++)
			{
				this.decks[j] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/NormalQuest/Window/NormalQuestDeck");
				this.decks[j].transform.SetParent(this.singleDeckList.transform, false);
				// The x offset is the prefab's own rect width times the panel index. A width of
				// 690 puts panels at 0, 690, 1380 and so on.
				this.vector = new Vector3((float)this.decks[j].GetComponent<RectTransform>().rect.width * (float)j, 0f, 0f);
				this.decks[j].transform.localPosition = this.vector;
				int num = this.getDeckNo(this.dataContainer.deckData.SelectDeckNum - 1 + j, this.dataContainer.userData.MaxDeck);
				this.makeSingleCharaData(j, num);
			}
			// The helper panel is filled from helperList[selectNum], so helperData.selectNum must
			// index helperList.
			this.helperChara.transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].image2.ToString());
			this.helperChara.transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].level.ToString();
			this.helperChara.transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].jobImage);
			// A character_type of at most 1 hides the helper's back pattern, and any larger value
			// shows it.
			if (this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].character_type <= 1)
			{
				this.helperChara.transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(false);
			}
			else
			{
				this.helperChara.transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(true);
			}
			Text text = this.helperChara.transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>();
			// The level Text, which now holds the plain level string, is passed to
			// ListCharaBase.getLevel together with the helper's character_type.
			text = ListCharaBase.getLevel(text, this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].level, this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].character_type);
			this.helperChara.transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].diceImage1);
			this.helperChara.transform.Find("CharaButton/Flame").GetComponent<Image>().sprite = ListCharaBase.getFlame(this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].potentialLevelId.ToString());
			// A diceId of 1 blanks both dice level texts. Any other dice shows "Lv." and its
			// level, in red when the level equals diceLevelMaxNum and in white otherwise. Because
			// both branches set the color, no tint from an earlier value remains.
			if (this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].diceId == 1)
			{
				this.helperChara.transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = string.Empty;
				this.helperChara.transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = string.Empty;
			}
			else
			{
				this.helperChara.transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = "Lv.";
				if (ConstantValue.Party.diceLevelMaxNum == this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].diceLevel)
				{
					this.helperChara.transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.red;
					this.helperChara.transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].diceLevel.ToString();
				}
				else
				{
					this.helperChara.transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.white;
					this.helperChara.transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.helperData.helperList[this.dataContainer.helperData.selectNum].diceLevel.ToString();
				}
			}
			// The dice frame is the same fixed sprite, looked up by the pair UI_Party and
			// CharaBaseFrameDice, for every dice.
			this.helperChara.transform.Find("DiceButton/Flame").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "CharaBaseFrameDice");
			// Called only after every panel and the helper panel have been filled.
			this.shiftDeckList.FirstShift(this.type);
			break;
		}
		case eShowDeckType.multiHost:
		case eShowDeckType.multiMember:
		{
			UnityEngine.Debug.Log("DispDeckData::DispDeck() DeckType.Multi");
			this.decks = new GameObject[this.dataContainer.userData.MaxDeck];
			for (int k = 0; k < this.dataContainer.userData.MaxDeck; k++)
			{
				this.deckCharas[k] = new GameObject[ConstantValue.Party.deckCharaMaxNum];
			}
			this.dataContainer.deckData.selectDeckId = this.dataContainer.deckData.userDecks[this.dataContainer.deckData.SelectDeckNum].id;
			// Multi modes build only three panels, for the previous, selected and next decks, and
			// leave the rest of decks null. For example, MaxDeck 5 with SelectDeckNum 4 gives
			// decks 3, 4, 0. Writing decks[2] requires MaxDeck to be at least 3.
			for (int l = 0; l < 3; l++)
			{
				// Every multi panel uses the same DeckList prefab as party mode. Only the fill
				// method differs, in the transition source it sets on the buttons.
				this.decks[l] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Party/Window/DeckList");
				this.decks[l].transform.SetParent(this.multiDeckList.transform, false);
				this.vector = new Vector3((float)this.decks[l].GetComponent<RectTransform>().rect.width * (float)l, 0f, 0f);
				this.decks[l].transform.localPosition = this.vector;
				int num2 = this.getDeckNo(this.dataContainer.deckData.SelectDeckNum - 1 + l, this.dataContainer.userData.MaxDeck);
				this.makeMultiCharaData(l, num2);
			}
			this.shiftDeckList.FirstShift(this.type);
			break;
		}
		case eShowDeckType.party:
		{
			UnityEngine.Debug.Log("DispDeckData::DispDeck() DeckType.Party");
			this.decks = new GameObject[this.dataContainer.userData.MaxDeck];
			for (int m = 0; m < this.dataContainer.userData.MaxDeck; m++)
			{
				this.deckCharas[m] = new GameObject[ConstantValue.Party.deckCharaMaxNum];
			}
			this.dataContainer.deckData.selectDeckId = this.dataContainer.deckData.userDecks[this.dataContainer.deckData.SelectDeckNum].id;
			// Same three-panel layout as the multi branch, parented under the party list.
			// SelectDeckNum + n - 1 gives the same index as in the other branches.
			for (int n = 0; n < 3; n++)
			{
				this.decks[n] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Party/Window/DeckList");
				this.decks[n].transform.SetParent(this.partyDeckList.transform, false);
				this.vector = new Vector3((float)this.decks[n].GetComponent<RectTransform>().rect.width * (float)n, 0f, 0f);
				this.decks[n].transform.localPosition = this.vector;
				int num3 = this.getDeckNo(this.dataContainer.deckData.SelectDeckNum + n - 1, this.dataContainer.userData.MaxDeck);
				this.makePartyCharaData(n, num3);
			}
			this.shiftDeckList.FirstShift(this.type);
			break;
		}
		// Any other type only logs an error and builds no panels. The pager below is still created
		// and sized.
		default:
			UnityEngine.Debug.LogError("DispDeckData::DispDeck() Error! QuestType Failed");
			break;
		}
		// One dot per deck is parented under this object's Pager child, whatever the type.
		for (int num4 = 0; num4 < this.dataContainer.userData.MaxDeck; num4++)
		{
			this.pageDots[num4] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Party/Window/PagerDot", base.transform.position, Quaternion.identity);
			this.pageDots[num4].transform.SetParent(base.gameObject.transform.Find("Pager").transform, false);
		}
		// The pager width grows by 30 for each deck beyond three: MaxDeck 3 gives 100 and MaxDeck
		// 5 gives 160. The height stays 100.
		base.gameObject.transform.Find("Pager").GetComponent<RectTransform>().sizeDelta = new Vector2((float)(100 + (this.dataContainer.userData.MaxDeck - 3) * 30), 100f);
		this.setPage();
	}

	/// <summary>
	/// Lights only the dot at SelectDeckNum and turns every other dot off, so if SelectDeckNum is
	/// outside 0 to MaxDeck-1 no dot is lit. pageDots must already have been filled by DispDeck.
	/// </summary>
	private void setPage()
	{
		for (int i = 0; i < this.dataContainer.userData.MaxDeck; i++)
		{
			if (i == this.dataContainer.deckData.SelectDeckNum)
			{
				this.pageDots[i].transform.Find("PagerOn").gameObject.SetActive(true);
			}
			else
			{
				this.pageDots[i].transform.Find("PagerOn").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Keeps panels 0, 1 and 2 showing the decks before, at and after SelectDeckNum, so
	/// SelectDeckNum must already name the new centre deck when this runs. Instead of reloading all
	/// three panels, it shifts the two that still hold valid content and rebuilds only the panel
	/// that came into view. Any direction other than LEFT or RIGHT only refreshes the pager.
	/// </summary>
	public void refreshDeckData(deckMoveDirrection dirrection)
	{
		if (dirrection == deckMoveDirrection.LEFT)
		{
			// LEFT moves content toward lower panels. Panel 0 takes panel 1's content before panel
			// 1 is overwritten by panel 2, so nothing is lost. Panel 2 then loads the next deck:
			// with MaxDeck 5 and a new SelectDeckNum of 4, it loads deck 0.
			this.copyCharaData(0, 1);
			this.copyCharaData(1, 2);
			this.reloadCharaData(2, this.getDeckNo(this.dataContainer.deckData.SelectDeckNum + 1, this.dataContainer.userData.MaxDeck));
		}
		else if (dirrection == deckMoveDirrection.RIGHT)
		{
			// RIGHT mirrors LEFT: panel 2 copies from panel 1 first, then panel 1 from panel 0.
			// Panel 0 then loads the previous deck, which wraps from 0 to MaxDeck-1.
			this.copyCharaData(2, 1);
			this.copyCharaData(1, 0);
			this.reloadCharaData(0, this.getDeckNo(this.dataContainer.deckData.SelectDeckNum - 1, this.dataContainer.userData.MaxDeck));
		}
		this.setPage();
	}

	/// <summary>
	/// Binds panel num's slots to its DeckBase children and fills them from deck deckNo. If that
	/// deck's userDeckCharacters is null, both buttons are disabled and the prefab's own texts and
	/// images stay. Otherwise each of the deckCharaMaxNum entries is read. This method never sets
	/// interactable back to true, unlike reloadCharaData.
	/// </summary>
	private void makeSingleCharaData(int num, int deckNo)
	{
		for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			// Slot i binds to the child DeckBase(i+1), so slot 0 is DeckBase1.
			this.deckCharas[num][i] = this.decks[num].transform.Find("DeckBase" + (i + 1)).gameObject;
			UnityEngine.Debug.Log("DispDeckData::DispDeck() j:" + i);
			if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters != null)
			{
				this.deckCharas[num][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userCharacterId.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].image2);
				this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].jobImage);
				// A baseJobId of 0 hides the back pattern and any other value shows it. Deck slots
				// test baseJobId here, where the helper panel tests character_type.
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId == 0)
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(false);
				}
				else
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(true);
				}
				Text text = this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>();
				// The level Text, already holding the plain level, is passed to
				// ListCharaBase.getLevelJobId together with the level and baseJobId.
				text = ListCharaBase.getLevelJobId(text, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId);
				// ListCharaBase.getFlame picks the character frame from potentialLevel.
				this.deckCharas[num][i].transform.Find("CharaButton/Flame").GetComponent<Image>().sprite = ListCharaBase.getFlame(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].potentialLevel);
				// Same dice rules as the helper: diceId 1 clears both level texts. Otherwise the
				// slot shows "Lv." and the level, in red at diceLevelMaxNum and in white below it.
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceId == 1)
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = string.Empty;
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = string.Empty;
				}
				else
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = "Lv.";
					if (ConstantValue.Party.diceLevelMaxNum == this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel)
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.red;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
					else
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.white;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
				}
				// The user dice id is kept as text on the slot next to the dice image.
				this.deckCharas[num][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userDiceId.ToString();
				this.deckCharas[num][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceImage1);
				this.deckCharas[num][i].transform.Find("DiceButton/Flame").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "CharaBaseFrameDice");
			}
			else
			{
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<Button>().interactable = false;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<Button>().interactable = false;
			}
			// DeckBaseNum holds the zero-based slot index and is written whether or not the deck
			// has characters.
			this.deckCharas[num][i].transform.Find("CharaButton/DeckBaseNum").GetComponent<Text>().text = i.ToString();
		}
	}

	/// <summary>
	/// Same fill as makeSingleCharaData. It also tags each slot's two buttons with a transition
	/// source that depends on the current multi role.
	/// </summary>
	private void makeMultiCharaData(int num, int deckNo)
	{
		for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			this.deckCharas[num][i] = this.decks[num].transform.Find("DeckBase" + (i + 1)).gameObject;
			// multiHost marks both buttons with MultiPlayStandby. multiMember, and any other type
			// that reaches here, gets MultiPlaySelectDeck.
			if (this.type == eShowDeckType.multiHost)
			{
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<RegistTransitionSource>().thisWindowType = eTransitionSource.MultiPlayStandby;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<RegistTransitionSource>().thisWindowType = eTransitionSource.MultiPlayStandby;
			}
			else
			{
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<RegistTransitionSource>().thisWindowType = eTransitionSource.MultiPlaySelectDeck;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<RegistTransitionSource>().thisWindowType = eTransitionSource.MultiPlaySelectDeck;
			}
			UnityEngine.Debug.Log("DispDeckData::DispDeck() j:" + i);
			// A null character list only disables both buttons and leaves the prefab content
			// untouched. Otherwise every one of the deckCharaMaxNum entries is read, so the list
			// must be at least that long.
			if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters != null)
			{
				this.deckCharas[num][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userCharacterId.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].image2);
				this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].jobImage);
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId == 0)
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(false);
				}
				else
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(true);
				}
				Text text = this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>();
				text = ListCharaBase.getLevelJobId(text, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId);
				this.deckCharas[num][i].transform.Find("CharaButton/Flame").GetComponent<Image>().sprite = ListCharaBase.getFlame(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].potentialLevel);
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceId == 1)
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = string.Empty;
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = string.Empty;
				}
				else
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = "Lv.";
					if (ConstantValue.Party.diceLevelMaxNum == this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel)
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.red;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
					else
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.white;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
				}
				this.deckCharas[num][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userDiceId.ToString();
				this.deckCharas[num][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceImage1);
				this.deckCharas[num][i].transform.Find("DiceButton/Flame").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "CharaBaseFrameDice");
			}
			else
			{
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<Button>().interactable = false;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<Button>().interactable = false;
			}
			this.deckCharas[num][i].transform.Find("CharaButton/DeckBaseNum").GetComponent<Text>().text = i.ToString();
		}
	}

	/// <summary>
	/// Party version of the fill, binding panel num to deck deckNo. It follows the same rules as
	/// makeSingleCharaData and sets no transition source.
	/// </summary>
	private void makePartyCharaData(int num, int deckNo)
	{
		for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			this.deckCharas[num][i] = this.decks[num].transform.Find("DeckBase" + (i + 1)).gameObject;
			UnityEngine.Debug.Log("DispDeckData::DispDeck() j:" + i);
			if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters != null)
			{
				this.deckCharas[num][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userCharacterId.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].image2);
				this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].jobImage);
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId == 0)
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(false);
				}
				else
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(true);
				}
				Text text = this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>();
				text = ListCharaBase.getLevelJobId(text, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId);
				this.deckCharas[num][i].transform.Find("CharaButton/Flame").GetComponent<Image>().sprite = ListCharaBase.getFlame(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].potentialLevel);
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceId == 1)
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = string.Empty;
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = string.Empty;
				}
				else
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = "Lv.";
					if (ConstantValue.Party.diceLevelMaxNum == this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel)
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.red;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
					else
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.white;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
				}
				this.deckCharas[num][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userDiceId.ToString();
				this.deckCharas[num][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceImage1);
				this.deckCharas[num][i].transform.Find("DiceButton/Flame").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "CharaBaseFrameDice");
			}
			else
			{
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<Button>().interactable = false;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<Button>().interactable = false;
			}
			this.deckCharas[num][i].transform.Find("CharaButton/DeckBaseNum").GetComponent<Text>().text = i.ToString();
		}
	}

	/// <summary>
	/// Refills an already-bound panel with deck deckNo; refreshDeckData uses it for the panel that
	/// scrolled into view. It does not look up DeckBase children again, so deckCharas[num] must
	/// already have been filled by DispDeck. Each slot is reset, because the panel still shows an
	/// older deck.
	/// </summary>
	private void reloadCharaData(int num, int deckNo)
	{
		for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			// A deck whose userDeckCharacters is null clears the slot's texts and images and
			// disables both buttons. Otherwise userDeckCharacters[i] is read for every
			// slot, so a non-null list must hold at least deckCharaMaxNum entries.
			if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters != null)
			{
				// The buttons are re-enabled first, because this panel may last have shown a deck
				// without characters and been disabled.
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<Button>().interactable = true;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<Button>().interactable = true;
				this.deckCharas[num][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userCharacterId.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].image2);
				this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level.ToString();
				this.deckCharas[num][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].jobImage);
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId == 0)
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(false);
				}
				else
				{
					this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(true);
				}
				// Same derivation as in the make* methods: the plain level text first, then
				// getLevelJobId with baseJobId, then the frame from potentialLevel.
				Text text = this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>();
				text = ListCharaBase.getLevelJobId(text, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].level, this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].baseJobId);
				this.deckCharas[num][i].transform.Find("CharaButton/Flame").GetComponent<Image>().sprite = ListCharaBase.getFlame(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].potentialLevel);
				// Each dice branch also sets the level text color, so a red max-level tint from
				// the previous deck is not carried over.
				if (this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceId == 1)
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = string.Empty;
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = string.Empty;
				}
				else
				{
					this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = "Lv.";
					if (ConstantValue.Party.diceLevelMaxNum == this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel)
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.red;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
					else
					{
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = Color.white;
						this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceLevel.ToString();
					}
				}
				this.deckCharas[num][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text = this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].userDiceId.ToString();
				this.deckCharas[num][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.deckData.userDecks[deckNo].userDeckCharacters[i].diceImage1);
			}
			else
			{
				// For an empty deck, both buttons are disabled. The ids, levels, character, job
				// and dice images are cleared and the back pattern is hidden, so the older deck's
				// character does not stay visible.
				this.deckCharas[num][i].transform.Find("CharaButton").GetComponent<Button>().interactable = false;
				this.deckCharas[num][i].transform.Find("DiceButton").GetComponent<Button>().interactable = false;
				this.deckCharas[num][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text = string.Empty;
				this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = null;
				this.deckCharas[num][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = string.Empty;
				this.deckCharas[num][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = null;
				this.deckCharas[num][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(false);
				this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = string.Empty;
				this.deckCharas[num][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = string.Empty;
				this.deckCharas[num][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text = string.Empty;
				this.deckCharas[num][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = null;
			}
			this.deckCharas[num][i].transform.Find("CharaButton/DeckBaseNum").GetComponent<Text>().text = i.ToString();
		}
	}

	/// <summary>
	/// Copies each slot's visible state from panel move into panel copy: texts, text colors,
	/// sprites, back-pattern visibility and button interactability. It reads only the UI and not
	/// deckData, so panel move must already show correct content. refreshDeckData orders its calls
	/// so that each source is copied before it is overwritten.
	/// </summary>
	private void copyCharaData(int copy, int move)
	{
		for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
		{
			this.deckCharas[copy][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text = this.deckCharas[move][i].transform.Find("CharaButton/CharaIdParam").GetComponent<Text>().text;
			this.deckCharas[copy][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite = this.deckCharas[move][i].transform.Find("CharaButton/ImageMask/CharaImage").GetComponent<Image>().sprite;
			this.deckCharas[copy][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text = this.deckCharas[move][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().text;
			// Text colors are copied along with the text, so tints set while a slot was filled
			// move with it.
			this.deckCharas[copy][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().color = this.deckCharas[move][i].transform.Find("CharaButton/CharaLevelParam").GetComponent<Text>().color;
			this.deckCharas[copy][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite = this.deckCharas[move][i].transform.Find("CharaButton/JobImage").GetComponent<Image>().sprite;
			this.deckCharas[copy][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.SetActive(this.deckCharas[move][i].transform.Find("CharaButton/ImageMask/BackPattern").gameObject.GetActive());
			this.deckCharas[copy][i].transform.Find("CharaButton/Flame").GetComponent<Image>().sprite = this.deckCharas[move][i].transform.Find("CharaButton/Flame").GetComponent<Image>().sprite;
			this.deckCharas[copy][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text = this.deckCharas[move][i].transform.Find("DiceButton/DiceLevelText").GetComponent<Text>().text;
			this.deckCharas[copy][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text = this.deckCharas[move][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().text;
			this.deckCharas[copy][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color = this.deckCharas[move][i].transform.Find("DiceButton/DiceLevelParam").GetComponent<Text>().color;
			this.deckCharas[copy][i].transform.Find("DiceButton/Flame").GetComponent<Image>().sprite = this.deckCharas[move][i].transform.Find("DiceButton/Flame").GetComponent<Image>().sprite;
			this.deckCharas[copy][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text = this.deckCharas[move][i].transform.Find("DiceButton/DiceIdParam").GetComponent<Text>().text;
			this.deckCharas[copy][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite = this.deckCharas[move][i].transform.Find("DiceButton/ImageMask/DiceImage").GetComponent<Image>().sprite;
			// Interactability moves with the content, so a panel that receives an empty deck's
			// slots ends up disabled as well.
			this.deckCharas[copy][i].transform.Find("CharaButton").GetComponent<Button>().interactable = this.deckCharas[move][i].transform.Find("CharaButton").GetComponent<Button>().interactable;
			this.deckCharas[copy][i].transform.Find("DiceButton").GetComponent<Button>().interactable = this.deckCharas[move][i].transform.Find("DiceButton").GetComponent<Button>().interactable;
			this.deckCharas[copy][i].transform.Find("CharaButton/DeckBaseNum").GetComponent<Text>().text = this.deckCharas[copy][i].transform.Find("CharaButton/DeckBaseNum").GetComponent<Text>().text;
		}
	}

	/// <summary>
	/// Wraps a deck index into 0 to deckMax-1 by adding or subtracting deckMax once. With deckMax
	/// 5, -1 gives 4, 5 gives 0 and 3 stays 3. One correction is enough for any input from -deckMax
	/// up to 2*deckMax-1, which covers every call here while SelectDeckNum lies within 0 to
	/// MaxDeck-1.
	/// </summary>
	private int getDeckNo(int no, int deckMax)
	{
		if (no >= deckMax)
		{
			no -= deckMax;
		}
		else if (no < 0)
		{
			no += deckMax;
		}
		return no;
	}
}
