/*
 * Turns drags of the first touch into per-frame movement deltas passed to a registered callback,
 * and skips frames while loading, transitioning or while a menu is open. Hit testing uses the
 * touch position converted into centred canvas coordinates. The deltas themselves come from
 * Input.mousePosition and the left mouse button state.
 */
using UnityEngine;
public class TouchEvent : MonoBehaviour {

	private Vector3 touchStartPos;
	private Vector3 touchMovePos;
	
	private LoadingPanelController loadingPanelController;

	private Rect touchRect;

	public delegate void onComplete(float powerX,float powerY, bool press);
	private onComplete callBack;
	// Use this for initialization
	private RectTransform mainCanvas;
	void Start () {
		mainCanvas = GameObject.FindWithTag ("MainCanvas").GetComponent<RectTransform> ();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
	}
	
	// Update is called once per frame
	private bool pressing;
	private bool outSide;
	void Update ()
	{
		if(loadingPanelController.IsLoading || SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning){
			return;
		}

		if(callBack == null)
			return;

		if(SingletonMonoBehaviour<DataContainer>.Instance.menuData.isOpen == true)
			return;

		//タッチの有無をチェック
		if (Input.touches.Length <= 0)
			return;
		
		Vector2 inputPosition = getInputPosition ();
		if(Input.GetKeyDown(KeyCode.Mouse0))
		{//押しだした瞬間
			touchStartPos = new Vector3( Input.mousePosition.x, Input.mousePosition.y,Input.mousePosition.z );
			pressing = true;
		}else if(Input.GetKey(KeyCode.Mouse0)){
			if(touchRect.Contains(inputPosition)){
				//触ってる
				touchMovePos = new Vector3( Input.mousePosition.x, Input.mousePosition.y,Input.mousePosition.z );
				GetDirection(true, true);
			}else{
				//移動・一個前の上に上だした時
				GetDirection(false, false);
			}
			// Resetting the start point on every held frame makes the next delta the movement
			// since this frame.
			touchStartPos = new Vector3( Input.mousePosition.x, Input.mousePosition.y,Input.mousePosition.z );
		}else if(Input.GetKeyUp(KeyCode.Mouse0)){//離した時
			if(pressing){
				pressing = false;
				touchMovePos = new Vector3( Input.mousePosition.x, Input.mousePosition.y,Input.mousePosition.z );
			}
			// Release always passes inside as true, so outSide is cleared and the callback fires
			// with press false.
			GetDirection(false, true);
		}
	}

	public void setEvent(onComplete setFunc)
	{
		callBack = setFunc;
	}
	public void clearEvent()
	{
		callBack = null;
	}

	public void setTouchArea(Rect rec)
	{
		touchRect = rec;
	}

	/// <summary>
	/// Builds a rect centred on (x, y): x 0, y 0, width 200 and height 100 give corners (-100, -50)
	/// to (100, 50).
	/// </summary>
	public void setTouchArea(float x, float y, float width, float height)
	{

		Rect rec = new Rect(new Vector2(-width / 2 + x, -height / 2 + y),
		                    new Vector2(width, height));
		touchRect = rec;
	}

	private Vector2 getInputPosition ()
	{ 
		Vector2 temp = Input.touches[0].position;	
		Vector3 pos = Camera.main.ScreenToWorldPoint (temp);
		Vector3 pos2 = Camera.main.WorldToViewportPoint (pos);

		// Maps viewport 0 to 1 onto a canvas-sized range centred on zero, so viewport (0.75, 0.5)
		// on an 800x600 canvas gives (200, 0).
		Vector2 result = new Vector2(pos2.x * mainCanvas.sizeDelta.x - mainCanvas.sizeDelta.x * 0.5f,
		                    pos2.y * mainCanvas.sizeDelta.y - mainCanvas.sizeDelta.y * 0.5f); 
		return result;

	}
	private void GetDirection(bool press, bool inside)
	{
		float x = touchMovePos.x - touchStartPos.x;
		float y = touchMovePos.y - touchStartPos.y;

		if(inside)
			outSide = false;

		// The first frame outside the rect still reports once with press false; later outside
		// frames stay silent until an inside frame or a release clears outSide.
		if(outSide == false)
			callBack(x, y, press);

		if(inside == false)
			outSide = true;
	}


}
