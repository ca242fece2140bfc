/*
 * Shakes a given object's position through iTween by horizontal and vertical amounts over a set
 * time.
 */
using UnityEngine;

public class ObjectShaker : MonoBehaviour
{
	public void Shake(GameObject shakeObj, float verticalShake, float sideShake, float shakeTime)
	{
		iTween.ShakePosition(shakeObj, iTween.Hash("x", sideShake, "y", verticalShake, "time", shakeTime));
	}
}
