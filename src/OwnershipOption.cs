/*
 * Three ownership options: fixed, takeover or request.
 */
using UnityEngine;

public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}
