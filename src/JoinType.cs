/// <summary>
/// Kind of operation used to enter a room.
/// </summary>
internal enum JoinType
{
    /// <summary>
    /// Internal. The explicit numbers keep each meaning fixed if members are reordered.
    /// </summary>
    CreateRoom = 0,
    JoinRoom = 1,
    JoinRandomRoom = 2,
    JoinOrCreateRoom = 3,
}
