using System.Collections.Generic;
using Selmevex.Core.Framework;

namespace QuanoNia
{
    /// <summary>
    /// A corner of a cap-in outline.
    /// </summary>
    internal class UniqueCoord2d : Coord2d
    {
        public UniqueCoord2d(double x, double y) : base(x, y)
        {
        }
    }

    /// <summary>
    /// The list of distinct corners of the cap-in outlines.
    /// </summary>
    internal class UniqueVertexData
    {
        /// <summary>
        /// Distinct corners, by index.
        /// </summary>
        public List<UniqueCoord2d> vertexDataList;

        /// <summary>
        /// Set of corners, filled once all outlines are read.
        /// </summary>
        public HashSet<UniqueCoord2d> vertexData;

        public UniqueVertexData()
        {
            vertexDataList = new List<UniqueCoord2d>();
            vertexData = new HashSet<UniqueCoord2d>();
        }

        /// <summary>
        /// Add a corner to the list unless an equal one is there already.
        /// </summary>
        /// <param name="x">Horizontal coordinate value of the corner.</param>
        /// <param name="y">Vertical coordinate value of the corner.</param>
        /// <returns>Index of the corner in vertexDataList.</returns>
        public int addVertex(double x, double y)
        {
            UniqueCoord2d newCoord = new UniqueCoord2d(x, y);
            int index = vertexDataList.IndexOf(newCoord);
            if (index == -1)
            {
                index = vertexDataList.Count;
                vertexDataList.Add(newCoord);
            }
            return index;
        }
    }

    /// <summary>
    /// An outline whose corners are indices into a UniqueVertexData.
    /// </summary>
    internal class UniquePolygon
    {
        /// <summary>
        /// Corner indices, in order.
        /// </summary>
        public List<int> uniquePolygonCoordIndexList;

        public UniquePolygon()
        {
            uniquePolygonCoordIndexList = new List<int>();
        }

        /// <summary>
        /// Append a corner.
        /// </summary>
        /// <param name="index">Index of the corner in the UniqueVertexData.</param>
        public void addIndex(int index)
        {
            uniquePolygonCoordIndexList.Add(index);
        }
    }
}
