/// <summary>
/// Holds a friend's name, online state and room; being in a room needs both online and a non-empty
/// room name, which ToString reports as playing.
/// </summary>
public class FriendInfo
{
    public string Name { get; protected internal set; }
    public bool IsOnline { get; protected internal set; }
    public string Room { get; protected internal set; }
    public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(this.Room); } }

    public override string ToString()
    {
        return string.Format("{0}\t is: {1}", this.Name, this.IsOnline ? this.IsInRoom ? "playing" : "on master" : "offline");
    }
}
