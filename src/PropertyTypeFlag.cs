using System;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Defines where a property value is stored.</summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    /// <summary>Property value is NOT stored for the Game.</summary>
    None = 0x00,
    /// <summary>This Property value is stored with the Room.</summary>
    Game = 0x01,
    /// <summary>This Property value is stored with the respective Actor (Player in room).</summary>
    Actor = 0x02,
    /// <summary>This Property value is associated with both, Room and Actor, respectively.</summary>
    GameAndActor = Game | Actor
}
