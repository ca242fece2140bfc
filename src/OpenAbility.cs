/// <summary>
/// Ability-board data: current stone count and board round, a skill name and description, the
/// character's ability-screen data, and one OpenedAbilityData per opened ability.
/// </summary>
public struct OpenAbility
{
    public int abilityStone;                    //現在のアビリティストーン
    public int abilityboardRound;               //現在のアビリティボードの周回数
    public string skillName;                    //スキル名
    public string skillDescription;             //スキル説明文
    public AbilityUserCharacter abilityUserCharacter;   //アビリティ画面用のユーザーキャラクターデータ
    public OpenedAbilityData[] openedAbilities; //開放したアビリティデータ
}

public struct OpenedAbilityData
{
    public int abilityTypeId;           //開放した職業のID
    public string abilityName;          //開放したアビリティの名前
    public int upAbilityPoint;          //上昇したアビリティポイントのパラメータ
}
