using UnityEngine;

/// <summary>
/// One touch as InputTouchBase reports it to its IInputTouch handlers. All values are in screen
/// pixels and are measured from the point where the touch went down.
/// </summary>
public class TouchInfo
{
	/// <summary>
	/// Straight-line distance from the press point to the current point. A drag that comes back to
	/// where it started has a distance near 0.
	/// </summary>
	public float DragDistance { get; private set; }

	/// <summary>
	/// The last frame's movement before the touch was released: where the finger was heading when
	/// it let go. It is zero while the touch is held and when the finger had stopped before release.
	/// </summary>
	public Vector2 FlickVec { get; private set; }

	/// <summary>
	/// The whole drag: the current point minus the press point.
	/// </summary>
	public Vector2 DeltaVec { get; private set; }

	/// <summary>
	/// Starts a touch at the press point; every value is zero.
	/// </summary>
	public TouchInfo()
	{
		DragDistance = 0f;
		FlickVec = Vector2.zero;
		DeltaVec = Vector2.zero;
	}

	/// <summary>
	/// Moves the touch to current; press is the point where it went down.
	/// </summary>
	internal void Move(Vector2 press, Vector2 current)
	{
		DeltaVec = current - press;
		DragDistance = DeltaVec.magnitude;
	}

	/// <summary>
	/// Records the movement of the frame in which the touch was released.
	/// </summary>
	internal void Release(Vector2 lastFrameMove)
	{
		FlickVec = lastFrameMove;
	}
}
