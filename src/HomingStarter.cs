/*
 * Spawns HomingEffect instances under this object and starts each toward a point or Transform,
 * optionally with a hit callback. Each public overload calls the private factory, which picks a
 * random pitch with a fixed 90-degree yaw and loads the prefab through ResourceManager at this
 * object's position.
 */
using UnityEngine;

public class HomingStarter : MonoBehaviour
{
	//インスペクタからセットするプレハブ
	[SerializeField]
	HomingEffect homingEffect;

	//ランダムの最大値。
	[SerializeField]
	float maxRandomStartAngle;
	//ランダムの最小値
	[SerializeField]
	float minRandomStartAngle = -180;

	public void MakeHomingEffect (Vector3 targetPosition)
	{
		HomingEffect he = MakeHomingEffect ();
		he.StartHomingTarget (targetPosition);
	}

	public void MakeHomingEffect (Transform target)
	{
		HomingEffect he = MakeHomingEffect ();
		he.StartHomingTarget (target);
	}

	public void MakeHomingEffect (Vector3 targetPosition, System.Action<int> onHit, int arg = 0)
	{
		HomingEffect he = MakeHomingEffect ();
		he.StartHomingTarget (targetPosition, onHit, arg);
	}

	public void MakeHomingEffect (Transform target, System.Action<int> onHit, int arg = 0)
	{
		HomingEffect he = MakeHomingEffect ();
		he.StartHomingTarget (target, onHit, arg);
	}

	HomingEffect MakeHomingEffect ()
	{
		//角度ランダムの中から上下方向角度を選び
		var upDownAngle = Random.Range (minRandomStartAngle, maxRandomStartAngle);
		//回転を作る・出現したいエフェクトの初期回転値がUnity回転値の「X90度」なので。
		Quaternion rotation = Quaternion.Euler (upDownAngle, 90, 0);

		GameObject particle = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab ("ReleasePhase/Prefabs/TigersEyeHomingEffect", transform.position, rotation);
		particle.transform.SetParent (transform);

		// The prefab must carry a HomingEffect, or the callers' StartHomingTarget call throws on
		// null.
		HomingEffect homingEffect = particle.GetComponent<HomingEffect> ();
		return homingEffect;
	}
}
