using System;
using System.Collections.Generic;
using Selmevex.Core.Framework;
using Selmevex.Core.Framework.Utility.Math;

namespace QuanoNia 
{
    /// <summary>
    /// A polygon whose corners are defined by a UniqueVertexData and its vertices are referenced 
    /// by their indices.
    /// </summary>
    internal class UniquePolygonData
    {
        public UniqueVertexData vertexData;
        public List<UniquePolygon> polygonList;

        /// <summary>
        /// Constructor of a UniquePolygonData from a capIn.
        /// </summary>
        /// <param name="capInData">The cap-in data.</param>
        public UniquePolygonData(CapInData capInData)
        {
            vertexData = new UniqueVertexData();
            polygonList = new List<UniquePolygon>();
            List<Vector3d> aPolygon;
            UniquePolygon nPoly;
            double currX, currY;
            double lastX, lastY;
            int n, j, i0;
            UniqueCoord2d tempCoord;

            // define unsorted polygon
            for (int i = 0; i < capInData.polygons.Count; i++)
            {
                aPolygon = capInData.polygons[i]; // a polygon [Vector3d].
                nPoly = new UniquePolygon();
                if (aPolygon.Count > 1) // the polygon has more than 1 vertices
                {
                    i0 = 0;
                    lastX = aPolygon[0].X;
                    lastY = aPolygon[0].Y;
                    for (n = 0; n < aPolygon.Count; n++)
                    {
                        currX = aPolygon[n].X;
                        currY = aPolygon[n].Y;
                        if ((n > 0) && (n < aPolygon.Count - 1)) // vertex is not the very first or last
                        {
                            double dx = Math.Abs(currX - lastX);
                            double dy = Math.Abs(currY - lastY);
                            lastX = currX;
                            lastY = currY;
                            if ((dx < 1e-12) && (dy < 1e-12)) // and same previous, skip
                            {
                                continue;
                            }
                        }
                        if (n == 0) // very first vertex
                        {
                            i0 = vertexData.addVertex(currX, currY);
                            nPoly.addIndex(i0);
                        }
                        else if (n == aPolygon.Count - 1) // very last vertex
                        {
                            j = vertexData.addVertex(currX, currY);
                            if (j != i0) // and different from first
                            {
                                nPoly.addIndex(j);
                            }
                            nPoly.addIndex(i0);
                        }
                        else // vertex in the middle
                        {
                            int k = vertexData.addVertex(currX, currY);
                            nPoly.addIndex(k);
                        }
                    }
                    polygonList.Add(nPoly);
                }
            }
            // prevent duplicate vertex coords, prevent collapsed coords.
            for (int i = 0; i < vertexData.vertexDataList.Count; i++)
            {
                tempCoord = vertexData.vertexDataList[i];
                if (vertexData.vertexData.Contains(tempCoord))
                {
                    tempCoord.x = tempCoord.x + 1e-08;

                    if (vertexData.vertexData.Contains(tempCoord))
                    {
                        do
                        {
                            tempCoord.x = tempCoord.x + 1e-08;
                        } while (vertexData.vertexData.Contains(tempCoord));
                    }
                    vertexData.vertexData.Add(tempCoord);
                }
                else
                {
                    vertexData.vertexData.Add(tempCoord);
                }
            }
        }

        /// <summary>
        /// Add a polygon [defined by UniqueVertexData indirectly] to this polygon list.
        /// </summary>
        /// <param name="polygon">UniquePolygon.</param>
        public void addPolygon(UniquePolygon polygon)
        {
            polygonList.Add(polygon);
        }
    }
}
