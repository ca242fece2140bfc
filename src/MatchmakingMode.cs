using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Optional modes to specify how exactly CreateRoom should search for an existing room with matching properties in CustomRoomPropertiesForLobby.</summary>
public enum MatchmakingMode : byte
{
    /// <summary>Default mode. Fills up Rooms as needed to have rooms with players.</summary>
    FillRoom = 0,

    /// <summary>Will assign Players to Rooms, to get a few players per room first (if possible). Makes more Rooms but each is more likely to be lively.</summary>
    SerialMatching,

    /// <summary>Fully random matchmaking (useful in low player count situations).</summary>
    RandomMatching,
}
