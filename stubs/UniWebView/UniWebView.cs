// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewEdgeInsets): a web view component
// that shows nothing. It keeps the page it was sent to (url), whether it is shown, the insets its
// InsetsForScreenOreitation handler gave on Show, and the pages before it for GoBack. Every Load
// and GoBack succeeds and raises OnLoadComplete(this, true, null) on the next frame, from a
// coroutine on the component (so, as for any coroutine, only while its object is active).
// UniWebViewHelper, UniWebViewOrientation and UniWebViewTransitionEdge are the game's own files.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadCompleteDelegate OnLoadComplete;
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

    /// <summary>The page to load, and after a Load or GoBack the page shown.</summary>
    public string url;
    public bool backButtonEnable = true;

    private string currentPage;
    private readonly List<string> history = new List<string>();
    private Coroutine pendingLoad;

    /// <summary>Whether Show was called last (true) or Hide (false, the start state).</summary>
    public bool IsShown { get; private set; }

    /// <summary>What the InsetsForScreenOreitation handler answered on the last Show; null before.</summary>
    public UniWebViewEdgeInsets insets { get; private set; }

    /// <summary>Loads url: the page shown before, if another, goes on the back history.</summary>
    public void Load()
    {
        if (currentPage != null && currentPage != url) history.Add(currentPage);
        currentPage = url;
        RaiseLoadComplete();
    }

    public bool CanGoBack() { return history.Count > 0; }

    /// <summary>Goes back to the page before (raising OnLoadComplete again); nothing when there is none.</summary>
    public void GoBack()
    {
        if (history.Count == 0) return;
        currentPage = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        url = currentPage;
        RaiseLoadComplete();
    }

    /// <summary>Shows at once whatever the transition; finishAction is called right away.</summary>
    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        IsShown = true;
        if (InsetsForScreenOreitation != null) insets = InsetsForScreenOreitation(this, UniWebViewOrientation.Portrait);
        if (finishAction != null) finishAction();
    }

    /// <summary>Hides at once whatever the transition; finishAction is called right away.</summary>
    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        IsShown = false;
        if (finishAction != null) finishAction();
    }

    private void RaiseLoadComplete()
    {
        if (pendingLoad != null) StopCoroutine(pendingLoad);
        pendingLoad = StartCoroutine(LoadCompleteNextFrame());
    }

    private IEnumerator LoadCompleteNextFrame()
    {
        yield return null;
        pendingLoad = null;
        if (OnLoadComplete != null) OnLoadComplete(this, true, null);
    }
}
