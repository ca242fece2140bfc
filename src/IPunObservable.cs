using UnityEngine;


/// <summary>
/// Defines a method, that PUN will call to write serialized data from an observed object's component.
/// </summary>
public interface IPunObservable
{
    /// <summary>
    /// One method serves both directions: write when stream.IsWriting, otherwise read values back
    /// in the same order.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
