using System;
using System.Collections.Generic;
using Selmevex.Core.Framework;

namespace QuanoNia 
{
    /// <summary>
    /// This class defines the main polygon that is associated to a cap.
    /// </summary>
    internal class PolygonData
    {
        /// <summary>
        /// Coords that define the consisting polygon.
        /// </summary>
        public VertexData vertexData;

        /// <summary>
        /// Defines the cap-in polygon beside the cap.
        /// </summary>
        public CapPolygons capPolygons;

        /// <summary>
        /// List of polygons composing the object.
        /// </summary>
        private List<Polygon> polygonList;

        // line coefficient : A * x + B * y + C
        private double A;
        private double B;
        private double C;

        public PolygonData()
        {
            vertexData = new VertexData();
            polygonList = new List<Polygon>();
        }

        /// <summary>
        /// Number of polygons.
        /// </summary>
        /// <returns>The number of polygons.</returns>
        public int polygonNum()
        {
            return polygonList.Count;
        }

        /// <summary>
        /// Get a polygon by index.
        /// </summary>
        /// <param name="polygonIndex">Index of the polygon.</param>
        /// <returns>The polygon whose index is "polygonIndex".</returns>
        public Polygon getPolygon(int polygonIndex)
        {
            return polygonList[polygonIndex];
        }

        /// <summary>
        /// Add a new polygon to this list.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        public void addPolygon(Polygon polygon)
        {
            polygonList.Add(polygon);
        }

        /// <summary>
        /// Add the polygon of a capIn to the list (at the first time). 
        /// </summary>
        /// <param name="capInData">The capIn.</param>
        public void addCapInData(CapInData capInData)
        {
            UniquePolygonData uData = new UniquePolygonData(capInData);
            for (int polyIndex = 0; polyIndex < uData.polygonList.Count; polyIndex++)
            {
                UniquePolygon currPolygon = uData.polygonList[polyIndex];
                List<int> coordList = currPolygon.uniquePolygonCoordIndexList;    // coords.
                if (coordList.Count > 1)
                {
                    Polygon aPolygon = new Polygon();
                    int j = coordList[0];
                    UniqueCoord2d p = uData.vertexData.vertexDataList[j];
                    double x = p.x;
                    double y = p.y;
                    int i0 = vertexData.addVertex(x, y);
                    int iprev = i0;
                    int i1 = i0;
                    for (int n = 1; n < currPolygon.uniquePolygonCoordIndexList.Count; n++, iprev = i1)
                    {
                        int i = coordList[n];
                        UniqueCoord2d currCoord = uData.vertexData.vertexDataList[i];
                        x = currCoord.x;
                        y = currCoord.y;
                        i1 = vertexData.addVertex(x, y);
                        aPolygon.addLine(iprev, i1);
                    }
                    aPolygon.addLine(i1, i0);
                    polygonList.Add(aPolygon);
                }
            }
        }

        /// <summary>
        /// Build a polygon data with a vertexData, an arbitrary polygon and a cut line.
        /// The cut line is a tool for chopping polygons. In this method, this cut plane will chop a
        /// polygon given by the previous polygonData. The polygon is part of cap-in and the cut 
        /// line is the vertex cut line of the object itself.
        /// </summary>
        /// <param name="polygonData">Previous polygonData, it may belong to the cap-in.</param>
        /// <param name="chopCoord0">Object cut line.</param>
        /// <param name="chopCoord1">Object cut line.</param>
        /// <param name="chopType">Type of the cut for the given cap.</param>
        /// <param name="transitionInfo">This variable is not used.</param>
        public void chopPolygonData(PolygonData polygonData, Coord2d chopCoord0, Coord2d chopCoord1,
            ChopType chopType, TransitionInfo transitionInfo)
        {
            double x0, x1, y0, y1;
            Coord2d coord0;
            Coord2d coord1;
            double ypos0, ypos1;
            Polygon aPolygon;
            CrossingList cuttingPoints;
            int index, index1;
            PolygonLine polyLine;
            Polygon currPoly;
            int polyIndex;

            x0 = chopCoord0.x;
            y0 = chopCoord0.y;
            x1 = chopCoord1.x;
            y1 = chopCoord1.y;
            A = y0 - y1;
            B = x1 - x0;
            C = (x0 - x1) * y0 + (y1 - y0) * x0;
            cuttingPoints = new CrossingList();
            aPolygon = new Polygon();  // new cap-in polygon.
            for (polyIndex = 0; polyIndex < polygonData.polygonList.Count; polyIndex++)
            {
                currPoly = polygonData.polygonList[polyIndex];
                for (index = 0; index < currPoly.lineNum(); index++)
                {
                    polyLine = currPoly.getLine(index);
                    coord0 = polygonData.vertexData.getVertex(polyLine.StartIndex);
                    coord1 = polygonData.vertexData.getVertex(polyLine.EndIndex);
                    ypos0 = linePosition(coord0);
                    ypos1 = linePosition(coord1);
                    if (ypos0 <= 0.0d && ypos1 <= 0.0d)
                    {
                        int m0 = vertexData.addVertex(coord0.x, coord0.y);    // add new old coord.
                        int m1 = vertexData.addVertex(coord1.x, coord1.y);    // add new old coord.
                        aPolygon.addLine(m0, m1);
                    }
                    else if (ypos0 < 0.0d && ypos1 > 0.0d)
                    {
                        int m0 = vertexData.addVertex(coord0.x, coord0.y);    // add new old coord.
                        int m1 = vertexData.addVertexIntersection(coord0, coord1, A, B, C);  // add new intersection coord.
                        aPolygon.addLine(m0, m1);
                        Coord2d c1 = vertexData.getVertex(m1);
                        if (chopType >= 0)
                        {
                            double pos = c1.x;
                            if (chopType > ChopType.PositiveX)
                            {
                                pos = c1.y;
                                if (chopType <= ChopType.PositiveY)
                                {
                                    cuttingPoints.AddCrossing(pos);
                                }
                            }
                            else
                            {
                                cuttingPoints.AddCrossing(pos);
                            }
                        }
                    }
                    else if (ypos0 > 0.0d && ypos1 < 0.0d)
                    {
                        int m0 = vertexData.addVertexIntersection(coord0, coord1, A, B, C); // add new intersection coord.
                        int m1 = vertexData.addVertex(coord1.x, coord1.y);    // add new old coord.
                        aPolygon.addLine(m0, m1);
                        Coord2d c0 = vertexData.getVertex(m0);
                        if (chopType >= 0)
                        {
                            double pos = c0.x;
                            if (chopType > ChopType.PositiveX)
                            {
                                pos = c0.y;
                                if (chopType <= ChopType.PositiveY)
                                {
                                    cuttingPoints.AddCrossing(pos);
                                }
                            }
                            else
                            {
                                cuttingPoints.AddCrossing(pos);
                            }
                        }
                    }
                }
            }

            double[] crossings;
            switch (chopType)
            {
                case ChopType.NegativeX:
                case ChopType.NegativeY:
                    crossings = cuttingPoints.GetAscendingCrossingArray();
                    break;
                case ChopType.PositiveX:
                case ChopType.PositiveY:
                    crossings = cuttingPoints.GetDescendingCrossingArray();
                    break;
                default:
                    crossings = null;
                    break;
            }
            index = 0;
            index1 = crossings.Length;
            if (index < index1)
            {
                double ypos;
                double yneg;
                while (index + 1 < index1)
                {
                    yneg = crossings[index];
                    ypos = crossings[index + 1];
                    int i1 = 0;
                    int i2 = 0;
                    if (chopType >= 0)
                    {
                        if (chopType > ChopType.PositiveX)
                        {
                            if (chopType <= ChopType.PositiveY)
                            {
                                i1 = vertexData.addVertex(chopCoord0.x, yneg);
                                i2 = vertexData.addVertex(chopCoord0.x, ypos);
                            }
                        }
                        else
                        {
                            i1 = vertexData.addVertex(yneg, chopCoord0.y);
                            i2 = vertexData.addVertex(ypos, chopCoord0.y);
                        }
                    }
                    aPolygon.addLine(i1, i2);
                    index += 2;
                    index1 = crossings.Length;
                }
            }
            polygonList.Add(aPolygon);
            CapEdgeConnections capEdgeConnections = addConnections();  // cap => cap-in edge connections.
            capPolygons = defineCapPolygons(capEdgeConnections);
        }

        /// <summary>
        /// Defines the edge connections of all polygon lines of this polygonData, in both directions.
        /// </summary>
        /// <returns>CapEdgeConnections.</returns>
        public CapEdgeConnections addConnections()
        {
            int nPoly, nLine;

            CapEdgeConnections newConnection = new CapEdgeConnections();
            for (nPoly = 0; nPoly < polygonList.Count; nPoly++)
            {
                Polygon aPoly = polygonList[nPoly];
                for (nLine = 0; nLine < aPoly.lineNum(); nLine++)
                {
                    PolygonLine aLine = aPoly.getLine(nLine);
                    int i0 = aLine.StartIndex;
                    int i1 = aLine.EndIndex;
                    if (i0 != i1)
                    {
                        newConnection.addConnection(i0, i1);
                        newConnection.addConnection(i1, i0);
                    }
                }
            }
            return newConnection;
        }

        /// <summary>
        /// Builds the closed cap polygons by following the edge connections.
        /// </summary>
        /// <param name="capEdgeConnections">Edge connections between vertex indices.</param>
        /// <returns>The cap polygon.</returns>
        public CapPolygons defineCapPolygons(CapEdgeConnections capEdgeConnections)
        {
            int index0, index1;
            CapPolygon aPolygon;

            CapPolygons capPolys = new CapPolygons();
            index0 = capEdgeConnections.getNextStartIndex();
            if (index0 != -1)
            {
                do
                {
                    aPolygon = new CapPolygon();
                    aPolygon.indices.Add(index0);
                    index1 = capEdgeConnections.getNextIndex(index0);
                    if (index1 != -1)
                    {
                        do
                        {
                            aPolygon.indices.Add(index1);
                            index1 = capEdgeConnections.getNextIndex(index1);
                        }
                        while (index1 != -1);
                    }
                    aPolygon.indices.Add(index0);
                    capPolys.addPolygon(aPolygon);
                    index0 = capEdgeConnections.getNextStartIndex();
                }
                while (index0 != -1);
            }
            return capPolys; // cap polygon.
        }

        /// <summary>
        /// Calculate the coordinate of the cap-in polygon referred to the cut line of the object.
        /// </summary>
        /// <param name="coord">Corner of the cap.</param>
        /// <returns>The signed value of the line equation at the corner.</returns>
        private double linePosition(Coord2d coord)
        {
            return coord.y * B + coord.x * A + C;
        }
    }
}
