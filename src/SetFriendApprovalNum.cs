/*
 * Copies the row's friendCount into friendApprovalNum before transitioning, so SendFriendApproval
 * reads the same request index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetFriendApprovalNum : MonoBehaviour 
{
	public void SetFriendApproval()
	{
		SingletonMonoBehaviour<DataContainer>.Instance.friendData.friendApprovalNum = this.GetComponent<FriendApprovalParam>().friendCount;
		this.GetComponent<TransitionButton>().DoTransition();
	}
}
