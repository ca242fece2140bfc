/*
 * Button handler that passes a screen or popup change to the TransitionManager singleton according
 * to the configured mode, with its own GameObject as the source.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransitionButton : MonoBehaviour
{
	// ロードするパスリスト
	[SerializeField]
	private List<string> pathList;
	// ロードするパス
	[SerializeField]
	private string path;
	// 閉じるポップアップ
	[SerializeField]
	private GameObject closePopup;
	// トランジションのモード
	[SerializeField]
	private TransitionMode transitionMode;
	// 遷移元の登録
	private RegistTransitionSource registTransitionSource;

	public List<string> PathList {
		get {
			return this.pathList;
		}
		set {
			this.pathList = value;
		}
	}
	
	public TransitionMode TransitionMode{
		set{ transitionMode = value;}
		get{ return transitionMode;}
	}

	public string Path{
		set{ path = value;}
		get{ return path;}
	}

	public GameObject ClosePopup{
		set{ closePopup = value;}
		get{ return closePopup;}
	}

	public void DoTransition(){
		// If a RegistTransitionSource sits on the same object, it records the source before the
		// transition starts.
		registTransitionSource = this.GetComponent<RegistTransitionSource> ();
		if (null != registTransitionSource) {
			registTransitionSource.RegistSource ();
		}
		// Full transitions read PathList and popup openings read Path, while TransitionPopup and
		// ClosePopupAndTransition also pass ClosePopup. Any mode not listed by a case falls to the
		// default and closes ClosePopup.
		switch (transitionMode) {
		// 遷移のとき
		case TransitionMode.Transition:
			// 遷移処理
			TransitionManager.Instance.StartTransition (this.PathList, this.gameObject);
			break;
			// ポップアップ表示のとき
		case TransitionMode.OpenPopup:
			// ポップアップ処理
			TransitionManager.Instance.OpenPopup (this.Path, this.gameObject);
			break;
			// ポップアップの遷移のとき
		case TransitionMode.TransitionPopup:
			// ポップアップの遷移
			TransitionManager.Instance.TransitionPopup (this.Path, this.ClosePopup, this.gameObject);
			break;
			// ポップアップを閉じて遷移しようとしたとき
		case TransitionMode.ClosePopupAndTransition:
			// ポップアップを閉じて遷移
			TransitionManager.Instance.ClosePopupAndTransition (this.PathList, this.ClosePopup, this.gameObject);
			break;
			// ポップアップを閉じるとき
		default:
			// ポップアップを閉じる
			TransitionManager.Instance.ClosePopup (this.ClosePopup);
			break;
		}
	}
}
