/*
 * Button subclass that tracks press state and exposes pointer, move and select events as optional
 * callbacks. Pointer down sets Pressed, the next Update turns that into Hold, and pointer up sets
 * Released. The overrides do not call the base Button methods, so the callbacks replace the
 * built-in handling of those events.
 */
using UnityEngine;
using UnityEngine.UI;


// ================= 拡張ボタン  =================
public class ExtButton : Button {
    
	public enum eButtonState {
		Released,
		Pressed,
		Hold
	};

	ExtButton.eButtonState state;		// 現在の状態
	public ExtButton.eButtonState State {
		get { return state; }
		// The setter ignores assignments; the state changes only through the event handlers and
		// Update.
		set { }
	}

	// ----------------- Event -----------------
	public UnityEngine.Events.UnityAction OnClickAction;
	public UnityEngine.Events.UnityAction OnMoveAction;
	public UnityEngine.Events.UnityAction OnPointerUpAction;
	public UnityEngine.Events.UnityAction OnPointerDownAction;
	public UnityEngine.Events.UnityAction OnPointerEnterAction;
	public UnityEngine.Events.UnityAction OnPointerExitAction;
	public UnityEngine.Events.UnityAction OnSelectAction;


	// Use this for initialization
	protected override void Start () {
		state = ExtButton.eButtonState.Released;
	}
	
	// Update is called once per frame
	void Update () {
		if ( state == ExtButton.eButtonState.Pressed ) {
			state = ExtButton.eButtonState.Hold;
		}
	}

	// OnClickButton()
	public void OnClickButton() {
        // Not an override of any Button method, so it runs only when something calls it.
        Debug.Log("ExtButton::OnClickButton() ");

		if ( OnClickAction != null ) {
			OnClickAction();		
		}
	}

	// OnMove()
	public override void OnMove(UnityEngine.EventSystems.AxisEventData eventData)
    {
        Debug.Log("ExtButton::OnMove() ");

		if( OnMoveAction != null ){
			OnMoveAction();
		}
	}

	// OnPointerUp()
	public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        Debug.Log("ExtButton::OnPointerUp() ");

		state = ExtButton.eButtonState.Released;
		if(OnPointerUpAction != null){
			OnPointerUpAction();
		}
	}

	// OnPointerDown()
	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        Debug.Log("ExtButton::OnPointerDown() ");

		state = ExtButton.eButtonState.Pressed;

		if(OnPointerDownAction != null){
			OnPointerDownAction();
		}
	}

	// OnPointerEnter()
	public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
		if(OnPointerEnterAction != null){
			OnPointerEnterAction();
		}
	}

	// OnPointerExit()
	public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
		if(OnPointerExitAction != null){
			OnPointerExitAction();
		}
	}

	// OnSelect()
	public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        Debug.Log("ExtButton::OnSelect() ");

		if(OnSelectAction != null){
			OnSelectAction();
		}
	}
}
