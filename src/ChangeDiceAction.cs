/*
 * Swaps the dice equipped on the currently selected character. ChangeAction posts the change, and
 * on success re-fetches the user's decks before recording the new dice id and refreshing the
 * sibling DiceList. The loading overlay stays up across both requests and is hidden on every
 * outcome. A failure at either step fires the TransitionButton on the server request object. Start
 * must run before ChangeAction, because it caches the data container, the request component and
 * the loading panel.
 */
using UnityEngine;

public class ChangeDiceAction : MonoBehaviour
{
	private ServerRequest serverRequest;

	private DataContainer dataContainer;

	private LoadingPanelController loadingPanelController;

	/// <summary>
	/// Holds the id passed to ChangeAction until the deck reload succeeds, when it is copied into
	/// diceListData.equipmentDiceId.
	/// </summary>
	private int selectedDiceId;

	private void Start()
	{
		Debug.Log("ChangeDiceAction::Start()");
		this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
	}

	public void ChangeAction(int changeDiceId)
	{
		// Stored before the post so GetDecksSucceeded can apply it; a second call before the first
		// completes overwrites it.
		this.selectedDiceId = changeDiceId;
		this.loadingPanelController.EnableLoadingIconAndBackground();
		this.serverRequest.PostChangeDice(this.dataContainer.diceListData.selectCharaId, changeDiceId,
			() =>
			{
				this.ChangeDiceSucceeded();
			},
			delegate(string errorCode)
			{
				this.ChangeDiceFailed(errorCode);
			});
	}

	private void ChangeDiceSucceeded()
	{
		Debug.Log("ChangeDiceAction::DiceBaseActionSucceeded()");
		// The overlay is left on here and is hidden only once the deck request finishes, in
		// GetDecksSucceeded or GetDecksFailed.
		this.serverRequest.GetUserDecks(() =>
		{ 
			this.GetDecksSucceeded();
		},
		(error) =>
		{
			this.GetDecksFailed(error);
		}
		);
	}

	private void ChangeDiceFailed(string errorCode)
	{
		Debug.Log("ChangeDiceAction::DiceBaseActionFailed() errorCode:" + errorCode);
		this.loadingPanelController.DisableLoadingIconAndBackground(false);
		if ("121" == errorCode)
		{
			this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
			return;
		}
		this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	private void GetDecksSucceeded()
	{
		Debug.Log("ChangeDiceAction::GetDecksSucceeded()");
		this.loadingPanelController.DisableLoadingIconAndBackground(false);
		// The local equipped id changes only after the decks reload, and the list is refreshed
		// afterwards so it shows the new dice.
		this.dataContainer.diceListData.equipmentDiceId = this.selectedDiceId;
		base.GetComponent<DiceList>().PublicUpdateList();
	}

	private void GetDecksFailed(string errorCode)
	{
		Debug.Log("ChangeDiceAction::GetDecksFailed()");
		this.loadingPanelController.DisableLoadingIconAndBackground(false);
		this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
