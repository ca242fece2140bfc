/*
 * Arranges three deck character buttons on a flat ellipse and lets the player spin them by
 * flicking. Release animates the chosen one to the front. Angles in _charaRad are in degrees, the
 * front is 270 (the ellipse's lowest point), and the buttons stay 120 degrees apart. SetCircleSpin
 * recomputes position, scale, tint and drawing order from the angles, and treats as center any
 * angle strictly between 210 and 330. After snapping, only the center button is interactable, and
 * its number is written back to selectDeckBaseNum.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PartyTopCharaMoving : MonoBehaviour
{
	private GameObject[] charaButton;
	private DispPartyTopChara dispPartyTopChara;
	private DataContainer dataContainer;
	private TouchEvent touch;

	private const float MAX_RAD = 360f;
	private const float CENTER_RAD = 270f;
	private const float MARGIN_RAD = 120f;
	private const float LEFT_LIMIT_RAD = 210f;
	private const float RIGHT_LIMIT_RAD = 330f;
	// キャラを並べる円の計算用の中心点
	private float CIRCLE_CENTER_X;
	private float CIRCLE_WIDTH = 360f;
	private float CIRCLE_HEIGHT = 4f;
	private float CIRCLE_CENTER_Y = 18f;

	private float SPIN_MAX_TIME = 0.2f;
	private float spinTimeCount;
	private float moveRad;
	private int centerCharaNum;

	private float[] _charaRad;
	private bool pressed;

	

	private void Start()
	{
		pressed = false;
		charaButton = new GameObject[3];
		dispPartyTopChara = GetComponent<DispPartyTopChara>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		for (int i=0; i<charaButton.Length; i++) {
			charaButton [i] = transform.Find ("Chara" + (i + 1) + "Button").gameObject;
		}

		_charaRad = new float[3];

		// Must be 0 to 2, since it indexes the three angles and buttons.
		centerCharaNum = dataContainer.deckData.selectDeckBaseNum;
		initCharaPos(centerCharaNum);

		touch = GetComponent<TouchEvent> ();
		touch.setEvent (FlickMove);
		touch.setTouchArea(0f, -8f, 1090f, 1188f);

		SetCircleSpin(0.0f);
		setCharaButton(centerCharaNum);
	}

	/// <summary>
	/// Puts centerNum at 270 and the others 120 and 240 degrees further on. For example, centerNum
	/// 1 gives [1]=270, [2]=390, [0]=510; SetCircleSpin later reduces values above 360.
	/// </summary>
	private void initCharaPos(int centerNum)
	{
		_charaRad[centerNum] = CENTER_RAD;

		for (int i = 1; i < _charaRad.Length; i++)
		{
			int index = i + centerNum;
			if (index >= _charaRad.Length)
			{
				index -= _charaRad.Length;
			}
			_charaRad[index] = _charaRad[centerNum] + (MARGIN_RAD * i);
		}
	}

	private void setCharaButton(int centerNum)
	{
		
		for (int i = 1; i < _charaRad.Length; i++)
		{
			int index = i + centerNum;
			if (index >= _charaRad.Length)
			{
				index -= _charaRad.Length;
			}
			charaButton[index].GetComponent<Button>().interactable = false;
		}
		charaButton[centerNum].GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// Called by TouchEvent with the drag delta and press state. While pressed, a move of more than
	/// 4 px spins the ring by a quarter of the delta in degrees; release starts the snap coroutine.
	/// Any running snap is stopped first, so a new touch takes over.
	/// </summary>
	private void FlickMove(float powerX, float powerY, bool press) {

		StopCoroutine ("setCenterChara");

		if (press) {
			if (Mathf.Abs(powerX) > 4f)
			{   // 4 ピクセル以下だと判定が難しそうだから除外
				SetCircleSpin (powerX/4);
				if (pressed == false) {
					pressed = true;
				}
			}
		} else {
			// 円をまわしてきて規定の場所にキャラを動かす
			StartCoroutine("setCenterChara");
			pressed = false;
		}
	}

	private IEnumerator setCenterChara()
	{
		// The slide sound plays only when the release follows an actual spin.
		if (pressed) SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Common/Common_64_Slide", 1f, false);

		spinTimeCount = 0.0f;
		// moveRad is the signed gap to 270, spread over frames so it is roughly covered in 0.2 s.
		// For example, a gap of 40 at 60 fps adds about 3.3 degrees per frame.
		moveRad = CENTER_RAD - _charaRad [centerCharaNum]; // 動かす量
		float addTime = Time.deltaTime;
		while( ((SPIN_MAX_TIME > (spinTimeCount + addTime)) && (_charaRad [centerCharaNum] != CENTER_RAD)) ) {
			SetCircleSpin(moveRad * addTime / SPIN_MAX_TIME);
			spinTimeCount += addTime;
			addTime = Time.deltaTime;
			yield return null;
		}
		// Snaps exactly to the layout afterwards, which removes any remainder left by the timed
		// loop.
		initCharaPos(centerCharaNum);
		SetCircleSpin(0.0f);

		dataContainer.deckData.selectDeckBaseNum = centerCharaNum;
		dispPartyTopChara.changeCharaInfo();
		setCharaButton(centerCharaNum);

	}

	private void SetCircleSpin(float powerX) {
		_charaRad [0] += powerX;
		_charaRad [1] = _charaRad [0] + MARGIN_RAD;
		_charaRad [2] = _charaRad [1] + MARGIN_RAD;

		for (int i=0; i<_charaRad.Length; i++) {
			
			// Every button is disabled during a spin; setCharaButton re-enables the center one
			// after snapping.
			charaButton[i].GetComponent<Button>().interactable = false;

			if (_charaRad [i] > MAX_RAD) {
				_charaRad [i] -= MAX_RAD;
			} else if (_charaRad [i] < 0) {
				_charaRad [i] += MAX_RAD;
			}

			// Bounds are strict, so an angle of exactly 210 or 330 selects no button and the
			// previous center stays.
			if ((_charaRad [i] > LEFT_LIMIT_RAD) && (_charaRad [i] < RIGHT_LIMIT_RAD)) {
				centerCharaNum = i;
			}

			float pos_x = CIRCLE_CENTER_X + (CIRCLE_WIDTH * Mathf.Cos(_charaRad [i] * Mathf.Deg2Rad));
			float pos_y = CIRCLE_CENTER_Y + (CIRCLE_HEIGHT * Mathf.Sin(_charaRad [i] * Mathf.Deg2Rad));

			Vector3 charaPos = new Vector3 (pos_x, pos_y, 1.0f);
			charaButton[i].transform.localPosition = charaPos;

			// ScaleGetter gives 1 at the front and 0 opposite it, so scale and grey level run from
			// the min to the max constants.
			float scale = ConstantValue.Party.minScale + (ScaleGetter(CENTER_RAD, _charaRad[i]) * (ConstantValue.Party.maxScale - ConstantValue.Party.minScale));
			Vector3 charaSize = new Vector3 (scale, scale, 1.0f);
			charaButton[i].transform.localScale = charaSize;

			float color = ConstantValue.Party.minColor + (ScaleGetter(CENTER_RAD, _charaRad[i]) * (ConstantValue.Party.maxColor - ConstantValue.Party.minColor));
			Color charaColor = new Color (color, color, color);
			charaButton[i].GetComponent<Button>().image.color = charaColor;

		}
		
		sortCharaButton ();
	}

	private void sortCharaButton() {
		List<sortChara> charaSort = new List<sortChara> ();

		for (int i = 0; i < 3; i++) {
			sortChara chara = new sortChara ();
			chara.num = i;
			chara.scale = ScaleGetter (CENTER_RAD, _charaRad [i]);
			charaSort.Add (chara);
		}

		// Sorts ascending by scale truncated to tenths, then moves each button last in that order,
		// so the largest one is drawn on top.
		charaSort.Sort (delegate (sortChara a, sortChara b) {
			return (int)(a.scale * 10) - (int)(b.scale * 10);
		});

		for (int i = 0; i < 3; i++) {
			charaButton [charaSort [i].num].transform.SetAsLastSibling ();
		}
	}

	/// <summary>
	/// Closeness to maxNum, squared: the offset is (setNum + 360 − maxNum) % 360, then |offset −
	/// 180| / 180. For example, setNum 150 and maxNum 270 give 240, then 60 / 180 ≈ 0.333, squared
	/// ≈ 0.111.
	/// </summary>
	private float ScaleGetter(float maxNum, float setNum) {
		float num = setNum + MAX_RAD - maxNum;
		num = num % MAX_RAD;
		num = Mathf.Abs(num - 180f);
		num = num / 180f;

		num = num * num;

		return num;
	}

	private class sortChara {
		public int num;
		public float scale;
	}

}
