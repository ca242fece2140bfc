using System;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Type of a lobby defines how it works and how matchmaking uses it.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>Lobby Type Default is automatically created by the server (if needed), used for random matchmaking and simple to use.</summary>
    Default = 0,

    /// <summary>Can be used for matchmaking with properties, maybe not with random matchmaking. A client has to create (and optionally join).</summary>
    SqlLobby = 2,

    /// <summary>This is mostly like the default lobby. It does not list rooms but provides random matchmaking.</summary>
    AsyncRandomLobby = 3,
}
