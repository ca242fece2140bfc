/// <summary>
/// One user's named deck, listing its slots as UserDeckCharacters; the dates are strings.
/// </summary>
public struct UserDecks
{
    public int id;                              //Id
    public int userId;                          //ユーザーId
    public string name;                         //デッキ名
    public string createdAt;                    //作成日
    public string updatedAt;                    //更新日
    public UserDeckCharacters[] userDeckCharacters;  //デッキ毎のキャラ情報
}
