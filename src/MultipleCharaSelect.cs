using UnityEngine;

/// <summary>
/// The screen that picks a whole deck line-up at once. It may be opened from the party screen or
/// from a multiplayer waiting room, whose Photon connection has to live on while the deck is
/// edited. Leaving by the back button (or after the line-up is saved) returns to the screen it was
/// opened from and keeps the connection; leaving any other way drops it.
/// </summary>
public class MultipleCharaSelect : MonoBehaviour
{
	/// <summary>
	/// True when this screen is left for the screen it came from, so OnDestroy keeps the Photon
	/// connection. SetSelectDeckChara sets it before returning after a save.
	/// </summary>
	[System.NonSerialized]
	public bool isPhaseShift;

	/// <summary>
	/// 戻るボタン
	/// </summary>
	[SerializeField]
	private TransitionButton backButton;

	private PhotonController photonController;

	private void Start()
	{
		Debug.Log("MultipleCharaSelect::Start() ");

		// Reset on each start so an earlier transition does not skip the disconnect.
		isPhaseShift = false;
		photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
	}

	private void OnDestroy()
	{
		Debug.Log("MultipleCharaSelect::OnDestroy() isPhaseShift:" + isPhaseShift);

		if (!isPhaseShift && photonController != null)
		{
			photonController.Disconnect();
		}
	}

	/// <summary>
	/// Returns to the screen this one was opened from, as recorded by the transition source.
	/// </summary>
	public void OnClickBackButton()
	{
		Debug.Log("MultipleCharaSelect::OnClickBackButton() ");

		// The connection is kept only when already connected, as on the other character screens.
		if (photonController.IsConnect)
		{
			isPhaseShift = true;
		}
		// The path is replaced before the transition so the back button goes to the recorded
		// source screen.
		ReplaceTransitionPath replaceTransitionPath = backButton.gameObject.GetComponent<ReplaceTransitionPath>();
		if (replaceTransitionPath != null)
		{
			replaceTransitionPath.ReplacePath();
		}
		backButton.DoTransition();
	}
}
