/*
 * On start, moves itself under the FriendSelectPopup object and keeps its local layout; its OK
 * button closes that popup.
 */
using UnityEngine;

public class FriendAlreadyDeletePopup : MonoBehaviour {

	private ShowFriendSelectPopup		showFriendSelectPopup;

	private void Start()
	{
		showFriendSelectPopup = GameObject.Find("FriendSelectPopup").GetComponent<ShowFriendSelectPopup>();
		this.transform.SetParent(showFriendSelectPopup.transform, false);
	}

	public void OnClickOkButton()
	{
		showFriendSelectPopup.ClosePopup();
	}
}
