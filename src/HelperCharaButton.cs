/*
 * Touch handler on a helper's character image. Holding it stores this helper's index, character id
 * and user id in the shared DataContainer, then runs the TransitionButton on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelperCharaButton : InputTouchBase {

	private DataContainer dataContainer;    // ほんとはここに書いては駄目　関数処理だから

	private TransitionButton transitionButton;   // ほんとはここに書いては駄目　関数処理だから

	/// <summary>
	/// Written by HelperLabel.UpdateHelper with the helperList entry index, not the row position.
	/// </summary>
	public int indexNum;

	/// <summary>
	/// Resolves the references the hold handler needs, then calls base.Start.
	/// </summary>
	protected override void Start()
	{
		Debug.Log("HelperLabel::Start()");

		dataContainer     = SingletonMonoBehaviour<DataContainer>.Instance;                // ここに書くのでトランジションしてシーンが切り替わったら消える (いや切り替わる時ってシーンが切れた時だから関係ない？)
		transitionButton   = GetComponent<TransitionButton>();

		base.Start();
	}

	//キャラ画像押下処理
	public void OnHoldCharaImageButton()
	{
		Debug.Log("HelperLabel::OnHoldCharaImageButton()");

		//DataContainerのserverRequestを保存
		dataContainer.helperData.selectNum = indexNum;

		// ホントは移動前にパラメータを送っておきたい
		dataContainer.charaStatusData.targetUserCharacterID        = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].userCharacterId;
		// The ids are written before DoTransition so the next screen can read them from
		// DataContainer.
		dataContainer.charaStatusData.targetUid = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].uid;

		transitionButton.DoTransition();
	}


	// TouchEvent.cs を元に作成

	// InputTouchBase のオーバーライド
	public override Collider2D TouchCollider2d 
	{
		get 
		{
			// Looks up the Collider2D on every access instead of caching it.
			return GetComponent<Collider2D>();
		}
	}

	// InputTouchBase のオーバーライド
	public override bool IsHoldTouchEnable() 
	{ 
		return true; 
	}

	// InputTouchBase のオーバーライド
	public override void OnTouchRelease(TouchInfo info) 
	{
	}

	// InputTouchBase のオーバーライド
	public override void OnTouchHold(TouchInfo info) 
	{
		OnHoldCharaImageButton();
	}

}
