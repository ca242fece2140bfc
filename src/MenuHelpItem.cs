/*
 * An expandable help row that can hold nested child rows. A click runs SetItemSize as a coroutine,
 * which grows or shrinks the title frame by the description height, shows or hides the child area,
 * and writes the new height into the LayoutElement so the surrounding layout reflows. Each row
 * then asks its parent, through the link set by AddChildItem, to re-measure via
 * OnChangeChildContent, which climbs level by level to the top. isDisplay flips only after that
 * whole chain finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary
/// ヘルプの個別の項目につけるクラス
/// </summary>
/// オブジェクトにアタッチして、RectTransformなどの必要なオブジェクトを設定する。
public class MenuHelpItem : MonoBehaviour {

	// このオブジェクトのRectTransform
	[SerializeField] private RectTransform	itemRect;
	// 親オブジェクトがつけているLayoutElement
	[SerializeField] private LayoutElement	itemLayout;
	// 子が展開されるまでの見出しの范囲のRectTransform
	[SerializeField] private RectTransform	titleBGRect;
	// Description(開きっぱなしまたはtipsの文章が入る)を囲っている範囲のRectTransform
	[SerializeField] private RectTransform	descriptionBGRect;
	// タイトル部分
	[SerializeField] private Text			titleText;
	// 子が閉じているときは解説、開いているときはTipsになる文章部分
	[SerializeField] private Text			descriptionText;
	// Descriptionの周囲に空ける余白の量
	[SerializeField] private float			descriptionVerticalSpace;
	// タイトル部分のImage。描画するスプライトを変更する
	[SerializeField] private Image			titleBGImage;
	// タイトル部分の開いてないときのスプライト
	[SerializeField] private Sprite			closeBGImage;
	// タイトル部分の開いてるときのスプライト
	[SerializeField] private Sprite			openBGImage;
	// 子が展開されたときに表示される範囲
	[SerializeField] private GameObject 	childContent;
	// 子が存在するときのボーダー部分
	[SerializeField] private GameObject 	childBorder;

	// 次の項目があるときに縦位置戻す量計算用
	private RectTransform					childRect;

	// 内容が表示されているか
	private bool							isDisplay = false;
	
	// 親
	private MenuHelpItem					parentItem;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start () {
		if(childContent != null)
		{
			childRect = childContent.transform.GetComponent<RectTransform>();
		}
	}

	/// <summary>
	/// ヘルプの内容を設定する
	/// </summary>
	public void SetHelpData(string title, string description)
	{
		titleText.text = title;
		descriptionText.text = description;
	}

	/// <summary>
	/// 子の項目を追加する
	/// </summary>
	public void AddChildItem(MenuHelpItem childItem)
	{
		if (childContent != null)
		{
			childItem.gameObject.transform.SetParent(childContent.transform, false);
			// The parent link is set only when this item has a child area; otherwise the child is
			// neither moved nor linked.
			childItem.parentItem = this;
		}
	}

	/// <summary>
	/// ボーダーのサイズを設定する
	/// </summary>
	public void SetBorder()
	{
		if (childContent != null && childBorder != null)
		{
			// Moves the border to the end of the child area so it sits after every child row
			// already added.
			childBorder.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// 項目がクリックされたときの処理
	/// </summary>
	public void OnClickHelpItem()
	{
		this.StartCoroutine(SetItemSize());
	}

	/// <summary>
	/// 開閉したときの表示を切り替える
	/// </summary>
	/// <returns></returns>
	private IEnumerator SetItemSize()
	{
		// displayを押したときの枠の大きさ
		float descriptionBackHeight = descriptionText.preferredHeight + descriptionVerticalSpace * 2;
		// Example: a preferredHeight of 60 with a spacing of 10 gives descriptionBackHeight 80.
		// Opening a 50-high title makes it 130, and with 200 of child content the row becomes 330
		// high.
		float childrenHeight = 0;

		if(!isDisplay)
		{
			if (childContent != null)
			{
				// 子が存在するのなら
				childContent.SetActive(true);
				// 一フレーム待たないと前の状態の大きさが取れる
				yield return null;

				childrenHeight = childRect.sizeDelta.y;
			}
			// 内容説明のサイズ変更
			descriptionBGRect.sizeDelta = new Vector2(descriptionBGRect.sizeDelta.x, descriptionBackHeight);
			// 枠を下(外側)に引っ張り、文章が入るスペースを作る
			titleBGRect.sizeDelta+= new Vector2(0, descriptionBackHeight);

			// Non-null only when childContent existed at Start.
			if (childRect != null)
			{
				// 子がいる場合は、子の起点位置を、枠の下に持って行く
				childRect.localPosition = new Vector3(childRect.localPosition.x,-titleBGRect.sizeDelta.y, childRect.localPosition.z);
			}
			// 親の枠も下に動かす
			itemRect.sizeDelta = new Vector2(itemRect.sizeDelta.x, titleBGRect.sizeDelta.y + childrenHeight);

			// 開閉の背景を変更する
			if (titleBGImage != null && openBGImage != null)
			{
				titleBGImage.sprite = openBGImage;
			}

		}
		else
		{
			if (childContent != null)
			{
				childrenHeight = childRect.sizeDelta.y;
				// 子のコンテンツを表示してない時は非アクティブにする
				childContent.SetActive(false);
				// 一フレーム待たないと前の状態の大きさが取れる
				yield return null;
			}
			
			// 文章表示を閉じる
			descriptionBGRect.sizeDelta = new Vector2(descriptionBGRect.sizeDelta.x, 0);
			// 枠を下(外側)に引っ張っていたのをもとに戻す。
			titleBGRect.sizeDelta-= new Vector2(0, descriptionBackHeight);

			// 親の枠も下に動かす
			itemRect.sizeDelta = new Vector2(itemRect.sizeDelta.x, titleBGRect.sizeDelta.y);

			// 開閉の背景を変更する
			if (titleBGImage != null && closeBGImage != null)
			{
				titleBGImage.sprite = closeBGImage;
			}
		}
		
		// The LayoutElement's preferred height is what the surrounding layout uses to size this
		// row.
		itemLayout.preferredHeight= itemRect.sizeDelta.y;
		if (parentItem != null)
		{
			// Waits for every ancestor to re-measure before flipping isDisplay, so a click during
			// this time still sees the old state.
			yield return parentItem.OnChangeChildContent();
		}
		// 表示状態反転
		isDisplay = !isDisplay;
	}

	/// <summary>
	/// 自分が親だったとき。子が開閉して子のサイズが変わったときに、親を大きくさせるための処理
	/// </summary>
	/// <returns></returns>
	public IEnumerator OnChangeChildContent()
	{
		// Waits one frame so childRect reflects the child's new height, then sets this row to
		// title height plus child area height. The call still moves upward even when this item has
		// no child area.
		if(childContent != null && childRect != null)
		{
			yield return null;
			// 親の枠も下に動かす
			itemRect.sizeDelta = new Vector2(itemRect.sizeDelta.x, titleBGRect.sizeDelta.y + childRect.sizeDelta.y);
			itemLayout.preferredHeight = itemRect.sizeDelta.y;

		}
		if (parentItem != null)
		{
			yield return parentItem.OnChangeChildContent();
		}
	}
}
