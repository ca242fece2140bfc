/*
 * Runs a horizontal deck carousel: the DeckList object is dragged by flicks and slid by the left
 * and right buttons, then reset to a rest position after the selected deck index in deckData
 * changes. Start must run before FirstShift, since FirstShift reads dataContainer, and FirstShift
 * must run before any movement because it sets deckWidth, the rest position, the touch callback
 * and the page label. slideMoveTime is shared by both coroutines as a busy marker: while it is
 * positive, new flicks and button shifts are ignored. Deck indices wrap, so moving past the last
 * deck returns to the first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShiftDeckList : MonoBehaviour {
	//-デッキ.
	[SerializeField] private GameObject DeckList = null;	
	//-デッキの番号.
	[SerializeField] private Text chooseDeckNumber = null;
	//-左右のスライドボタン.
	[SerializeField] private GameObject leftButton = null;
	[SerializeField] private GameObject rightButton = null;
	//ボタンブロッカー.
	private GameObject buttonBlocker;

	private DataContainer dataContainer;
	private Text pageText;
	private int maxDeck;
	private TouchEvent touch;
	/// <summary>
	/// Distance one deck step moves the list; chosen per display type in FirstShift.
	/// </summary>
	private float deckWidth;
	private float slideMoveTime;
	private const float singleDeckWidth = 625;
	private const float partyDeckWidth = 900;
	private const float MultiDeckWidth = 910;
	private const float SLIDE_MOVE_MAX_TIME = 0.2f;
	// 左のデッキの座標
	private Vector3 defaultDeckPosition;
	// ボタンおしっぱなし.
	private bool pressed;

	private void Start () {
		pressed = false;
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	/// <summary>
	/// フリック動作
	/// </summary>
	private void FlickMove(float powerX,float powerY,bool press)
	{
		// すでに移動中だったら.
		if (slideMoveTime > 0.0f) { return; }

		StopCoroutine("setCenterChara");
		StopCoroutine ("setCenterDeck");

		// ボタンを押している間.
		if (press) {
			// Movements of 4 units or less while pressed are ignored, so a tap does not start a
			// drag or block the buttons.
			if (Mathf.Abs (powerX) > 4) {
				activeCharaButton (false); // ボタンを無効にする.
				SlideMove (powerX);

				// おしっぱなし状態にする.
				if (!pressed) {
					pressed = true;
				}
			}
		} else { // 指を離した.
			// Outside a running slide, releasing re-enables the buttons and snaps the list even if
			// no drag crossed the threshold; a list already at rest gives zero distance and
			// setCenterDeck does nothing.
			pressed = false;
			activeCharaButton (true); // ボタンを有効にする.
			StartCoroutine (setCenterDeck ());
		}
	}
	/// <summary>
	/// スライド移動
	/// </summary>
	/// <param name="powerX">移動量X</param>
	private void SlideMove(float powerX)
	{
		float posX = DeckList.transform.localPosition.x + powerX;
		// デッキ移動
		DeckList.transform.localPosition = new Vector3 (posX, 0.0f, 0.0f);
	}
	/// <summary>
	/// ボタンブロッカーの設定
	/// </summary>
	/// <param name="posX">位置X</param>
	/// <param name="posY">位置Y</param>
	/// <param name="width">幅</param>
	/// <param name="height">高さ</param>
	private void setBtnBlocker(float posX, float posY, float width, float height)
	{
		// The blocker child is repositioned to match the touch area and hidden until a drag
		// starts.
		buttonBlocker = transform.Find ("ButtonBlocker").gameObject;
		if(buttonBlocker != null)
		{
			RectTransform rectTrf = buttonBlocker.GetComponent<RectTransform> ();

			rectTrf.transform.localPosition = new Vector3 (posX, posY, 1.0f);
			rectTrf.sizeDelta = new Vector2 (width, height);
			buttonBlocker.SetActive (false);
		}
	}
	/// <summary>
	/// キャラボタンを有効・無効にする
	/// </summary>
	/// <param name="flg">true:有効, false:無効</param>
	private void activeCharaButton(bool flg)
	{
		if (buttonBlocker != null) {
			buttonBlocker.SetActive (! flg);	
		}
	}

	/// <summary>
	/// 中心にあるデッキをセンターに持ってくる
	/// </summary>
	private IEnumerator setCenterDeck()
	{
		deckMoveDirrection dirrection = deckMoveDirrection.NONE;
		// Offset of the list from its rest position; positive means dragged right.
		float distance = DeckList.transform.localPosition.x - defaultDeckPosition.x;
		// デッキ幅の1/5以上動いていたらスライド.
		float block = (deckWidth / 5.0f);
		if (Mathf.Abs (distance) > 0.0f) {
			slideMoveTime = SLIDE_MOVE_MAX_TIME;
			// 移動先探し.
			int addPos = 0;
			// Only drags beyond a fifth of the deck width change decks: with deckWidth 625 the
			// limit is 125, so a 100 drag snaps back with addPos 0, while a 200 drag right gives
			// addPos 1.
			if (Mathf.Abs (distance) > block) {
				if (distance > 0) { // 右にずらした.
					addPos = 1;
					dirrection = deckMoveDirrection.RIGHT;
				} else { // 左にずらした.
					addPos = -1;
					dirrection = deckMoveDirrection.LEFT;
				}
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Common/Common_64_Slide", 1.0f, false);
			}
			// Distance still to cover, spread over SLIDE_MOVE_MAX_TIME; a 100 drag that falls
			// short gives -100, returning the list to rest.
			float moveDistance = (-distance + deckWidth * addPos);
			float addTime = Time.deltaTime;
			// Each frame moves in proportion to its deltaTime; the loop ends once the next frame
			// would exceed the remaining time, and the final position is set directly afterwards.
			while (slideMoveTime - addTime > 0.0f) {
				SlideMove(moveDistance * addTime / SLIDE_MOVE_MAX_TIME);
				slideMoveTime -= addTime;
				addTime = Time.deltaTime;
				yield return null;
			}
			// 最後にきっちり移動する。
			slideMoveTime = 0;
			DeckList.transform.localPosition = new Vector3 (defaultDeckPosition.x - deckWidth * addPos, 0.0f, 0.0f);
			// Dragging right selects the previous deck and dragging left the next; from index 0
			// with addPos 1 the result -1 wraps to MaxDeck - 1.
			int setDeck = dataContainer.deckData.SelectDeckNum - addPos;
			//範囲外になったら反対側に回り込む
			if (setDeck >= dataContainer.userData.MaxDeck) {
				setDeck -= dataContainer.userData.MaxDeck;
			} else if (setDeck < 0) {
				setDeck += dataContainer.userData.MaxDeck;
			}
			dataContainer.deckData.SelectDeckNum = setDeck;
			dataContainer.deckData.selectDeckId = dataContainer.deckData.userDecks [dataContainer.deckData.SelectDeckNum].id;
			// 対象デッキのデータをセットする
			if (dirrection != deckMoveDirrection.NONE) {
				GetComponent<DispDeckData>().refreshDeckData(dirrection);
			}
			DeckList.transform.localPosition = defaultDeckPosition;
			
			// The page label is 1-based, so index 0 shows deck 1.
			if(pageText != null) { pageText.text = "デッキ" + (dataContainer.deckData.SelectDeckNum + 1).ToString(); }
		}
	}
	/// <summary>
	/// ボタンの有効無効
	/// </summary>
	/// <param name="addPos">0:左端, maxDeck:右端, 他:中央</param>
	private void setButtonEnable(int addPos)
	{
		// addPos is a deck index here: 0 disables the left button, maxDeck the right one, and any
		// other value enables both.
		if (addPos == 0) {
			// 左端の場合
			leftButton.GetComponent<Button> ().interactable = false;
			rightButton.GetComponent<Button> ().interactable = true;

		} else if (maxDeck == addPos) {
			// 右端の場合
			leftButton.GetComponent<Button> ().interactable = true;
			rightButton.GetComponent<Button> ().interactable = false;

		} else { // 中央の場合
			leftButton.GetComponent<Button> ().interactable = true;
			rightButton.GetComponent<Button> ().interactable = true;
		}
	}
	/// <summary>
	/// スライドデッキ
	/// </summary>
	/// <param name="num">負:次のデッキへ, 正:前のデッキへ</param>
	private IEnumerator slideDeck(float num)
	{
		int setDeck = dataContainer.deckData.SelectDeckNum;
		float dirrectionPower = 0;
		deckMoveDirrection dirrection = deckMoveDirrection.NONE;
		// A negative num selects the next deck and moves the list left by one deckWidth; a
		// positive num selects the previous deck and moves it right; zero does nothing.
		if(num < 0) {
			setDeck++;
			dirrectionPower = -1;
			dirrection = deckMoveDirrection.LEFT;
		} else if(num > 0) {
			setDeck--;
			dirrectionPower = 1;
			dirrection = deckMoveDirrection.RIGHT;
		}
		// 移動先が指定されてたらデッキを動かす。
		if(Mathf.Abs(dirrectionPower) > 0.0f) {
			float movePow = deckWidth * dirrectionPower;
			slideMoveTime = SLIDE_MOVE_MAX_TIME;
			float addTime = Time.deltaTime;
			while(slideMoveTime - addTime > 0.0f) {
				SlideMove(movePow * addTime / SLIDE_MOVE_MAX_TIME);
				slideMoveTime -= addTime;
				addTime = Time.deltaTime;
				yield return null;
			}
			slideMoveTime = 0;
			//範囲外になったら反対側に回り込む
			if(setDeck >= dataContainer.userData.MaxDeck) {
				setDeck -= dataContainer.userData.MaxDeck;
			} else if(setDeck < 0) {
				setDeck += dataContainer.userData.MaxDeck;
			}
			dataContainer.deckData.SelectDeckNum = setDeck;
			dataContainer.deckData.selectDeckId = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].id;
			// 対象デッキのデータをセットする
			if(dirrection != deckMoveDirrection.NONE) {
				GetComponent<DispDeckData>().refreshDeckData(dirrection);
			}

			if(pageText != null) { pageText.text = "デッキ" + (dataContainer.deckData.SelectDeckNum + 1).ToString(); }
		    // Unlike setCenterDeck, the list is not snapped to a target first; the reset to the
		    // rest position completes the move.
		    DeckList.transform.localPosition = defaultDeckPosition;
		}
	}

	/// <summary>
	/// ボタン処理
	/// </summary>

	public void RightShift()
	{
		// すでに移動中だったら.
		if (slideMoveTime > 0.0f) { return; }

		StopCoroutine("slideDeck");
		StartCoroutine(slideDeck(-1));
	}
	public void LeftShift()
	{
		// すでに移動中だったら.
		if (slideMoveTime > 0.0f) { return; }

		StopCoroutine("slideDeck");
		StartCoroutine(slideDeck(1));
	}
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="type">デッキ表示タイプ</param>
	public void FirstShift(eShowDeckType type)
	{
		Debug.Log ("ShiftDeckList::FirstShift() decktype:" + type);
		// デッキの最大を設定する。
		maxDeck = dataContainer.userData.MaxDeck - 1;

		// フリック処理を受け付ける
		touch = GetComponent<TouchEvent>();
		touch.setEvent(FlickMove);
		bool flg = true;
		// Each display type sets the touch area, the blocker rectangle and the step width; the
		// multiplayer types step by 910 while their touch area is 900 wide.
		switch (type) {
		case eShowDeckType.single: // シングルプレイの場合
			touch.setTouchArea(-120.0f, -90.0f, 600, 460);
			setBtnBlocker (-120.0f, 0, 600, 460);
			deckWidth = singleDeckWidth;
			break;
		case eShowDeckType.multiHost: // マルチプレイ(ホスト)の場合
		case eShowDeckType.multiMember: // マルチプレイ(参加)の場合
			touch.setTouchArea(0.0f, 7.0f, partyDeckWidth, 600);
			setBtnBlocker (0, 97.0f, partyDeckWidth, 600);
			deckWidth = MultiDeckWidth;
			break;
		case eShowDeckType.party: // パーティの場合
			touch.setTouchArea(0.0f, -10.0f, partyDeckWidth, 600);
			setBtnBlocker (0, 80.0f, partyDeckWidth, 600);
			deckWidth = partyDeckWidth;
			break;
		// An unknown type logs an error and leaves deckWidth and the list position unchanged.
		default:
			Debug.LogError ("ShiftDeckList::FirstShift() decktype is None");
			flg = false;
			break;
		}
		pageText = gameObject.transform.Find ("PageTitle/Text").GetComponent<Text> ();
		if (flg) {
			defaultDeckPosition = new Vector3(-deckWidth, 0.0f, 0.0f);
			DeckList.transform.localPosition = defaultDeckPosition;
		}
		// テキスト初期化
		if (pageText != null) { pageText.text = "デッキ" + (dataContainer.deckData.SelectDeckNum + 1).ToString(); }
	
	}
}
