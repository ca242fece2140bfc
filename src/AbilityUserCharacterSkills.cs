/// <summary>
/// A skill of the ability board character. Unlike UserCharacterSkills the name is skillName and
/// the learned flag is learnedFlag.
/// </summary>
public struct AbilityUserCharacterSkills
{
    public int id;                          //Id
    public string skillName;                //スキル名
    public string description;              //スキル説明文
    public int secretFlag;                  //シークレットフラグ
    public int learnedFlag;                 //スキル所持フラグ
}
