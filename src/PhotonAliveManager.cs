/*
 * Counts down once per frame after StartKeepAlive, and each time the count reaches zero it resets
 * to keepAliveTiming and calls SendKeepAlive, so a keep-alive goes out every keepAliveTiming
 * frames. SetMaster records whether this client is master, which the disconnect callback reads.
 */
using UnityEngine;
using Photon;

public class PhotonAliveManager : PunBehaviour {
	private int KeepAliveCount;
	private bool iamMaster = false;
	public readonly int keepAliveTiming = 10;

	private void Start () {
		// -1 keeps Update's countdown idle until StartKeepAlive sets a positive count.
		KeepAliveCount = -1;
	}

	private void Update () {
		if (0 < KeepAliveCount) {
			KeepAliveCount--;
			if (0 == KeepAliveCount) {
				KeepAliveCount = keepAliveTiming;
				SendKeepAlive();
			}
		}
	}

    public void SetMaster(bool isMaster) {
        this.iamMaster = isMaster;
    }
    
    public void JoinMember() {
        
    }

	public void StartKeepAlive() {		
		KeepAliveCount = keepAliveTiming;
	}

	public void StopKeepAlive() {
	}

	public void SendKeepAlive() {
	}

    override public void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        base.OnMasterClientSwitched(newMasterClient);
    }


    override public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {

        if (iamMaster) {
        }

        base.OnPhotonPlayerDisconnected(otherPlayer);
    }


}
