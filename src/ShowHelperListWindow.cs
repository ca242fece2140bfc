/*
 * Loads the helper list from the server when the panel updates and shows the loading overlay
 * during the request. PanelUpdate keeps the caller's success and failure callbacks and passes its
 * own Succeeded and Failed to GetHelperData. Those handlers either build the list or go back
 * through a transition, hide the overlay and report to the caller. The sort button hands the
 * list's refresh method to DataContainer before it opens the sort window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class ShowHelperListWindow : TransitionPanel
{
    [NonSerialized]
    public Transform itemList;
    [NonSerialized]
    public eShowListType showListType;

    [SerializeField]
    private GameObject helperOrderSelectButton;

    private ServerRequest serverRequest;
    private Action succeeded;
    private Action failed;

    private DataContainer dataContainer;
    private LoadingPanelController loadingPanelController;

    protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
    {
        UnityEngine.Debug.Log("ShowHelperListWindow::PanelUpdate()");
        this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        this.loadingPanelController.EnableLoadingIconAndBackground();
        this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        // Kept so that Succeeded and Failed, which GetHelperData calls, can report back to whoever
        // started the panel update.
        this.succeeded = succeeded;
        this.failed = failed;

        this.serverRequest.GetHelperData(this.Succeeded, this.Failed);
    }

    //--貰ったデータを表示。リストの作成
    void Succeeded()
    {
        UnityEngine.Debug.Log("ShowHelperListWindow::Succeeded()");
        //--helperSelectが持ってる処理を実行
        this.GetComponent<HelperSelect>().SetScroll();
        this.loadingPanelController.DisableLoadingIconAndBackground(false);

        // The caller's success callback runs last, after the scroll list is built and the overlay
        // is hidden.
        this.succeeded();
    }

    //--現状、戻るでクエスト準備に戻る
    void Failed(string errorCode)
    {
        UnityEngine.Debug.Log("ShowHelperListWindow::Failed()");
        // On failure the caller is told first; then the overlay is hidden and the TransitionButton
        // on the ServerRequest's object is fired. The error code is not used.
        this.failed();
        this.loadingPanelController.DisableLoadingIconAndBackground(false);

        // 前の画面に戻る。
        this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    //--helperOrderSelectWindowを呼ぶ。
    public void OnClickSortButton()
    {
        UnityEngine.Debug.Log("ShowHelperListWindow::OnClickSortButton()");
        // Relies on PanelUpdate having set dataContainer. Whatever later reads SortUpdateAction
        // can rebuild this helper list after a new order is picked.
        this.dataContainer.SortUpdateAction = this.GetComponent<HelperSelect>().PublicUpdataList;

        this.helperOrderSelectButton.GetComponent<TransitionButton>().DoTransition();
    }
}
