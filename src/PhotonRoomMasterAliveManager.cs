/*
 * Every two seconds, scans PhotonNetwork.playerList for a master client and calls the registered
 * callback on each check that finds none. OnDestroy drops the callback and stops the loop.
 */
using UnityEngine;
using System.Collections;

public class PhotonRoomMasterAliveManager : Photon.PunBehaviour
{
	public void SetCallBack(UnityEngine.Events.UnityAction callBackProc)
	{
		this.prvCallBack = callBackProc;
	}

	private PhotonController photonController;
	private UnityEngine.Events.UnityAction prvCallBack;
	private float loopWaitSec = 2.0f;

    void Start () {
		photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        StartCoroutine(mainLoop());
	}

	private IEnumerator mainLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopWaitSec);
			var findFlag = false;
			// Checks every player currently in the room.
			foreach(var mcp in PhotonNetwork.playerList){
				if(mcp != null){
					if(mcp.IsMasterClient) {
						findFlag = true;
                        Debug.Log(" findFlag = true !!");
						break;
					}
				}
			}
			// Without a registered callback, a missing master is simply ignored.
			if (findFlag == false && prvCallBack != null) {
				prvCallBack();
			}
		}
	}

	void OnDestroy() {
		prvCallBack = null;
		StopAllCoroutines();
	}
}
