using UnityEngine;


/// <summary>
/// Synchronization options for network GameObjects transform serialization.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>Only the position is sent.</summary>
    OnlyPosition,
    /// <summary>Rotation values are updated</summary>
    OnlyRotation,
    /// <summary>Scale is updated.</summary>
    OnlyScale,
    /// <summary>Position and rotation are sent.</summary>
    PositionAndRotation,
    /// <summary>Use this to sync position, rotation and scale of a transform.</summary>
    All
}


/// <summary>
/// Synchronization options for network rigid bodies serialization.
/// </summary>
/// <remarks>
/// Use this to sync a RigidBody entirely.
/// </remarks>
public enum OnSerializeRigidBody
{
    /// <summary>Only the velocity is sent.</summary>
    OnlyVelocity,
    /// <summary>Sets angular velocity for rigidbody </summary>
    OnlyAngularVelocity,
    /// <summary>Sets all velocities for rigidbody.</summary>
    All
}


/// <summary>
/// Synchronization options for network GameObjects observed by PhotonView (by ID).
/// </summary>
public enum ViewSynchronization
{
    /// <summary>
    /// Off sends nothing, so OnPhotonSerializeView is not called for this view.
    /// </summary>
    Off,
    /// <summary>
    /// Sent reliably, and only changed values are sent.
    /// </summary>
    ReliableDeltaCompressed,
    /// <summary>
    /// Every update is sent unreliably; a lost one is replaced by the next.
    /// </summary>
    Unreliable,
    /// <summary>
    /// Sent unreliably, but sending stops while nothing changes.
    /// </summary>
    UnreliableOnChange,
}
