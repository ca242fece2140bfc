/*
 * Rotates and stretches this sprite every frame so it reaches from this object to the target on
 * the XY plane.
 */
using UnityEngine;

public class Laser : MonoBehaviour {

  // 自機の座標をinspectorに渡す
  [SerializeField] Transform target;
  SpriteRenderer sprite;
  private Transform myTransform;
  Vector2 spriteSize;
  Vector3 myPosition;
  Vector3 targetPosition;

  //キャッシング
  void Awake()
  {
    sprite = GetComponent<SpriteRenderer>();
    myTransform = transform;
    myPosition = myTransform.position;
    targetPosition = target.position;
    spriteSize = sprite.size;
  }

  void LateUpdate()
  {
    // Z is dropped on both ends so direction and distance stay planar.
    myPosition.Set(myTransform.position.x, myTransform.position.y, 0);
    targetPosition.Set(target.position.x, target.position.y, 0);
    Vector3 dir = targetPosition - myPosition;

    //atan2はラジアンを返却するので度数法に修正
    float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

    myTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

    // 距離を計算して設定
    float distance = Vector3.Distance(targetPosition, myPosition);
    // Only the width follows the distance; the height stays as cached in Awake.
    spriteSize.x = distance;
    sprite.size = spriteSize;
  }
}
