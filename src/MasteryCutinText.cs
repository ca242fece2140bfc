/*
 * Plays a cut-in made of four parts in two waves. Awake fills two parallel lists in a fixed order:
 * left-up, right-up, left-down, right-down. Indices 0 and 1 are the upper pair and 2 and 3 the
 * lower pair. OnDispText hides all four, then the coroutine shows the upper pair and plays their
 * animations 0.08 s later. After another 0.1 s it shows the lower pair, and plays theirs 0.08 s
 * after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マスタリー発動カットイン演出用クラス
/// </summary>
public class MasteryCutinText : MonoBehaviour {

	//オブジェクト
	[SerializeField]
	private GameObject leftUpObject;
	[SerializeField]
	private GameObject RightUpObject;
	[SerializeField]
	private GameObject leftDownObject;
	[SerializeField]
	private GameObject rightDownObject;
	//アニメーション
	[SerializeField]
	private Animation leftUpAnim;
	[SerializeField]
	private Animation rightUpAnim;
	[SerializeField]
	private Animation leftDownAnim;
	[SerializeField]
	private Animation rightDownAnim;

	//リスト化させて扱う
	private List<GameObject> objectList = new List<GameObject>();
	private List<Animation> animationList = new List<Animation>();

	/// <summary>
	/// OnDispText depends on this order, so Awake must have run before it is called.
	/// </summary>
	void Awake () {
		//オブジェクをリストに登録
		objectList.Add(leftUpObject);
		objectList.Add(RightUpObject);
		objectList.Add(leftDownObject);
		objectList.Add(rightDownObject);
		//アニメーションもリストに登録
		animationList.Add(leftUpAnim);
		animationList.Add(rightUpAnim);
		animationList.Add(leftDownAnim);
		animationList.Add(rightDownAnim);
	}

	//一旦全部のオブジェクトを<非表示>
	//こうしないと、バトル時に表示されているのを、それがそのまま表示されてしまう
	//あと、一旦全部を非表示にしてからの初回のみ動く移動を再生し、
	//その数フレーム後に別のバトル開始演出を出す
	public void OnDispText () {
		for (int i = 0; i < objectList.Count; i++) {
			objectList[i].SetActive(false);
		}

		StartCoroutine (DispCutinText ());
	}
	private IEnumerator DispCutinText(){

		//１つの方向のみを先に２つ出す
		//この段階ではうっとをしてない
		for (int i = 0; i < 2; i++) {
			objectList[i].SetActive(true);
		}

		//内部タイマー消化後に初回のうっと演出を開始
		yield return new WaitForSeconds (0.08f);
		for (int i = 0; i < 2; i++) {
			animationList [i].Play ();
		}

		//内部時間消化後に次のマルを表示させる
		yield return new WaitForSeconds (0.1f);
		for (int i = 2; i < 4; i++) {
			objectList[i].SetActive(true);
		}

		//内部タイマー消化後に初回のうっと演出を開始
		yield return new WaitForSeconds (0.08f);
		for (int i = 2; i < 4; i++) {
			animationList [i].Play ();
		}


	}

}
