/*
 * Opens a web view for the event detail path that OnClickDetailButton stored in DataContainer. The
 * controller is created, with fixed numbers, only when none is assigned; an assigned one opens
 * nothing here.
 */
using UnityEngine;

public class EventQuestWebPopup : TransitionPanel
{
    [SerializeField] private TransitionButton closeButton;  // 閉じるボタン
    [SerializeField] private WebViewController webViewController; //　WebView制御

    private void Start()
    {
        if (webViewController == null)
        {
            this.webViewController = gameObject.AddComponent<WebViewController>();
            this.webViewController.WebViewOpen(
                gameObject,
                SingletonMonoBehaviour<DataContainer>.Instance.eventQuestListData.eventDetailUrl,
                460, 340, 64, 64, null
                );
        }
    }
}
