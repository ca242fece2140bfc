using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends a lock change, then reloads the character list before reporting success.
/// </summary>
public class CharaLock : MonoBehaviour
{
    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;

    private Action AllSucceeded;

    void Start()
    {
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    }

    /// <summary>
    /// Call PostCharaLock
    /// </summary>
    /// <param name="sendCharaId">Send chara identifier.</param>
    /// <param name="SendLockFlag">Send lock flag.</param>
    /// <param name="Succeeded">Succeeded.</param>
    public void PostCharaLock(int sendCharaId,int SendLockFlag,Action Succeeded)
    {
        Debug.Log("CharaLock::PostCharaLock()");
        loadingPanelController.EnableLoadingIconAndBackground();
        // Only one pending callback is kept; a second call before completion replaces it.
        AllSucceeded = Succeeded;
        serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        serverRequest.PostCharaLock(sendCharaId, SendLockFlag, CharaLockSucceeded, CharaLockFailed);
    }

    /// <summary>
    /// Request succeeded about locket settled
    /// </summary>
    private void CharaLockSucceeded()
    {
        Debug.Log("CharaLock::CharaLockSucceeded()");
        // After the lock is saved the list is fetched again, so the redraw uses server data.
        serverRequest.GetCharaList(GetCharaListSucceeded, GetCharaListFailed);
    }

    /// <summary>
    /// Request failed about locket settled
    /// </summary>
    private void CharaLockFailed(string errorCode)
    {
        Debug.Log("CharaLock::CharaLockFailed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);
        // On either failure the loading panel is hidden and the transition set on the
        // ServerRequest object runs.
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// Response succeeded get chara list when lock the chara.
    /// </summary>
    private void GetCharaListSucceeded()
    {
        Debug.Log("CharaLock::GetCharaListSucceeded()");
        // Relies on a live object named "ListWindow" holding a CharaList.
        GameObject.Find("ListWindow").GetComponent<CharaList>().PublicUpdateList();
        loadingPanelController.DisableLoadingIconAndBackground(false);
        // Called only after both requests succeed.
        AllSucceeded();
    }

    /// <summary>
    /// Response failed get chara list when lock the chara.
    /// </summary>
    private void GetCharaListFailed(string errorCode)
    {
        Debug.Log("CharaLock::GetCharaListFailed()");
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
