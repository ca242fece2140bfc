/*
 * On a button press, starts a homing effect at the target's position and activates the target when
 * it calls ShowIcon back.
 */
using UnityEngine;

public class TigersEyeEffectSample : MonoBehaviour
{
  //飛翔させるオブジェクト(Widgetにつける場合は引数をGameObjectに変更)
  [SerializeField] GameObject target = null;
  //飛翔させるエフェクト発生機能
  [SerializeField] HomingStarter homingStarter = null;

  public void OnButtonDown() {
    homingStarter.MakeHomingEffect(target.transform.position, ShowIcon, 0);
  }

  //ヒット時処理
  void ShowIcon(int n) {
    Debug.Log("Hit");
    target.SetActive(true);
  }

}
