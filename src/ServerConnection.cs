using UnityEngine;

/// <summary>Used to control which server a client is connected to.</summary>
public enum ServerConnection
{
    /// <summary>
    /// Values follow declaration order from 0, so inserting a member renumbers the later ones.
    /// </summary>
    MasterServer,
    GameServer,
    NameServer,
}
