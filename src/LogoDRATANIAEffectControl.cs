/*
 * Plays a three-image logo effect over the UI in one of two forms. On enable it caches each
 * child's Image, hides them and resets missFlag. 0.1 s later it picks the miss form if missFlag or
 * inspectorMissDrataniaFlag is set, otherwise the normal form. The normal form fades and shrinks
 * the images in with staggered delays, shakes PanelRoot, then fades and stretches them out. The
 * miss form tints them red and grows them instead. In both forms the coroutine for image index 2
 * ends by deactivating the object, which also stops coroutines still running on it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// ゾロ目演出用コンポーネント
/// </summary>
public class LogoDRATANIAEffectControl : MonoBehaviour {

	//目の演出に使用する画像
	[SerializeField]
	private GameObject[] childLogo;
	private Image[] logoImage;

	//インスペクタから検査
	[SerializeField]
	private bool inspectorMissDrataniaFlag;

	//startLargeSizeを加算したサイズをdefaultScaleになるので
	//ゾロ目デフォルト時、通常のゾロ目デフォルトからさらにこの倍率でサイズアップ、保険で持たせてるパラメタ
	private float defaultScale = 0.8f;

	//色について
	//アルファ、明るさ
	//アルファ変化させるときの２値
	[SerializeField]
	private float alfaColorFadeInTime = 0.1f;

	//ゾロ目画像のイン時の変化時間
	[SerializeField]
	private float smallInTime = 0.1f;
	//変化時スケールの初期値
	[SerializeField]
	private float startLargeSize = 35;

	//アウト時の冒頭待機時間
	[SerializeField]
	private float fadeOutStartTime = 0.5f;
	//ゾロ目画像のアウト時の変化時間
	[SerializeField]
	private float alfaColorFadeOutTime = 0.1f;

	/// <summary>
	/// Multiplier for the fade-in alpha only. OnEnable does not reset it, so a value set through
	/// setAlfaValue carries over to later runs.
	/// </summary>
	private float alfaValue = 1f;

	/// <summary>
	/// 外部からのアルファ調整
	/// 	主に１回目演出実施後（合計日付獲得演出時）に他の演出と被らないようにする制御を行う時に使用
	/// </summary>
	/// <param name="argsVal">Arguments value.</param>
	public void setAlfaValue(float argsVal){
		alfaValue = argsVal;
	}

	//ミスゾロの場合はスケール値を別に変更する
	[SerializeField]
	private float misszoroScale = 40;

	[SerializeField]
	private float misszorotime = 1f;

	/// <summary>
	/// Must be set after the object is enabled, because OnEnable clears it, and within the 0.1 s
	/// before StartAnimetion reads it. The first miss image clears it again.
	/// </summary>
	public bool missFlag {
		get; set;
	}

	void OnEnable ()
	{
		logoImage = new Image[childLogo.Length];
		for (int i = 0; i < 3; i++)
		{
			logoImage[i] = childLogo [i].GetComponent<Image> ();
			//子オブジェクトのイメージを透明にしておく
			logoImage[i].color = new Color(1,1,1,0f);
		}
		//ミスフラグの初期化
		missFlag = false;

		// The method is named by string here, so it must match StartAnimetion exactly.
		base.Invoke ("StartAnimetion", 0.1f);//オブジェクト生成を待って開始
	}

	/// <summary>
	/// Starts the animetion.
	/// </summary>
	private void StartAnimetion ()
	{
		//見やすさのためにゾロ目演出を被らないようにするため最下層に移動
		transform.SetAsFirstSibling ();
		//ゾロ目演出を開始
		if (missFlag || inspectorMissDrataniaFlag) {
			StartMissDratania ();	//ミスの場合
		} else {
			StartDratania();	//ゾロの場合
		}
	}

		/// <summary>
		/// 拡大サイズ制御
		/// </summary>
		/// <param name="intIndex">画像の番号.</param>
		/// <param name="delaySec">遅延時間.</param>
		private IEnumerator fadeInSizeControler(int intIndex,float delaySec)
	{
		//遅延
		yield return new WaitForSeconds (delaySec);//開始の時間

		//サイズの時間を除算しておき
		float fadeVal = 1f / (smallInTime * 60f);
		//一定の時間でサイズが規定値の値になるように
		for (int i = 0; i <= smallInTime * 60f; i++)
		{
			// Scale runs from defaultScale + startLargeSize down to defaultScale, one step per
			// frame. With smallInTime 0.1 the loop counts i from 0 to 6 with fadeVal 1/6, so the
			// scale goes 35.8, about 30, and so on, ending at 0.8 when i is 6.
			float tmpScale = defaultScale + startLargeSize - startLargeSize * ((float)i * fadeVal);
			logoImage [intIndex].transform.localScale = new Vector3 (tmpScale, tmpScale, 1);
			yield return null;
		}

		// Runs once per image, so the normal form shakes PanelRoot three times in succession.
		// Needs an ObjectShaker on this object and a MainCanvas-tagged object with a PanelRoot
		// child.
		GetComponent<ObjectShaker> ().Shake (GameObject.FindGameObjectWithTag ("MainCanvas").transform.Find("PanelRoot").gameObject, 0.3f, 0.3f, 0.4f);

		//ゾロSE用分岐処理	

		//SE（ゾロ）
		switch (intIndex) {
		// Only the middle image plays this sound, so it sounds once per run.
		case 1:
			//ゾロ（変更）
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/ReleasePhase/ReleaseToBoss_22_ToGround", 1.0f);
			break;

		}
	}

	/// <summary>
	/// ゾロ目成分画像選択
	/// </summary>
	private void StartDratania (){

		//ゾロ目演出用ランダム角度生成
		float tmpValue = Random.Range (-20f, 20f);
		// All three images share one random tilt between -20 and 20 degrees. Rotation is reset
		// first so the tilt does not add to the previous run's. Alpha and size coroutines start 0,
		// 0.05 and 0.1 s apart.
		for (int i = 0; i < 3; i++) {
			//ゾロ目画像の成分のアルファ値を低く起動
			logoImage [i].color = new Color (1, 1, 1, 0);

			//ランダムに回転
			childLogo [i].transform.rotation = Quaternion.identity;
			childLogo [i].transform.Rotate (Vector3.forward, tmpValue);

			//アルファを変化する
			float addAllow = 1.0f;
			float fadeValue = 0.5f;
			float delayTime = 0.05f;
			switch (i) {
			case 0:
				//アルファ操作
				StartCoroutine (fadeIn (i, fadeValue, delayTime * i, Color.white));
				break;
			case 1:
				//アルファ操作
				StartCoroutine (fadeIn (i, addAllow, delayTime * i, Color.white));
				break;
			case 2:
				//アルファ操作
				StartCoroutine (fadeIn (i, fadeValue, delayTime * i, Color.white));
				break;
			}

			//サイズ操作
			StartCoroutine(fadeInSizeControler (i, delayTime * i));

		}
		//ゾロ目カットインを消す
		base.Invoke ("fadeOutStarter", fadeOutStartTime);
	}

	/// <summary>
	/// 目の画像のイン演出を徐々に行う
	/// </summary>
	/// <returns>The in.</returns>
	/// <param name="intIndex">Index.</param>
	/// <param name="argsAlfa">アルファの倍率どの明るさも減算してしまうのでゾロが目立たないので必要</param>
	private IEnumerator fadeIn(int intIndex, float argsAlfa, float delaySec, Color argsColor)
	{//ゾロ目表のイン演出
		//遅延
		yield return new WaitForSeconds (delaySec);
		//ゾロの各画像を徐々に表示する
		float fadeVal = 1f / (alfaColorFadeInTime * 60f);
		for (float i = 1; i < alfaColorFadeInTime * 60f; i++) 
		{
			// Alpha is i / (alfaColorFadeInTime * 60) times alfaValue. The loop stops before i
			// reaches that count, so the last value stays one step short of alfaValue.
			logoImage[intIndex].color = new Color (argsColor.r,argsColor.g,argsColor.b, i * fadeVal * alfaValue);
			yield return null;
		}
	}
	/// <summary>
	/// ゾロ目アウトする画像の準備と処理を進める
	/// </summary>
	private	void fadeOutStarter()
	{
		//SE（ゾロ）
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_49_Dice_Dratania", 1.0f);

		//徐々にゾロ目表をフェードアウト（消去）
		StartCoroutine(fadeOut(0,0.4f,0f));
		// Fade-outs start 0.1 s apart, so index 2 starts last; with equal loop lengths it also
		// ends last, and its end deactivates the object.
		StartCoroutine(fadeOut(1,0.4f,0.1f));
		StartCoroutine(fadeOut(2,0.4f,0.2f));
	}
	/// <summary>
	/// 目の画像のフェード演出を徐々に行う
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="intIndex">Index.</param>
	/// <param name="argsAlfa">Arguments alfa.</param>
	private IEnumerator fadeOut(int intIndex, float argsAlfa, float delaySec)
	{//ゾロ目表をアウト演出
		//遅延
		yield return new WaitForSeconds (delaySec);
		//ゾロの各画像を徐々に消す
		float fadeVal = 1f / (alfaColorFadeOutTime * 60f);
		for (int i = 1; i < alfaColorFadeOutTime * 60f; i++) 
		{
			// Alpha falls from just under argsAlfa toward zero and does not use alfaValue. Scale
			// is multiplied by 1.1 each frame. With the default time the loop runs i from 1 to 5,
			// so the images end about 1.6 times their starting size.
			logoImage[intIndex].color = new Color (1, 1, 1, (1 - (i * fadeVal)) * argsAlfa);
			//伸びていくイメージ
			childLogo[intIndex].transform.localScale += (childLogo[intIndex].transform.localScale * 0.1f);

			yield return null;
		}

		//リストの数だけアウトの処理を行うので
		//最後の番号なら実施
		if (2 == intIndex) {
			//成分を全て消す
			gameObject.SetActive (false);
			//演出終了
		}
	}
	/// <summary>
	/// ミスゾロ演出選択
	/// </summary>
	private void StartMissDratania (){
		//ミスゾロ演出用ランダム角度生成
		float tmpValue = Random.Range (-20f, 20f);
		for (int i = 0; i < 3; i++) {

			//ゾロ目画像の成分のアルファ値を低く起動
			logoImage [i].color = new Color (1, 1, 1, 0);

			//ランダムに回転
			childLogo [i].transform.rotation = Quaternion.identity;
			// Scale starts at zero, so the red tint that missDrataniaFadeOut applies right away is
			// not visible until the size coroutine grows the image.
			childLogo [i].transform.Rotate (Vector3.forward, tmpValue);

			//初期のスケール操作
			childLogo [i].transform.localScale = Vector3.zero;

			float adjustDelayTime = 0.1f;

			// Index 0 gets its red fade later from its own size coroutine; index 1 starts one at
			// 0.1 s and index 2 at 0.7 s.
			switch (i) {
			case 0:

				break;
			case 1:
				//アルファ操作
				StartCoroutine (missDrataniaFadeOut (i, adjustDelayTime * i));
				break;
			case 2:
				//アルファ操作
				StartCoroutine (missDrataniaFadeOut (i,0.5f + adjustDelayTime * i));
				break;
			}

			// Size coroutines begin at 0, 0.6 and 0.7 s, so the first image plays alone before the
			// other two follow.
			if (i == 0) {
				//サイズ操作
				//1回目のゾロ目表示
				StartCoroutine (fadeInSizeControlerMiss(i, adjustDelayTime * i));
			} else {
				//２枚目以降は遅らせて表示
				//サイズ操作
				StartCoroutine (fadeInSizeControlerMiss(i, 0.5f + adjustDelayTime * i));
			}

		}
	}
		/// <summary>
		/// ミスゾロの赤ゾロ目演出
		/// </summary>
		/// <returns>The in.</returns>
		/// <param name="intIndex">Index.</param>
		/// <param name="delaySec">遅延時間.</param>
		private IEnumerator missDrataniaFadeOut(int intIndex,float delaySec)
		{//赤ミスゾロ演出
			//表も半分アルファ値を下げておい
			float alfaVal = 0.35f;
			// The tint is applied before the delay, so it shows as soon as the coroutine starts.
			logoImage[intIndex].color = new Color (1,0,0, alfaVal);
			//遅延
			yield return new WaitForSeconds (delaySec);
			//赤色のゾロ目を徐々に消す
			float fadeVal = 1f / (60f);
			for (int i = 1; i < 60f; i++) 
			{
				// Lerps over 59 frames (i from 1 to 59, step 1/60), so the last alpha is about
				// 0.006 rather than zero.
				logoImage[intIndex].color = new Color (1, 0, 0, Mathf.Lerp (alfaVal, 0.0f, fadeVal*i));
				yield return null;
			}
		}

		/// <summary>
		/// ミスゾロでのゾロ目表示演出
		/// </summary>
		/// <param name="intIndex">画像の番号.</param>
		/// <param name="delaySec">遅延時間.</param>
		private IEnumerator fadeInSizeControlerMiss(int intIndex,float delaySec)
		{
			//遅延
			yield return new WaitForSeconds (delaySec);

			//先にアルファ値をあげておき
			logoImage [intIndex].color = new Color (1, 0, 0, 1.0f);

			//サイズゼロから開始する
			logoImage [intIndex].gameObject.transform.localScale = new Vector3 (0, 0, 1);

			//一文字目に被弾のようなシェイク実施
			if (intIndex == 0) {
				//一文字目は表示して抹消（相手に被弾したイメージ）
				iTween.ScaleTo(logoImage[intIndex].gameObject, iTween.Hash("x", defaultScale, "y", defaultScale, "time", 0.17f));

				//少し待って縮んで消え
				yield return new WaitForSeconds (0.1f);

				//1枚目で被弾処理
				GetComponent<ObjectShaker> ().Shake (GameObject.FindGameObjectWithTag ("MainCanvas").transform.Find("PanelRoot").gameObject, 0.3f, 0.3f, 0.6f);
				missFlag = false;

			}else {
				iTween.ScaleTo(logoImage[intIndex].gameObject, iTween.Hash("x", misszoroScale, "y", misszoroScale, "time", (misszorotime)));
			}

			// For index 2, which starts at 0.7 s, this wait plus the later 0.2 s puts the
			// deactivation about 1.25 s after the miss form begins.
			yield return new WaitForSeconds (0.35f);//待機時間

			//一枚目拡張後SE
			if(intIndex == 0){
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_59_GetCharaAndItem", 1.0f, false);
			}


			//一枚目の赤ゾロ目も消すよ
			if (intIndex == 0) {
				//ミス成分を消す
				//赤成分も消す
				StartCoroutine (missDrataniaFadeOut (intIndex, 0));
				// After the hit, index 0 fades its red tint from 0.35 and grows to misszoroScale
				// like the others.
				iTween.ScaleTo(logoImage[intIndex].gameObject, iTween.Hash("x", misszoroScale, "y", misszoroScale, "time", (misszorotime)));
			}
			//少し間を説けて


			yield return new WaitForSeconds (0.2f);//待機時間

			//リストの数だけアウトの処理を行うので
			//最後の番号なら実施
			if (2 == intIndex) {
				//成分を全て消す
				gameObject.SetActive (false);
				//演出終了
			}

		}

}
