/*
 * Draws a gizmo of the chosen shape and color at a point. size is the full width, so spheres get
 * radius size/2 and cubes get edge size, and each shape spans the same extent. A GizmoType not
 * listed in the switch only sets the color.
 */
using UnityEngine;

namespace ExitGames.Client.GUI
{
    public class GizmoTypeDrawer
    {
        public static void Draw(Vector3 center, GizmoType type, Color color, float size)
        {
            Gizmos.color = color;
            switch (type)
            {
                case GizmoType.WireSphere:
                    Gizmos.DrawWireSphere(center, size * 0.5f);
                    break;
                case GizmoType.Sphere:
                    Gizmos.DrawSphere(center, size * 0.5f);
                    break;
                case GizmoType.WireCube:
                    Gizmos.DrawWireCube(center, Vector3.one * size);
                    break;
                case GizmoType.Cube:
                    Gizmos.DrawCube(center, Vector3.one * size);
                    break;
            }
        }
    }
}
