/*
 * Steps through the tutorial content prefabs listed in contentslList one at a time, resuming at
 * the index saved in ClientPrefs. Each content object is parented under this one. When nextEvent
 * fires, NextContents waits for the content to empty, destroys it, saves the raised index and
 * loads the next entry. After the last entry it saves -1, tells GameController the tutorial is
 * finished and destroys itself.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/**
 * チュートリアムのコンテントを順番に表示する
 */
public class TutorialControl : MonoBehaviour
{
	//チュートリアルはここで進捗管理する:tutorialProgress
	public enum TutorialAdvance
	{
		InputName		= 0,
		Gacha			= 1,
		AbilityBoard	= 2,
		ReleasePhase	= 3,
		BossPhase		= 4,	//ボスフェイズチュートリアル
		Done			= 5,
	}

	[SerializeField]
	public string[]				contentslList;
	private int					progress;

	[NonSerialized]
	public GameObject			currentContent;
	[NonSerialized]
	public Action				nextEvent;

	
	private void Start()
	{
		//子パネルの後に(取扱説明書パネルの前に)配置する
		transform.SetParent(GameObject.FindWithTag("SubCanvas").transform, false);
		int siblingIndex = GameObject.FindWithTag("SubPanelRoot").transform.GetSiblingIndex();
		// Example: if SubPanelRoot is sibling 2, this object becomes sibling 3 and is drawn above
		// it.
		transform.SetSiblingIndex(siblingIndex + 1);

		nextEvent = StartNextContents;
		progress = SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress;
		// A saved index past the last entry restarts from 0; for example, a stored 7 with five
		// entries gives 0.
		if(progress > contentslList.Length - 1)
		{
			progress = 0;
		}
		ContentsLoad(progress);
	}


	/// <summary>
	/// チュートリアムコンテンツの読み込み
	/// </summary>
	/// <param name="progress"></param>
	private void ContentsLoad(int progress)
	{
		string prefabPath = contentslList[progress];
		currentContent = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(prefabPath);
		currentContent.transform.SetParent(this.transform, false);
		currentContent.name = Path.GetFileName(contentslList[progress]);
	}

	//このオブジェクトが破棄されたら最後の進捗度を保存しておく
	private void OnDestroy()
	{
		// Also runs after the self-destroy in NextContents, so -1 is written again there.
		SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress = progress;
	}


	/// <summary>
	/// 途中でデータ消去された場合
	/// </summary>
	/// <param name="prog"></param>
	public void OnDeleteUID(int prog)
	{
		// Only changes the field; the value reaches ClientPrefs on the next advance or in
		// OnDestroy.
		progress = prog;
	}

	public void StartNextContents()
	{
		StartCoroutine(NextContents());
	}
	
	/// <summary>
	/// 次シーケンスへ移行するための処理
	/// </summary>
	private IEnumerator NextContents()
	{
		Transform panelRootTrans = GameObject.FindWithTag("PanelRoot").transform;
		// Runs the transition on this object's TransitionButton unless PanelRoot is empty or its
		// first child is named BossPhase.
		if((0 < panelRootTrans.childCount) && !(panelRootTrans.GetChild(0).name == "BossPhase"))
		{
			GetComponent<TransitionButton>().DoTransition();
		}
		// Polls each frame until the content has no children left, that is, until its screens have
		// been destroyed.
		while(0 != currentContent.transform.childCount)
		{
			yield return null;
		}
	
		Destroy(currentContent);
		if(-1 != progress)
		{	//最後のメッセージの場合は、最後のメッセージのみ表示させて終了したいので、進捗度を-1にはしない
			progress++;
			SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress = progress;
		}
		// Example: with five entries, progress 4 is raised to 5, which is out of range, so the
		// tutorial ends.
		if(contentslList.Length > progress)
		{
			ContentsLoad(progress);
		}
		else
		{	//最後のメッセージ
			progress = -1;
			SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress = progress;
			//チュートリアムイベント終了を親に伝える
			GameObject.FindWithTag("GameController").GetComponent<GameController>().TutorialFinished();
			Destroy(gameObject);
		}
	}
}
