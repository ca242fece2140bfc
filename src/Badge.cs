using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バッジ表示関連を扱うコンポーネントです
/// バッジとは画像右上に赤丸をつけ通知として扱われるものです
/// </summary>
public class Badge : MonoBehaviour
{	
	/// <summary>
	/// Width and height in UI units for a one- or two-character badge; wider text adds to the width
	/// only.
	/// </summary>
	private static readonly Vector2 defaultBadgeSize = new Vector2(81f, 81f);

	[SerializeField]
	private Image baseImage;

	[SerializeField]
	private Image exclamationMark;

	[SerializeField]
	private Text badgeText;

	private RectTransform rectTransform = null;

	// 1byte文字の10の桁が1以下ならば2桁と判定
	// expandX/expand2byteX*3 pixel 分わずかに幅を伸ばすことで見栄えを良くする
	private const float expandX = 27f;
	private const float expand2byteX = 45f;

	/// <summary>
	/// コンポーネント初期化（スクリプト読込時起動）
	/// </summary>
	private void Awake() {
		// Kept here because SetBadgeCount and SetBadgeString resize this object directly.
		rectTransform = gameObject.GetComponent<RectTransform>();

		if (baseImage != null) {
			baseImage.gameObject.SetActive(false);
		}
		if (exclamationMark != null) {
			exclamationMark.gameObject.SetActive(false);
		}
		if (badgeText != null) {
			badgeText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// バッジを非表示にします
	/// </summary>
	public void HideBadge(){
		//バッジの背景を非表示にする
		baseImage.gameObject.SetActive(false);

		//バッジのテキストを非表示にする
		badgeText.gameObject.SetActive(false);

		//バッジの例外記号を非表示にする
		exclamationMark.gameObject.SetActive(false);
	}

	/// <summary>
	/// 数字バッジを表示し表示する数字を指定し、指定された数が0以下の場合非表示にします
	/// </summary>
	/// <param name="badgeNum">Badge number.</param>
	public void SetBadgeCount(int badgeNum){
		//0以下の場合 Badgeを非表示に
		if (badgeNum <= 0) {
			HideBadge ();
		} else {
			//0以上の場合 Badgeを表示に

			//バッジのテキストを表示する
			ShowTextBadge();

			// Counts of 100 or more show "99+" and widen by one step of 27 units, to 108.
			if (99 < badgeNum) {
				badgeText.text = "99+";
				// 幅を伸ばす
				rectTransform.sizeDelta = new Vector2(defaultBadgeSize.x + expandX, defaultBadgeSize.y);
			} else {
				badgeText.text = badgeNum.ToString();
				// 幅を戻す
				rectTransform.sizeDelta = defaultBadgeSize;
			}
		}
	}

	/// <summary>
	/// バッジに文字列を入れます　入力エラーを補正するための表示無しが欲しくなったら"SetBadgeText"などの名前での用意を検討してください
	/// nullか空文字の場合　バッジは非表示
	/// </summary>
	/// <param name="badgeString">Badge string.</param>
	public void SetBadgeString(string badgeString) {
		if (badgeString == null || badgeString == string.Empty) {
			//nullか空文字の場合 Badgeを非表示に
			HideBadge ();
		} else {
			//何かの文字列入ってるならBadgeを表示に
			ShowTextBadge();
			int width = GetStringWidth(badgeString);
			// The first two half-width units fit the default size; each further unit adds 27, e.g.
			// "ABCD" (width 4) gives 81 + 54 = 135.
			float extraPixel = (expandX * Mathf.Max(0, width-2));
			rectTransform.sizeDelta = new Vector2(defaultBadgeSize.x + extraPixel, defaultBadgeSize.y);
			badgeText.text = badgeString;
		}
	}

	/// <summary>
	/// 半角計算を使って文字列の長さを返します
	/// </summary>
	/// <returns>The string width.</returns>
	/// <param name="str">String.</param>
	private int GetStringWidth(string str) {
		int count = 0;
		// Counts a 3-byte UTF-8 character as 2 and a 1-byte one as 1: "あA" is 4 bytes, length 2,
		// so 4 - (4 - 2) / 2 = 3.
		count = System.Text.Encoding.UTF8.GetByteCount(str) - ((System.Text.Encoding.UTF8.GetByteCount(str) - str.Length)/2);
		return count;
	}
		
	/// <summary>
	/// 感嘆符バッジを表示する
	/// </summary>
	public void SetExclamationMark(){
		//バッジの背景を表示する
		baseImage.gameObject.SetActive(true);

		//バッジのテキストを非表示にする
		badgeText.gameObject.SetActive(false);

		//バッジの例外記号を表示する
		exclamationMark.gameObject.SetActive(true);
		rectTransform.sizeDelta = defaultBadgeSize;
	}

	/// <summary>
	/// テキスト型のBadgeを表示する
	/// </summary>
	private void ShowTextBadge(){
		//バッジの例外記号を非表示にする
		exclamationMark.gameObject.SetActive(false);

		//バッジの背景を表示する
		baseImage.gameObject.SetActive(true);

		//バッジのテキストを表示する
		badgeText.gameObject.SetActive(true);
	}
}
