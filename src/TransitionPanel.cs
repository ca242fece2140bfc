using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The base class for panels that take part in a transition. It wraps the caller's callbacks so
/// that failure also runs ErrorHandling.
/// </summary>
public abstract class TransitionPanel : MonoBehaviour {
	// 成功通知delegate
	private Action _succeeded;
	// 失敗通知delegate
	private Action _failed;

	/// <summary>
	/// パネルを更新する処理
	/// </summary>
	/// <param name="succeeded">Succeeded.</param>
	/// <param name="failed">Failed.</param>
	public void UpdatePanel(Action succeeded, Action failed, GameObject obj){
		// 成功通知Actionの取り出し
		_succeeded = succeeded;
		// 失敗通知Actionの取り出し
		_failed = failed;
		// panelの更新処理を呼び出す
		this.PanelUpdate (new Action (this.Succeeded), new Action (this.Failed), obj);
	}
    /// <summary>
    /// コモンポップアップを更新する処理
    /// </summary>
    /// <param name="succeeded">Succeeded.</param>
    /// <param name="failed">Failed.</param>
    public void UpdateCommonPanel(Action succeeded, Action failed, GameObject obj, int popupNum)
    {
        // 成功通知Actionの取り出し
        _succeeded = succeeded;
        // 失敗通知Actionの取り出し
        _failed = failed;
        // panelの更新処理を呼び出す
        this.CommonPopupUpdate(new Action(this.Succeeded)
            , new Action(this.Failed), obj, popupNum);
    }

    /// <summary>
    /// 更新成功通知
    /// </summary>
    private void Succeeded ()
	{
		// 成功通知Actionを呼ぶ
		_succeeded.Invoke ();
	}

	/// <summary>
	/// 更新失敗通知
	/// </summary>
	private void Failed ()
	{
		// 失敗通知Actionを呼ぶ
		_failed.Invoke ();
		// 失敗時の処理
		this.ErrorHandling ();
	}

	/// <summary>
	/// パネルの更新処理
	/// </summary>
	/// <param name="succeeded">Succeeded.</param>
	/// <param name="failed">Failed.</param>
	protected virtual void PanelUpdate(Action succeeded, Action failed, GameObject obj) {
		// 成功通知を発行
		succeeded.Invoke ();
	}

    /// <summary>
    /// コモンポップアップの更新処理
    /// </summary>
    /// <param name="succeeded">Succeeded.</param>
    /// <param name="failed">Failed.</param>
    protected virtual void CommonPopupUpdate(Action succeeded, Action failed, GameObject obj, int popupNum)
    {
        // By default a common popup succeeds at once. Subclasses override this to fill themselves
        // in from obj and popupNum.
        succeeded.Invoke();
    }
    /// <summary>
    /// エラーハンドリングの処理
    /// </summary>
    protected virtual void ErrorHandling(){
	}
}
