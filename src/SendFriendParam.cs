/// <summary>
/// Friend entry for display: its GameObject, text fields and an active flag.
/// </summary>
public struct SendFriendParam
{
    public UnityEngine.GameObject friendBase;
    public string uid;
    public string name;
    public string level;
    public string rank;
    public string jobName;
    public bool isActive;
}
