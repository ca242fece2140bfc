using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アプリ中断と再開時に行う処理を管理するクラス
/// </summary>
public class AppPauseManager : MonoBehaviour
{
	// Both lists are created at declaration, so an AddAction from another component's Awake,
	// which may run before this one's, finds them.

	/// <summary>
	/// 中断時に実行する動作
	/// </summary>
	private List<UnityAction> SuspendActions { get; set; } = new List<UnityAction>();
	/// <summary>
	/// 再開時に実行する動作
	/// </summary>
	private List<UnityAction> ResumeActions { get; set; } = new List<UnityAction>();

	/// <summary>
	/// アプリ中断、再開イベント
	/// </summary>
	/// <param name="status">true:中断, false:再開</param>
	private void OnApplicationPause(bool status)
	{
		Debug.Log("AppPauseManager::OnApplicationPause() status:" + status);

		// Unity passes true when the app goes to the background and false when it comes back; the
		// two lists are never both run for one event.
		if(status)
		{
			if(0 < SuspendActions.Count)
			{
				// 登録した関数をコール(中断)
				foreach(UnityAction action in SuspendActions)
				{
					// AddAction never stores null, so this check only guards entries changed by
					// other means.
					if(null != action)
					{
						// Actions run in the order they were added; an action that adds or removes
						// an entry while this loop runs makes the foreach throw.
						action();
					}
				}
			}
		}
		else
		{
			if(0 < ResumeActions.Count)
			{
				// 登録した関数をコール(再開)
				foreach(UnityAction action in ResumeActions)
				{
					if(null != action)
					{
						action();
					}
				}
			}
		}
	}

	/// <summary>
	/// アプリ中断、再開時のイベント追加
	/// </summary>
	/// <param name="action">イベントに加えるコールバック関数</param>
	/// <param name="type">suspend: 中断, resume: 再開</param>
	public void AddAction(UnityAction action, ePauseActionType type)
	{
		Debug.Log("AppPauseManager::AddAction() type:" + type);
		// A null action is ignored without logging, so passing null is a no-op.
		if(null != action)
		{
			switch(type)
			{
				case ePauseActionType.suspend:
					// Duplicates are allowed; adding the same action twice makes it run twice per
					// event.
					SuspendActions.Add(action);
					break;
				case ePauseActionType.resume:
					ResumeActions.Add(action);
					break;
				default:
					Debug.LogError("AppPauseManager::AddAction() type:" + type);
					break;
			}
		}
	}

	/// <summary>
	/// アプリ中断、再開時のイベント削除
	/// </summary>
	/// <param name="action">イベントから削除するコールバック関数</param>
	/// <param name="type">suspend: 中断, resume: 再開</param>
	public void RemoveAction(UnityAction action, ePauseActionType type)
	{
		Debug.Log("AppPauseManager::RemoveAction() type:" + type);
		if(null != action)
		{
			switch(type)
			{
				case ePauseActionType.suspend:
					// List.Remove drops only the first matching entry, so an action added twice
					// needs two removals.
					SuspendActions.Remove(action);
					break;
				case ePauseActionType.resume:
					ResumeActions.Remove(action);
					break;
				default:
					Debug.LogError("AppPauseManager::RemoveAction() type:" + type);
					break;
			}
		}
	}
}
