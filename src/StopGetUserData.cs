using UnityEngine;

/// <summary>
/// デバッグ用
/// </summary>
public class StopGetUserData : MonoBehaviour
{
	/// <summary>
	/// Intentionally empty.
	/// </summary>
	void Start ()
	{
	}
}
