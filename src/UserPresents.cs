/// <summary>
/// A present entry: name, description, image, count and a time limit held as a string.
/// </summary>
public struct UserPresents
{
    public int id;                              //Id
    public string description;                  //アイテム説明文
    public string name;                         //アイテム名
    public string image;                        //画像
    public int count;                           //所持数
    public string timeLimit;                    //アイテム所持日
}
