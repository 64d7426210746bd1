using Selmevex.Core.Framework.Utility.Math;

namespace QuanoNia
{
    /// <summary>
    /// Geometric helpers.
    /// </summary>
    internal static class Geometry
    {
        /// <summary>
        /// Signed area of the triangle abc in the XY plane.
        /// </summary>
        /// <returns>The area, positive when abc is counter-clockwise.</returns>
        public static double signedArea(Vector3d a, Vector3d b, Vector3d c)
        {
            // Half the cross product of ab and ac, with Z ignored: (0,0), (1,0), (0,1) gives 0.5.
            return ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) * 0.5;
        }
    }
}
