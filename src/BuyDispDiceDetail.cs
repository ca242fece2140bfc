/*
 * Fills the dice-detail window with the skill names of the dice that the Shop object currently
 * holds. For each of that dice's number actions, it writes the names into the ParamN text slots
 * under DescriptionText(i+1) and hides any slot that has no name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BuyDispDiceDetail : MonoBehaviour
{
    Text[][] descriptionParam;
    GameObject[][] descriptionParamObject;
    IEnumerator diceDetailCoroutine;

    void Start()
    {
        Debug.Log("BuyDispDiceDetail::Start()");
        var holdDiceNum = GameObject.Find("Shop").GetComponent<Shop>().holdDiceNumber;
        var actions = SingletonMonoBehaviour<DataContainer>.Instance.shopData.diceData[holdDiceNum].numberActions;
        for( int i = 0; i < actions.Length; i++ ){
          GameObject actionText = gameObject.transform.Find("Window/DiceDescription/DescriptionText"+(i+1)).gameObject;
          //スキル説明分
          if( actions[i].actionNames != null ){
            // There are always three slots. An action with two names shows Param0 and Param1 and
            // hides Param2, and only the first three names are ever shown. An action whose
            // actionNames is null leaves its slots as the scene set them.
            for( int j = 0; j < 3; j++ ){
              if( j < actions[i].actionNames.Length ){
                actionText.transform.Find("Param"+j).gameObject.SetActive( true );
                actionText.transform.Find("Param"+j).GetComponent<Text>().text = actions[i].actionNames[j];
              }else{
                actionText.transform.Find("Param"+j).gameObject.SetActive( false );
              }
            }
          }
        }
    }
}
