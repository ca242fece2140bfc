/*
 * Aims the tutorial spotlight at the current character. Start reads the x positions of the first
 * four children of characters and hides the black screen. It then waits until BossPhase.nextChara
 * is below 4 and moves the view rect to that character's x position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBossPhaseGetActive : MonoBehaviour {

	// メインキャンバス
	GameObject mainCanvas;
	// ボス画面解析用
	BossPhase bossPhase = null;
	float[] posArray;

	[SerializeField]
	private GameObject characters;

	//PanelRoot/BossPhaseのキャラクター画像
	GameObject[] character;

	// Use this for initialization
	IEnumerator Start () {
		TutorialLeadPointScreen	tutorialLeadPointScreen = GetComponent<TutorialLeadPointScreen>();
		posArray			 = new float[4];
		// 座標リストに格納
		for( int count = 0 ; count < 4 ; count++ ){
			posArray[count]	 =
			characters.transform.GetChild(count).gameObject.transform.localPosition.x;
		}
		mainCanvas = GameObject.FindWithTag("MainCanvas");
		bossPhase = mainCanvas.transform.Find("PanelRoot/BossPhase").GetComponent<BossPhase>();

		Vector2 rectPos = GetComponent<TutorialLeadPointScreen>().viewRect.localPosition;
		tutorialLeadPointScreen.EnableBlackScreen(false);

		/// nextCharaが4以上の場合は待機
		while(4 <= bossPhase.nextChara){
			yield return null;
		}

		// ローカル座標に確定
		rectPos.x = posArray[bossPhase.nextChara];
		// 座標確定
		tutorialLeadPointScreen.viewRect.localPosition = rectPos;
		// ビューポイント設定
		tutorialLeadPointScreen.SetViewMask();

		// 黒い画面
		tutorialLeadPointScreen.EnableBlackScreen(true);
	}
}
