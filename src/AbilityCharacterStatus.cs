/*
 * On start, loads the ability board's current character into the shared character status data,
 * passing false; closing calls the board transition's back-to-top callback.
 */
using UnityEngine;

public class AbilityCharacterStatus : MonoBehaviour
{

  [SerializeField]
  GameObject backButton;

  void Start()
  {
    DataContainer.Instance.charaStatusData.SetCharaDataFromAbilityUserCharacter(DataContainer.Instance.abilityboardData.abilityUserCharacter, false);
  }

  public void OnClickClose()
  {
    DataContainer.Instance.abilityBoardTransitionData.checkBackToTopAction();
  }
}
