using System.Reflection.Emit;
using UnityEngine;

namespace ExitGames.Client.GUI
{
    /// <summary>
    ///   Available Gizmo shapes.
    /// </summary>
    public enum GizmoType
    {
        /// <summary>
        ///   Two-dimensional representation of a sphere. Zero thickness.
        /// </summary>
        WireSphere = 0,

        /// <summary>
        ///   Three-dimensional and solid representation of a sphere.
        /// </summary>
        Sphere = 1,

        /// <summary>
        ///   Two-dimensional representation of a rectangular parallelpiped. Zero thickness.
        /// </summary>
        WireCube = 2,

        /// <summary>
        ///   Three-dimensional and solid representation of a rectangular parallelpiped.
        /// </summary>
        Cube = 3
    }
}
