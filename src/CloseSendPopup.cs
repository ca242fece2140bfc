/*
 * Closes this popup after any running transition ends. If FriendSearchConfirmPopup exists, it is
 * closed first, and the code waits again so the two transitions don't overlap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class CloseSendPopup : MonoBehaviour
{

	public void onCLickCloseButton()
	{
		StartCoroutine(closeAction());
	}

	private IEnumerator closeAction()
	{
		var transition = SingletonMonoBehaviour<TransitionManager>.Instance;
		while (transition.IsTransitioning) yield return null;

		if(GameObject.Find("FriendSearchConfirmPopup") != null)
		{
			GameObject.Find("FriendSearchConfirmPopup").GetComponent<TransitionButton>().DoTransition();
		}

		while (transition.IsTransitioning) yield return null;
		this.GetComponent<TransitionButton>().DoTransition();

	}
}
