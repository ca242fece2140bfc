/*
 * Copies the selected deck's characters into the deckData multiple-select slot arrays, then fires
 * the serialized transition button. The DataContainer reference is taken in Start, so
 * SetAndTransition must not run before Start. Slots are filled by index from 0 up to
 * deckCharaMaxNum.
 */
using UnityEngine;

public class SetMultipleSelectChara : MonoBehaviour {
	[SerializeField] private TransitionButton multipleSelectButton = null;
	private DataContainer dataContainer;

	private void Start ()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;		
	}

	public void SetAndTransition()
	{
		// A deck with no character list gets every slot cleared to empty strings and zeros, which
		// the selection screen treats as an empty slot.
		if (dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters == null) {
			for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++) {
				dataContainer.deckData.multipleSelectChara[i] = string.Empty;
				dataContainer.deckData.multipleSelectCharaImage[i] = string.Empty;
				dataContainer.deckData.multipleSelectJobImage[i] = string.Empty;
				dataContainer.deckData.multipleSelectCharaPotential[i] = string.Empty;
				dataContainer.deckData.multipleSelectCharaLevel[i] = 0;
				dataContainer.deckData.multipleSelectBaseJobId[i] = 0;
			}
		} else {
			// Otherwise each slot i takes deck character i, so userDeckCharacters must hold at
			// least deckCharaMaxNum entries.
			for (int i = 0;	i < ConstantValue.Party.deckCharaMaxNum; i++) {
				dataContainer.deckData.multipleSelectChara[i] = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].userCharacterId.ToString();
				dataContainer.deckData.multipleSelectCharaImage[i] = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].image2;
				dataContainer.deckData.multipleSelectCharaPotential[i] = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].potentialLevel;
				dataContainer.deckData.multipleSelectCharaLevel[i] = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].level;
				dataContainer.deckData.multipleSelectJobImage[i] = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].jobImage;
				dataContainer.deckData.multipleSelectBaseJobId[i] = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].baseJobId;
			}
		}
		multipleSelectButton.DoTransition();
	}
}
