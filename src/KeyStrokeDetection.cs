using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Tells a short press from a long one on the button of its object. The button's onClick calls
/// OnClickEvent; this then invokes keyHoldAction when the pointer was held down for holdTime
/// seconds or more before it was released, and keyPressAction otherwise. The press is timed from
/// the pointer events the event system sends to every handler on the object.
/// </summary>
public class KeyStrokeDetection : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>Invoked for a click released before holdTime.</summary>
	public UnityEvent keyPressAction = new UnityEvent();

	/// <summary>Invoked for a click held for holdTime or longer.</summary>
	public UnityEvent keyHoldAction = new UnityEvent();

	/// <summary>Seconds the pointer must stay down for a click to count as a hold.</summary>
	[SerializeField]
	private float holdTime = 1.0f;

	private bool isPressed;
	private bool isReleased;
	private float pressTime;
	private float releaseTime;

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressed = true;
		isReleased = false;
		pressTime = Time.unscaledTime;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!isPressed)
		{
			return;
		}
		isReleased = true;
		releaseTime = Time.unscaledTime;
	}

	/// <summary>
	/// The button's click. A click with no press seen before it counts as a short press.
	/// </summary>
	public void OnClickEvent()
	{
		float heldTime = 0f;
		if (isPressed)
		{
			heldTime = (isReleased ? releaseTime : Time.unscaledTime) - pressTime;
		}
		isPressed = false;
		isReleased = false;

		Debug.Log("KeyStrokeDetection::OnClickEvent() heldTime:" + heldTime);

		if (holdTime <= heldTime)
		{
			keyHoldAction.Invoke();
		}
		else
		{
			keyPressAction.Invoke();
		}
	}
}
