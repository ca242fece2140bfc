/*
 * Flies a particle effect toward a fixed point or a moving Transform and raises a callback on
 * arrival. The StartHomingTarget overloads chain down to the Vector3 version, which activates the
 * object and starts HomingUpdate. Each frame that coroutine turns toward the target at a limited
 * rate, moves forward, checks arrival and raises the turn rate. Hit stops emission, shows the hit
 * effect, calls OnHit with the stored argument and destroys the object after destroyTime.
 */
using System.Collections;
using UnityEngine;
using System;

public class HomingEffect : Photon.PunBehaviour
{
	[SerializeField]
	float turnSpeed = 440f;
	[SerializeField]
	float addTurnSpeed = 10f;
	[SerializeField]
	float speed = 28f;
	[SerializeField]
	float endRange = 1f;
	[SerializeField]
	float homingTime = 2f; //何秒で必中になるか。

	[SerializeField]
	float destroyTime = 1f;	//Hit時、エフェクトをDestroyするまでの時間

	[SerializeField]
	GameObject mainEffect;
	[SerializeField]
	GameObject hitEffect;

	Transform myTransform;

	Transform target;
	Vector3 targetPosition;
	bool isActive = false;
	float timeCounter = 0;

	/// <summary>
	/// Joined with +=, so starting the same instance twice stacks callbacks; each receives
	/// onHitArg.
	/// </summary>
	Action<int> OnHit;
	int onHitArg;

	public void StartHomingTarget (Transform target, Action<int> onHit, int arg = 0)
	{
		OnHit += onHit;
		onHitArg = arg;
		StartHomingTarget (target);
	}

	public void StartHomingTarget (Vector3 targetPosition, Action<int> onHit, int arg = 0)
	{
		OnHit += onHit;
		onHitArg = arg;
		StartHomingTarget (targetPosition);
	}

	public void StartHomingTarget (Transform target)
	{
		// With a Transform kept, LookTarget reads its current position every frame; the Vector3
		// overloads aim at a fixed point.
		this.target = target;
		StartHomingTarget (target.position);
	}

	public void StartHomingTarget (Vector3 targetPosition)
	{
		isActive = true;
		myTransform = transform;
		this.targetPosition = targetPosition;

		gameObject.SetActive (true);

		mainEffect.SetActive (true);
		hitEffect.SetActive (false);

		StartCoroutine (HomingUpdate ());
	}

	IEnumerator HomingUpdate ()
	{
		while (isActive) {
			LookTarget ();
			Move ();
			HitCheck ();
			TimeCheck ();
			yield return null;
		}
	}

	void LookTarget ()
	{
		if (target != null) {
			targetPosition = target.position;
		}

		Vector3 relativePos = targetPosition - myTransform.position;
		Vector3 forward = myTransform.TransformDirection (Vector3.forward);
		var angle = Vector3.Angle (forward, relativePos);
		// The per-frame turn limit is compared with a degree angle: at 440 and 60 fps it is about
		// 7.3, so a smaller angle snaps straight to the target and a larger one slerps by
		// limit/angle.
		float maxRadiansDelta = turnSpeed * Time.deltaTime;
		//もし向うとしている方向が最大回転出来る方向より小さかったら
		var sub = Quaternion.LookRotation (relativePos);
		if (angle <= maxRadiansDelta) {
			myTransform.rotation = sub;
		} else {
			float t = maxRadiansDelta / angle;
			myTransform.rotation = Quaternion.Slerp (myTransform.rotation, sub, t);
		}

	}

	void Move ()
	{
		myTransform.position += transform.TransformDirection (Vector3.forward) * speed * Time.deltaTime;
	}

	void HitCheck ()
	{
		float sqrDistance = (targetPosition - myTransform.position).sqrMagnitude;
		// Squared lengths avoid a square root; on arrival the effect snaps onto the target before
		// Hit.
		if (sqrDistance < endRange * endRange) {
			
			myTransform.position = targetPosition;
			Hit ();
		}
	}

	void TimeCheck ()
	{
		// turnSpeed grows by addTurnSpeed every frame, plus 1000 every frame once homingTime has
		// passed, so the limit soon exceeds any angle.
		timeCounter += Time.deltaTime;
		if (timeCounter >= homingTime) {
			//HomingTimeを超えたら、次で当たるだろう回転速度にいきなり変更。
			turnSpeed += 1000;
		}
		turnSpeed += addTurnSpeed;
	}

	void Hit ()
	{
		isActive = false;
		// メインエフェクトの発射をやめる。
		if (mainEffect != null) {
			ParticleSystem[] psArray = mainEffect.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < psArray.Length; i++) {
				ParticleSystem.EmissionModule em = psArray [i].emission;
				em.rateOverTime = 0;
			}
		}

		// ヒットエフェクトが設定されていたらアクティブ
		if (hitEffect != null) {
			hitEffect.SetActive (true);
		}

		if (OnHit != null) {
			OnHit (onHitArg);
		}

		// The delay leaves the hit effect visible; StopAllCoroutines ends HomingUpdate, which
		// called Hit.
		Destroy (gameObject, destroyTime);

		StopAllCoroutines ();
	}
}
