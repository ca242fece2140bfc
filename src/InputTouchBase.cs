using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of every touchable object. It turns the pointer events that Unity's event system sends to
/// this object into the IInputTouch notifications:
///   OnTouchPress   when the touch goes down;
///   OnTouchDrag    every frame while it is held;
///   OnTouchHold    once, when IsHoldTouchEnable() is true and the touch has stayed within
///                  HoldCheckDistance of its press point for HoldTime seconds;
///   OnTouchRelease when a tap (a touch that never went further than HoldCheckDistance) is
///                  released before a hold fired;
///   OnDoubleTap    as well, for a tap released within DoubleTapTime of the previous tap;
///   OnTouchFlick   when a touch that went further than HoldCheckDistance is released.
/// A touch that has fired OnTouchHold sends nothing on release, so a long press and a tap never
/// both act on one touch.
/// Only pointer down and up are taken, not drag events, so a list tile inside a ScrollRect leaves
/// the drag to the scroll view. While the pointer is down, its position is read every frame from
/// the event data of the press, which the event system keeps updating for that pointer.
/// Touches are taken only after Start has run; subclasses that override Start call base.Start()
/// once their own fields are set.
/// </summary>
public class InputTouchBase : MonoBehaviour, IInputTouch, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>Order among touchables. Unity's event system already picks the topmost hit, so
	/// nothing here reads it.</summary>
	[SerializeField]
	private int priority = 0;

	/// <summary>Seconds between two tap releases that make a double tap.</summary>
	[SerializeField]
	private float doubleTapTime = 0.3f;

	/// <summary>Seconds a touch must stay still before OnTouchHold.</summary>
	[SerializeField]
	private float holdTime = 1.0f;

	/// <summary>Screen pixels a touch may move and still count as a tap or a hold.</summary>
	[SerializeField]
	private float holdCheckDistance = 20.0f;

	private bool isTouchReady;
	private bool isTouching;
	private bool isMoved;
	private bool isHoldDone;
	private int touchPointerId;
	private PointerEventData touchEventData;
	private Vector2 pressPosition;
	private Vector2 lastFramePosition;
	private float pressTime;
	private float lastTapTime = float.NegativeInfinity;
	private TouchInfo touchInfo;
	private Coroutine touchRoutine;

	#region IInputTouch

	public virtual int Priority { get { return priority; } }

	public virtual float DoubleTapTime { get { return doubleTapTime; } }

	public virtual float HoldTime { get { return holdTime; } }

	public virtual float HoldCheckDistance { get { return holdCheckDistance; } }

	/// <summary>
	/// The collider the event system's raycaster hits for this object. Subclasses name their own;
	/// the base has none and is hit through its UI graphic.
	/// </summary>
	public virtual Collider2D TouchCollider2d { get { return null; } }

	/// <summary>
	/// True once Start has run while the object is active and enabled and its collider, if it has
	/// one, is enabled.
	/// </summary>
	public virtual bool IsTouchEnable(TouchInfo info)
	{
		if (!isTouchReady || !isActiveAndEnabled)
		{
			return false;
		}
		Collider2D touchCollider = TouchCollider2d;
		if (touchCollider != null && !touchCollider.enabled)
		{
			return false;
		}
		return true;
	}

	public virtual void OnTouchPress(TouchInfo info) { }

	public virtual void OnTouchRelease(TouchInfo info) { }

	public virtual void OnTouchDrag(TouchInfo info) { }

	public virtual void OnTouchFlick(TouchInfo info) { }

	public virtual void OnDoubleTap(TouchInfo info) { }

	public virtual void OnTouchHold(TouchInfo info) { }

	#endregion

	/// <summary>
	/// Whether a long press sends OnTouchHold. Off by default: every release of a tap is then an
	/// OnTouchRelease, however long it was held.
	/// </summary>
	public virtual bool IsHoldTouchEnable()
	{
		return false;
	}

	protected virtual void Start()
	{
		Debug.Log("InputTouchBase::Start()");
		isTouchReady = true;
	}

	/// <summary>
	/// A touch under way is dropped without notifications when the object goes away.
	/// </summary>
	private void OnDisable()
	{
		EndTouch();
	}

	#region Pointer events

	public void OnPointerDown(PointerEventData eventData)
	{
		// A second finger on an object already touched is ignored.
		if (isTouching)
		{
			return;
		}
		TouchInfo info = new TouchInfo();
		if (!IsTouchEnable(info))
		{
			return;
		}

		isTouching = true;
		isMoved = false;
		isHoldDone = false;
		touchPointerId = eventData.pointerId;
		touchEventData = eventData;
		pressPosition = eventData.position;
		lastFramePosition = pressPosition;
		pressTime = Time.unscaledTime;
		touchInfo = info;

		OnTouchPress(info);

		// The press handler may have hidden this object, which ends the touch.
		if (isTouching && isActiveAndEnabled)
		{
			touchRoutine = StartCoroutine(WatchTouch());
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!isTouching || eventData.pointerId != touchPointerId)
		{
			return;
		}
		TouchInfo info = touchInfo;
		bool holdDone = isHoldDone;
		EndTouch();

		Vector2 releasePosition = eventData.position;
		MoveTouch(releasePosition);
		info.Release(releasePosition - lastFramePosition);

		if (holdDone)
		{
			return;
		}
		if (isMoved)
		{
			OnTouchFlick(info);
			return;
		}

		float now = Time.unscaledTime;
		bool isDoubleTap = now - lastTapTime <= DoubleTapTime;
		// A double tap uses up both taps, so a third quick tap starts a new pair.
		lastTapTime = isDoubleTap ? float.NegativeInfinity : now;

		OnTouchRelease(info);
		if (isDoubleTap)
		{
			OnDoubleTap(info);
		}
	}

	#endregion

	/// <summary>
	/// Runs once a frame while the touch is down: follows the pointer, sends OnTouchDrag and, when
	/// enabled, OnTouchHold.
	/// </summary>
	private IEnumerator WatchTouch()
	{
		while (isTouching)
		{
			yield return null;
			if (!isTouching)
			{
				yield break;
			}

			Vector2 current = touchEventData.position;
			MoveTouch(current);
			lastFramePosition = current;

			OnTouchDrag(touchInfo);
			if (!isTouching)
			{
				yield break;
			}

			if (!isHoldDone && !isMoved && IsHoldTouchEnable() && HoldTime <= Time.unscaledTime - pressTime)
			{
				isHoldDone = true;
				OnTouchHold(touchInfo);
			}
		}
	}

	/// <summary>
	/// Moves the touch to current. Once it has gone further than HoldCheckDistance it is a drag for
	/// the rest of the touch, even if it comes back.
	/// </summary>
	private void MoveTouch(Vector2 current)
	{
		touchInfo.Move(pressPosition, current);
		if (HoldCheckDistance < touchInfo.DragDistance)
		{
			isMoved = true;
		}
	}

	private void EndTouch()
	{
		if (!isTouching)
		{
			return;
		}
		isTouching = false;
		if (touchRoutine != null)
		{
			StopCoroutine(touchRoutine);
			touchRoutine = null;
		}
		touchEventData = null;
	}
}
