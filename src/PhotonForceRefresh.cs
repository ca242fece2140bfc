/*
 * Shows the loading panel when the scene starts and asks PhotonController to disconnect if
 * PhotonNetwork is not already Disconnected. It then waits frame by frame until that state is
 * reached before hiding the panel. It needs objects tagged PhotonController and LoadingPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhotonForceRefresh : MonoBehaviour {
	    private PhotonController photonController;
    private LoadingPanelController loadingPanelCtrl;

    private IEnumerator Start()
    {
		Debug.Log( "PhotonForceRefresh::Start() " );
        this.photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        this.loadingPanelCtrl = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        Debug.Log("<color=red>" + PhotonNetwork.connectionState.ToString() + "</color>");

        this.loadingPanelCtrl.EnableLoadingIconAndBackground();

        if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            Debug.Log("<color=red> force Disconnect </color>");
            this.photonController.Disconnect();
        }

		Debug.Log( "PhotonForceRefresh::LoadindWait...() " );
        // The loading panel stays up until PhotonNetwork's own state reads Disconnected, not
        // merely until Disconnect returns.
        while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield return null;
			Debug.Log( "PhotonForceRefresh::LoadindWait...() " );
        }
        this.loadingPanelCtrl.DisableLoadingIconAndBackground(false);
    }
}
