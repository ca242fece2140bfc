using UnityEngine;

/// <summary>
/// Optional join mode.
/// </summary>
public enum JoinMode : byte
{
    /// <summary>
    /// The numbers are explicit and stored as bytes; keep them when adding members.
    /// </summary>
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3,
}
