using System;
using System.Collections.Generic;
using Selmevex.Core.Framework;

namespace QuanoNia 
{
    /// <summary>
    /// This class manages the unique list of coords.
    /// </summary>
    internal class VertexData
    {
        /// <summary>
        /// List of coords used to draw the cap-in
        /// </summary>
        private List<Coord2d> vertexDataList;

        /// <summary>
        /// Dictionary of coords used to draw the cap-in.
        /// </summary>
        private Dictionary<Coord2d, int> vertexData;

        public VertexData()
        {
            vertexDataList = new List<Coord2d>();
            vertexData = new Dictionary<Coord2d, int>();
        }

        /// <summary>
        /// Add new vertex to this list. If the new vertex coord already exists in the list, don't 
        /// add new one. Just return its original vertex index.
        /// </summary>
        /// <param name="x">Horizontal coordinate value of the corner.</param>
        /// <param name="y">Vertical coordinate value of the corner.</param>
        /// <returns>Index of the corner in this data list.</returns>
        public int addVertex(double x, double y)
        {
            Coord2d newCoord = new Coord2d(x, y);
            int newIndex;

            if (vertexData.ContainsKey(newCoord))
            {
                // If the coord is already exists, return the same vertex index.
                newIndex = vertexData[newCoord];
            }
            else
            {
                // If the coord doesn't exist, add it and return the new vertex index.
                newIndex = vertexData.Count;
                vertexData.Add(newCoord, newIndex);
                vertexDataList.Add(newCoord);
            }
            return newIndex;
        }

        /// <summary>
        /// Add a new vertex at the intersection of the segment between two vertices and a line.
        /// </summary>
        /// <param name="c0">First vertex.</param>
        /// <param name="c1">Second vertex.</param>
        /// <param name="A">Line coefficient of x in A * x + B * y + C = 0.</param>
        /// <param name="B">Line coefficient of y in A * x + B * y + C = 0.</param>
        /// <param name="C">Constant term in A * x + B * y + C = 0.</param>
        /// <returns>Index of the corner in this data list.</returns>
        public int addVertexIntersection(Coord2d c0, Coord2d c1, double A, double B, double C)
        {
            double x0 = c0.x;
            double y0 = c0.y;
            double x1 = c1.x;
            double y1 = c1.y;
            double diffY = y0 - y1;
            double diffX = x1 - x0;
            double cross = (x0 - x1) * y0 + (y1 - y0) * x0;
            double sA = diffY * B;
            double sB = diffX * A;
            double newX = (cross * B - diffX * C) / (sB - sA);
            double newY = (cross * A - diffY * C) / (sA - sB);
            return addVertex(newX, newY);
        }

        /// <summary>
        /// Get a vertex by its index.
        /// </summary>
        /// <param name="vertexIndex">Index of the vertex.</param>
        /// <returns>The corner whose coordinates are X and Y.</returns>
        public Coord2d getVertex(int vertexIndex)
        {
            return vertexDataList[vertexIndex];
        }
    }
}
