/*
 * Fills the character detail texts once in Start from DataContainer.charaDetailData.userCharacter:
 * five stats, id, name, level and potential level. Nothing refreshes them afterwards, so showing
 * another character needs a fresh Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

public class DispCharaDetail : MonoBehaviour
{
    [SerializeField]  private Text hpParam;
    [SerializeField]  private Text atkParam;
    [SerializeField]  private Text defParam;
    [SerializeField]  private Text healParam;
    [SerializeField]  private Text agiParam;

    [SerializeField]  private Text userCharacterId;
    [SerializeField]  private Text charaNameParam;
    [SerializeField]  private Text charaLevelParam;
    [SerializeField]  private Text PotentialParam;

    // Use this for initialization
    void Start()
    {
        DataContainer datacontainer = SingletonMonoBehaviour<DataContainer>.Instance;
        hpParam.text = (datacontainer.charaDetailData.userCharacter.hitpoint).ToString();
        atkParam.text = (datacontainer.charaDetailData.userCharacter.attack).ToString();
        defParam.text = (datacontainer.charaDetailData.userCharacter.defense).ToString();
        healParam.text = (datacontainer.charaDetailData.userCharacter.heal).ToString();
        agiParam.text = (datacontainer.charaDetailData.userCharacter.agility).ToString();

        userCharacterId.text = datacontainer.charaDetailData.userCharacter.id.ToString();
        charaNameParam.text = datacontainer.charaDetailData.userCharacter.characterName;
        charaLevelParam.text = datacontainer.charaDetailData.userCharacter.level.ToString();
        // potentialLevel is assigned directly as a string, unlike the numeric fields above, which
        // go through ToString.
        PotentialParam.text = datacontainer.charaDetailData.userCharacter.potentialLevel;
    }
}
