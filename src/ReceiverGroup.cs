using UnityEngine;

/// <summary>
/// The options for sending messages (e.g. raised events or "RPCs") to "just some" clients.
/// </summary>
public enum ReceiverGroup : byte
{
    /// <summary>Default value. This will send messages to all clients in the same Room, except the originator of the message.</summary>
    Others = 0,

    /// <summary>Sends messages to all clients in the same Room, including the client that sent it.</summary>
    All = 1,

    /// <summary>Master client receives this message, no matter which client sent it.</summary>
    MasterClient = 2,
}
