/*
 * Draws one gizmo shape at a point in a given colour; size is a cube's edge length or a sphere's
 * diameter.
 */
namespace ExitGames.Client.GUI
{
  using UnityEngine;

  public class GizmoTypeDrawer
  {
    public static void Draw(Vector3 center, GizmoType type, Color color, float size)
    {
      Gizmos.color = color;
      switch (type)
      {
        case GizmoType.Cube:
          Gizmos.DrawCube(center, Vector3.one * size);
          break;
        case GizmoType.Sphere:
          // Halved because DrawSphere takes a radius: size 2 gives radius 1.
          Gizmos.DrawSphere(center, size * 0.5f);
          break;
        case GizmoType.WireCube:
          Gizmos.DrawWireCube(center, Vector3.one * size);
          break;
        case GizmoType.WireSphere:
          Gizmos.DrawWireSphere(center, size * 0.5f);
          break;
      }
    }
  }
}
