/*
 * Extension reporting whether a GameObject is active in the hierarchy, parents included.
 */
using UnityEngine;

/// <summary>
/// gameObject.activeInHierarchyを短縮
/// </summary>
public static class GameObjectExtensions
{
  public static bool GetActive( this GameObject target ){
    return target.activeInHierarchy;
  }
}
