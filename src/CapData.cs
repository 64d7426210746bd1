using System.Collections.Generic;
using Selmevex.Core.Framework.Utility.Math;

namespace QuanoNia
{
    /// <summary>
    /// The cap to tessellate: closed outlines in one plane. An outline inside another is a hole.
    /// </summary>
    public class CapInData
    {
        /// <summary>
        /// Normal of the plane that holds the outlines.
        /// </summary>
        public Vector3d planeNormal;

        /// <summary>
        /// Closed outlines, one list of corners each; the last corner may repeat the first.
        /// </summary>
        public List<List<Vector3d>> polygons;

        public CapInData()
        {
            polygons = new List<List<Vector3d>>();
        }
    }

    /// <summary>
    /// The tessellated cap: three corners a triangle.
    /// </summary>
    public class CapOutData
    {
        /// <summary>
        /// Normal of the plane that holds the triangles.
        /// </summary>
        public Vector3d planeNormal;

        /// <summary>
        /// Corners of the triangles, three a triangle.
        /// </summary>
        public List<Vector3d> triangleCoords;

        public CapOutData(Vector3d planeNormal)
        {
            this.planeNormal = planeNormal;
            triangleCoords = new List<Vector3d>();
        }
    }
}
