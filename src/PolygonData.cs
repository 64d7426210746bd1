using System;
using System.Collections.Generic;
using Selmevex.Core.Framework;
using Selmevex.Core.Framework.Utility.Math;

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
                // Polygons with fewer than two coords are skipped; two coords give a line there
                // and back.
                if (coordList.Count > 1)
                {
                    Polygon aPolygon = new Polygon();
                    int j = coordList[0];
                    UniqueCoord2d p = uData.vertexData.vertexDataList[j];
                    double x = p.x;
                    double y = p.y;
                    // Coordinates are copied into this vertexData, and the lines use the indices
                    // it returns.
                    int i0 = vertexData.addVertex(x, y);
                    int iprev = i0;
                    int i1 = i0;
                    // iprev takes i1 after each line, so each line starts where the last one
                    // ended.
                    for (int n = 1; n < currPolygon.uniquePolygonCoordIndexList.Count; n++, iprev = i1)
                    {
                        int i = coordList[n];
                        UniqueCoord2d currCoord = uData.vertexData.vertexDataList[i];
                        x = currCoord.x;
                        y = currCoord.y;
                        i1 = vertexData.addVertex(x, y);
                        aPolygon.addLine(iprev, i1);
                    }
                    // Closes the outline from the last coord back to the first.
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
            // Coefficients of the cut line through chopCoord0 and chopCoord1. linePosition is zero
            // at both points and positive to the left of the direction from chopCoord0 to
            // chopCoord1. Example: (0,0) to (1,0) gives A = 0, B = 1, C = 0, so the value is just
            // y.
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
                    // Only the part of each edge on or to the right of the cut line is kept; an
                    // edge wholly on the positive side is dropped.
                    if (ypos0 <= 0.0d && ypos1 <= 0.0d)
                    {
                        int m0 = vertexData.addVertex(coord0.x, coord0.y);    // add new old coord.
                        int m1 = vertexData.addVertex(coord1.x, coord1.y);    // add new old coord.
                        aPolygon.addLine(m0, m1);
                    }
                    else if (ypos0 <= 0.0d && ypos1 > 0.0d)
                    {
                        int m0 = vertexData.addVertex(coord0.x, coord0.y);    // add new old coord.
                        int m1 = vertexData.addVertexIntersection(coord0, coord1, A, B, C);  // add new intersection coord.
                        aPolygon.addLine(m0, m1);
                        Coord2d c1 = vertexData.getVertex(m1);
                        // Relies on the declared order of ChopType: values from NegativeX through
                        // PositiveX record the crossing's x, values above PositiveX through
                        // PositiveY record its y, and any other value records nothing.
                        if (chopType >= ChopType.NegativeX)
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
                    else if (ypos0 > 0.0d && ypos1 <= 0.0d)
                    {
                        int m0 = vertexData.addVertexIntersection(coord0, coord1, A, B, C); // add new intersection coord.
                        int m1 = vertexData.addVertex(coord1.x, coord1.y);    // add new old coord.
                        aPolygon.addLine(m0, m1);
                        Coord2d c0 = vertexData.getVertex(m0);
                        if (chopType >= ChopType.NegativeX)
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
                    // Negative types sort the crossings ascending, positive types descending; any
                    // other type gives no crossings and so no closing segments.
                    crossings = cuttingPoints.GetAscendingCrossingArray();
                    break;
                case ChopType.PositiveX:
                case ChopType.PositiveY:
                    crossings = cuttingPoints.GetDescendingCrossingArray();
                    break;
                default:
                    crossings = new double[0];
                    break;
            }
            // Crossings are joined in pairs, first with second and third with fourth, to close the
            // kept part along the cut line; an unpaired last crossing adds no segment. x types
            // keep chopCoord0.y and y types keep chopCoord0.x.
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
                    if (chopType >= ChopType.NegativeX)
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
            // aPolygon is only a set of kept segments, not an ordered chain. The closed outlines
            // are rebuilt from the connections below, which also take in every polygon already in
            // this list.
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
                    // A line whose ends are the same index adds no connection.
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
            // Both getNextStartIndex and getNextIndex return -1 when nothing is left.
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
                    // The start index is appended again, so each cap polygon ends where it began.
                    aPolygon.indices.Add(index0);
                    capPolys.addPolygon(aPolygon);
                    index0 = capEdgeConnections.getNextStartIndex();
                }
                while (index0 != -1);
            }
            return capPolys; // cap polygon.
        }

        /// <summary>
        /// Tessellate the closed outlines of capPolygons. The triangles cover the region that the 
        /// outlines enclose by the even-odd rule (an outline inside another is a hole), are all 
        /// counter-clockwise and have their corners only at the outlines' corners.
        /// </summary>
        /// <returns>The triangles, in the XY plane.</returns>
        public CapOutData tessellate()
        {
            // The +z normal matches the counter-clockwise triangles in the XY plane.
            CapOutData capOutData = new CapOutData(new Vector3d(0.0, 0.0, 1.0));
            // outlineLoops reads capPolygons, which the constructor leaves null; chopPolygonData
            // sets it.
            List<List<int>> loops = outlineLoops();
            int[] depth = new int[loops.Count];
            // depth counts the other loops around loop i; an even depth is an outline, an odd
            // depth a hole.
            for (int i = 0; i < loops.Count; i++)
            {
                for (int j = 0; j < loops.Count; j++)
                {
                    if (j != i && contains(loops[j], loops[i]))
                    {
                        depth[i]++;
                    }
                }
            }
            for (int i = 0; i < loops.Count; i++)
            {
                if (depth[i] % 2 == 0)
                {
                    List<int> ring = oriented(loops[i], true);
                    List<List<int>> holes = new List<List<int>>();
                    for (int j = 0; j < loops.Count; j++)
                    {
                        // Only loops one level deeper and inside this ring are its holes; deeper
                        // loops become rings of their own.
                        if (depth[j] == depth[i] + 1 && contains(ring, loops[j]))
                        {
                            holes.Add(oriented(loops[j], false));
                        }
                    }
                    // Rightmost holes go first, so a hole bridged later, further left, can bridge
                    // to corners of a hole already spliced in.
                    holes.Sort((hole0, hole1) => maxX(hole1).CompareTo(maxX(hole0)));
                    foreach (List<int> hole in holes)
                    {
                        bridgeHole(ring, hole);
                    }
                    clipEars(ring, capOutData);
                }
            }
            return capOutData;
        }

        /// <summary>
        /// The closed loops of the outline edges that the outlines cover an odd number of times, 
        /// once the edges are split at the corners that lie on them. Where several loops meet at a 
        /// corner, each turns to the next edge counter-clockwise, so that they touch but never cross.
        /// </summary>
        /// <returns>The loops, as vertex indices.</returns>
        private List<List<int>> outlineLoops()
        {
            HashSet<int> corners = new HashSet<int>();
            foreach (CapPolygon polygon in capPolygons.polygonList)
            {
                corners.UnionWith(polygon.indices);
            }
            Dictionary<int, List<int>> edges = new Dictionary<int, List<int>>();
            foreach (CapPolygon polygon in capPolygons.polygonList)
            {
                for (int n = 0; n < polygon.indices.Count; n++)
                {
                    int i0 = polygon.indices[n];
                    // Each cap polygon repeats its first index at the end, so the wrap-around edge
                    // has equal ends and toggles nothing.
                    int i1 = polygon.indices[(n + 1) % polygon.indices.Count];
                    Coord2d c0 = vertexData.getVertex(i0);
                    Coord2d c1 = vertexData.getVertex(i1);
                    List<int> onEdge = new List<int>();
                    foreach (int i in corners)
                    {
                        if (i != i0 && i != i1 && onSegment(c0, c1, vertexData.getVertex(i)))
                        {
                            onEdge.Add(i);
                        }
                    }
                    // Corners lying on this edge split it, in order of distance from c0, so edges
                    // meeting at a T-junction break at the same corners and can cancel.
                    onEdge.Sort((j0, j1) => distance(c0, vertexData.getVertex(j0)).CompareTo(distance(c0, vertexData.getVertex(j1))));
                    onEdge.Add(i1);
                    foreach (int i in onEdge)
                    {
                        if (i0 != i)
                        {
                            // Toggling both directions makes an edge shared by two outlines
                            // disappear, leaving the edges covered an odd number of times.
                            toggleEdge(edges, i0, i);
                            toggleEdge(edges, i, i0);
                        }
                        i0 = i;
                    }
                }
            }
            List<List<int>> loops = new List<List<int>>();
            // Only the lists shrink here, never the key set, so enumerating Keys keeps working.
            foreach (int start in edges.Keys)
            {
                while (edges[start].Count > 0)
                {
                    // the first edge stays at start until the loop closes through it.
                    int first = edges[start][0];
                    // Removes only the way back from first, so the walk cannot return to start at
                    // once, while start to first stays for the closing test.
                    edges[first].Remove(start);
                    List<int> loop = new List<int>();
                    loop.Add(start);
                    int previous = start;
                    int current = first;
                    while (true)
                    {
                        int next = nextCounterClockwise(current, previous, edges[current]);
                        if (next == -1)
                        {
                            // At a dead end the loop is added open, as it stands.
                            break;
                        }
                        edges[current].Remove(next);
                        // Reaching start and choosing first again means the loop has closed; start
                        // is already the loop's first entry.
                        if (current == start && next == first)
                        {
                            break;
                        }
                        loop.Add(current);
                        edges[next].Remove(current);
                        previous = current;
                        current = next;
                    }
                    loops.Add(loop);
                }
            }
            return loops;
        }

        /// <summary>
        /// Add a connection to a list of edges, or take it out when it is there already: an edge 
        /// covered twice cancels out.
        /// </summary>
        private static void toggleEdge(Dictionary<int, List<int>> edges, int from, int to)
        {
            List<int> toList;
            if (!edges.TryGetValue(from, out toList))
            {
                toList = new List<int>();
                edges.Add(from, toList);
            }
            if (!toList.Remove(to))
            {
                toList.Add(to);
            }
        }

        /// <summary>
        /// Of the given corners, the first one counter-clockwise from the direction back to the 
        /// previous corner.
        /// </summary>
        /// <returns>Index of the corner, or -1 when there is none.</returns>
        private int nextCounterClockwise(int current, int previous, List<int> candidates)
        {
            Coord2d c = vertexData.getVertex(current);
            Coord2d p = vertexData.getVertex(previous);
            double back = Math.Atan2(p.y - c.y, p.x - c.x);
            int best = -1;
            double bestTurn = double.MaxValue;
            foreach (int candidate in candidates)
            {
                Coord2d w = vertexData.getVertex(candidate);
                // Turns fall in (0, 2π]: going straight back becomes 2π, so the edge just walked
                // is the last choice. Example: arriving along +x, a candidate straight below turns
                // π/2 and one straight above turns 3π/2, so the lower one is taken.
                double turn = Math.Atan2(w.y - c.y, w.x - c.x) - back;
                if (turn <= 0.0)
                {
                    turn += 2.0 * Math.PI;
                }
                if (turn < bestTurn)
                {
                    bestTurn = turn;
                    best = candidate;
                }
            }
            return best;
        }

        /// <summary>
        /// Whether a loop holds the middle of another loop's first edge.
        /// </summary>
        private bool contains(List<int> loop, List<int> other)
        {
            // An edge midpoint is tested rather than a corner, since loops may share corners.
            // other needs at least two entries.
            Coord2d p0 = vertexData.getVertex(other[0]);
            Coord2d p1 = vertexData.getVertex(other[1]);
            double x = (p0.x + p1.x) * 0.5;
            double y = (p0.y + p1.y) * 0.5;
            bool inside = false;
            for (int n = 0, m = loop.Count - 1; n < loop.Count; m = n++)
            {
                Coord2d a = vertexData.getVertex(loop[m]);
                Coord2d b = vertexData.getVertex(loop[n]);
                // The first test makes a.y and b.y differ, so the division is defined; this is an
                // even-odd crossing count along a ray towards +x.
                if ((a.y > y) != (b.y > y) && x < a.x + (y - a.y) * (b.x - a.x) / (b.y - a.y))
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Turn a loop counter-clockwise or clockwise.
        /// </summary>
        private List<int> oriented(List<int> loop, bool counterClockwise)
        {
            double area = 0.0;
            for (int n = 0, m = loop.Count - 1; n < loop.Count; m = n++)
            {
                Coord2d a = vertexData.getVertex(loop[m]);
                Coord2d b = vertexData.getVertex(loop[n]);
                // Shoelace sum, twice the signed area; positive means counter-clockwise. Example:
                // (0,0),(1,0),(1,1),(0,1) sums to 2. A zero sum counts as clockwise.
                area += a.x * b.y - b.x * a.y;
            }
            if (area > 0.0 != counterClockwise)
            {
                // Reverses the caller's list in place and returns the same object.
                loop.Reverse();
            }
            return loop;
        }

        private double maxX(List<int> loop)
        {
            // An empty loop yields double.MinValue.
            double max = double.MinValue;
            foreach (int i in loop)
            {
                max = Math.Max(max, vertexData.getVertex(i).x);
            }
            return max;
        }

        /// <summary>
        /// Join a clockwise hole into a counter-clockwise ring by a bridge from the hole's 
        /// rightmost corner to a corner of the ring that it sees.
        /// </summary>
        private void bridgeHole(List<int> ring, List<int> hole)
        {
            int m = 0;
            // Ties keep the first rightmost corner.
            for (int n = 1; n < hole.Count; n++)
            {
                if (vertexData.getVertex(hole[n]).x > vertexData.getVertex(hole[m]).x)
                {
                    m = n;
                }
            }
            Coord2d pm = vertexData.getVertex(hole[m]);
            // the nearest crossing of the ring with the ray from pm towards +x.
            int bridge = -1;
            double nearest = double.MaxValue;
            for (int k = 0; k < ring.Count; k++)
            {
                int k1 = (k + 1) % ring.Count;
                Coord2d a = vertexData.getVertex(ring[k]);
                Coord2d b = vertexData.getVertex(ring[k1]);
                if ((a.y <= pm.y) != (b.y <= pm.y))
                {
                    double x = a.x + (pm.y - a.y) * (b.x - a.x) / (b.y - a.y);
                    if (x >= pm.x && x < nearest)
                    {
                        nearest = x;
                        // Takes the edge's end that lies on the ray if there is one, otherwise the
                        // end with the larger x.
                        bridge = a.y == pm.y || (b.y != pm.y && a.x > b.x) ? k : k1;
                    }
                }
            }
            if (bridge == -1)
            {
                // When no edge lies to the right, the ring is left unchanged and the hole is not
                // joined.
                return;
            }
            // the corner in the triangle pm, crossing, bridge that is closest to the ray.
            Coord2d crossing = new Coord2d(nearest, pm.y);
            Coord2d candidate = vertexData.getVertex(ring[bridge]);
            double bestTan = double.MaxValue;
            double bestDistance = double.MaxValue;
            for (int k = 0; k < ring.Count; k++)
            {
                Coord2d p = vertexData.getVertex(ring[k]);
                // Among ring corners inside the triangle that can see pm, the smallest angle to
                // the ray wins, and on equal angles the nearest. bridge keeps the first candidate
                // when none qualifies.
                if (p.x > pm.x && inTriangle(pm, crossing, candidate, p) && locallyInside(ring, k, hole[m]))
                {
                    double tan = Math.Abs(p.y - pm.y) / (p.x - pm.x);
                    if (tan < bestTan || (tan == bestTan && distance(pm, p) < bestDistance))
                    {
                        bestTan = tan;
                        bestDistance = distance(pm, p);
                        bridge = k;
                    }
                }
            }
            List<int> splice = new List<int>();
            // The hole is walked from m back to m, then the bridge corner is repeated, giving a
            // zero-width two-way cut. Example: a 4-corner hole inserts 6 indices after
            // ring[bridge].
            for (int n = 0; n <= hole.Count; n++)
            {
                splice.Add(hole[(m + n) % hole.Count]);
            }
            splice.Add(ring[bridge]);
            ring.InsertRange(bridge + 1, splice);
        }

        /// <summary>
        /// Whether a corner lies in the inner angle of a counter-clockwise ring at position k.
        /// </summary>
        private bool locallyInside(List<int> ring, int k, int corner)
        {
            Coord2d a = vertexData.getVertex(ring[(k + ring.Count - 1) % ring.Count]);
            Coord2d v = vertexData.getVertex(ring[k]);
            Coord2d b = vertexData.getVertex(ring[(k + 1) % ring.Count]);
            Coord2d p = vertexData.getVertex(corner);
            // side(a, v, b) >= 0 means a convex corner, where p must lie left of both edges; at a
            // reflex corner, left of either is enough.
            if (side(a, v, b) >= 0.0)
            {
                return side(v, b, p) >= 0.0 && side(a, v, p) >= 0.0;
            }
            return side(v, b, p) >= 0.0 || side(a, v, p) >= 0.0;
        }

        /// <summary>
        /// Cut ears off a counter-clockwise ring until it is used up, and add them as triangles.
        /// </summary>
        private void clipEars(List<int> ring, CapOutData capOutData)
        {
            int i = 0;
            int stalled = 0;
            // stalled counts corners tested since the last cut. After more than a full pass with
            // no ear the loop stops, and the rest of the ring yields no triangles.
            while (ring.Count > 2 && stalled <= ring.Count)
            {
                int n = ring.Count;
                i %= n;
                int prev = ring[(i + n - 1) % n];
                int next = ring[(i + 1) % n];
                if (ring[i] == next || prev == next || isEar(ring, i))
                {
                    // a repeated corner, the tip of a spike of zero width, or an ear.
                    if (ring[i] != next && prev != next)
                    {
                        // prev, corner, next is counter-clockwise, because isEar requires the
                        // corner to lie right of prev to next.
                        foreach (int corner in new int[] { prev, ring[i], next })
                        {
                            Coord2d c = vertexData.getVertex(corner);
                            capOutData.triangleCoords.Add(new Vector3d(c.x, c.y, 0.0));
                        }
                    }
                    ring.RemoveAt(i);
                    // Steps back to the corner before the removed one, so it is tested again with
                    // its new neighbour. Example: n = 5 and i = 0 give 3, the former index 4.
                    i = (i + n - 2) % (n - 1);
                    stalled = 0;
                }
                else
                {
                    i++;
                    stalled++;
                }
            }
        }

        /// <summary>
        /// Whether the corner at position i of a counter-clockwise ring is strictly convex, with no 
        /// other corner in or on its triangle and no edge crossing the diagonal that cuts it off 
        /// (an edge from another visit of a corner that the ring passes twice).
        /// </summary>
        private bool isEar(List<int> ring, int i)
        {
            int n = ring.Count;
            int prev = ring[(i + n - 1) % n];
            int next = ring[(i + 1) % n];
            Coord2d a = vertexData.getVertex(prev);
            Coord2d v = vertexData.getVertex(ring[i]);
            Coord2d b = vertexData.getVertex(next);
            // side returns a distance, so 1e-12 is a length; a corner within it of the diagonal is
            // not an ear.
            if (side(a, b, v) > -1e-12)
            {
                return false;
            }
            for (int k = 0; k < n; k++)
            {
                int corner = ring[k];
                Coord2d c = vertexData.getVertex(corner);
                Coord2d d = vertexData.getVertex(ring[(k + 1) % n]);
                // Corners are skipped by index value, so other visits of prev, the tip or next do
                // not block the ear.
                if ((corner != prev && corner != ring[i] && corner != next && inTriangle(a, v, b, c))
                    || (apart(side(a, b, c), side(a, b, d)) && apart(side(c, d, a), side(c, d, b))))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether p lies in or on the triangle abc (either orientation), within 1e-12.
        /// </summary>
        private static bool inTriangle(Coord2d a, Coord2d b, Coord2d c, Coord2d p)
        {
            double d0 = side(a, b, p);
            double d1 = side(b, c, p);
            double d2 = side(c, a, p);
            // False only when p is clearly left of one edge and clearly right of another. This
            // makes either orientation work and counts points within 1e-12 of an edge as inside.
            return !((d0 < -1e-12 || d1 < -1e-12 || d2 < -1e-12) && (d0 > 1e-12 || d1 > 1e-12 || d2 > 1e-12));
        }

        /// <summary>
        /// Whether two signed distances lie on opposite sides of a line, both farther than 1e-12.
        /// </summary>
        private static bool apart(double d0, double d1)
        {
            return (d0 > 1e-12 && d1 < -1e-12) || (d0 < -1e-12 && d1 > 1e-12);
        }

        /// <summary>
        /// Whether p lies on the segment c0 c1 between its ends, within 1e-12.
        /// </summary>
        private static bool onSegment(Coord2d c0, Coord2d c1, Coord2d p)
        {
            double dx = c1.x - c0.x;
            double dy = c1.y - c0.y;
            // t is the projection scaled by the segment length; requiring 0 < t < length squared
            // leaves out both ends.
            double t = (p.x - c0.x) * dx + (p.y - c0.y) * dy;
            return t > 0.0 && t < dx * dx + dy * dy && Math.Abs(side(c0, c1, p)) < 1e-12;
        }

        /// <summary>
        /// Signed distance of q from the line through o and p, positive on its left.
        /// </summary>
        private static double side(Coord2d o, Coord2d p, Coord2d q)
        {
            double length = distance(o, p);
            // Dividing by the length of op turns the cross product into a distance. Example: o =
            // (0,0), p = (2,0), q = (1,3) gives 3. Coincident o and p give 0.
            return length > 0.0 ? ((p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x)) / length : 0.0;
        }

        private static double distance(Coord2d c0, Coord2d c1)
        {
            return Math.Sqrt((c1.x - c0.x) * (c1.x - c0.x) + (c1.y - c0.y) * (c1.y - c0.y));
        }

        /// <summary>
        /// Calculate the coordinate of the cap-in polygon referred to the cut line of the object.
        /// </summary>
        /// <param name="coord">Corner of the cap.</param>
        /// <returns>The signed value of the line equation at the corner.</returns>
        private double linePosition(Coord2d coord)
        {
            // Must run after chopPolygonData has set A, B and C.
            return coord.y * B + coord.x * A + C;
        }
    }
}
