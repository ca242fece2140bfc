/*
 * Shows the errorCode string of the DownloadManager found by tag in a text label, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadError : MonoBehaviour {

    [SerializeField]
    private Text errorCodeText = null;

    private DownloadManager downloadManager = null;

    // Use this for initialization
    void Start () {
        downloadManager = GameObject.FindWithTag("DownloadManager").GetComponent<DownloadManager>();

        errorCodeText.text = downloadManager.errorCode;
	}

    public void OnClickBackToTitle()
    {
    }
}
