/*
 * Opens character selection for the deck slot shown on this object, reading the slot number from a
 * child DeckBaseNum text into selectDeckBaseNum.
 */
using UnityEngine;

public class SelectDeckChara : MonoBehaviour
{
	[SerializeField]
	private TransitionButton transitionButton;

	private ServerRequest serverRequest;

	private DataContainer dataContainer;

	private string userCharacterId;

	private void Start()
	{
		Debug.Log("SelectDeckChara::Start()");
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance; // DataContainerがHierarchy上に無いと未割当になる（コンソールにエラーが表示される）
	}

	// キャラ選択処理
	public void SelectDeckCharaRun()
	{
		Debug.Log("SelectDeckChara::SelectDeckCharaRun() deckType:" + dataContainer.deckData.deckType);

		// int.Parse throws if the child text is not an integer.
		dataContainer.deckData.selectDeckBaseNum = int.Parse(transform.Find("DeckBaseNum").GetComponent<UnityEngine.UI.Text>().text);
		transitionButton.TransitionMode = TransitionMode.Transition;
		// PathList must already hold at least three entries; the first three are overwritten.
		transitionButton.PathList[0] = "SamplePanels/Main/Footer";
		transitionButton.PathList[1] = "SamplePanels/Main/Header";
		transitionButton.PathList[2] = "SamplePanels/Main/Party/Window/CharaSelect";

		switch (dataContainer.deckData.deckType)
		{
		case eShowDeckType.single:
			GetComponent<TransitionButton>().DoTransition();
			break;
		case eShowDeckType.party:
			GetComponent<TransitionButton>().DoTransition();
			break;
		// The host case also sets MultiPlayStandby.isPhaseShift before transitioning. multiMember
		// and any other deck type do not transition.
		case eShowDeckType.multiHost:
				MultiPlayStandby.isPhaseShift = true;
				GetComponent<TransitionButton>().DoTransition();
			break;
		case eShowDeckType.multiMember:
			break;
		default:
			break;
		}
	}
}
