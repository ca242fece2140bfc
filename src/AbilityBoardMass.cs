/*
 * Represents one cell of an ability board: changing its selection shows or hides the optional
 * highlight object, then fires the optional change callback, so listeners see the new state.
 */
using UnityEngine;
using UnityEngine.Events;

public class AbilityBoardMass : MonoBehaviour
{
  public GameObject massSelectObject;
  public Abilities abilityInfo;  // スキルこさえるまではAbilitiesにしておく
  public int massIndex;
  public UnityAction onChangedValueAction;

  /// <summary>
  /// マスの選択状態変更
  /// </summary>
  public void OnChangeMassSelect(bool value)
  {
    // 選択表示の切り替え
    if(massSelectObject != null)
    {
      massSelectObject.SetActive(value);
    }

    if(onChangedValueAction != null)
    {
      // 選択状態の変更を通知
      onChangedValueAction();
    }
  }
}
