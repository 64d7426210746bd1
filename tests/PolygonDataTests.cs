using System.Collections.Generic;
using System.Linq;
using Selmevex.Core.Framework;
using Xunit;

namespace QuanoNia.Tests
{
    public class PolygonDataTests
    {
        /// <summary>
        /// Tessellates the cell whose closed outlines are the given corner lists.
        /// </summary>
        private static void assertTessellation(double area, params double[][] outlines)
        {
            PolygonData polygonData = new PolygonData();
            polygonData.capPolygons = new CapPolygons();
            foreach (double[] xy in outlines)
            {
                CapPolygon capPolygon = new CapPolygon();
                for (int i = 0; i < xy.Length; i += 2)
                {
                    // Each corner becomes a vertex, and the outline keeps only the index that
                    // addVertex returns.
                    capPolygon.indices.Add(polygonData.vertexData.addVertex(xy[i], xy[i + 1]));
                }
                polygonData.capPolygons.addPolygon(capPolygon);
            }

            CapOutData capOutData = polygonData.tessellate();

            // Every output corner must be an input corner; Contains uses Coord2d.Equals, which
            // accepts a difference below 1e-12.
            List<Coord2d> corners = outlines.SelectMany(xy => Enumerable.Range(0, xy.Length / 2).Select(i => new Coord2d(xy[2 * i], xy[2 * i + 1]))).ToList();
            Assert.All(capOutData.triangleCoords, p => Assert.Contains(new Coord2d(p.X, p.Y), corners));
            List<double> areas = new List<double>();
            for (int i = 0; i < capOutData.triangleCoords.Count; i += 3)
            {
                areas.Add(Geometry.signedArea(capOutData.triangleCoords[i], capOutData.triangleCoords[i + 1], capOutData.triangleCoords[i + 2]));
            }
            // Each triangle must be counter-clockwise and not flat, even where an input outline is
            // clockwise.
            Assert.All(areas, a => Assert.True(a > 0.0));
            Assert.Equal(area, areas.Sum(), 9);
        }

        /// <summary>
        /// Expected areas: 16 - 4 + 1 = 13; 16 - 1 = 15; 1 + 1 = 2; 12.5 + 2 = 14.5; 100 - 3 - 1 =
        /// 96; 100 - 1 - 1 = 98.
        /// </summary>
        [Fact]
        public void tessellateFillsByTheEvenOddRule()
        {
            // a clockwise outer outline ending with its first corner twice, a counter-clockwise hole,
            // an island in the hole and an outline of zero area.
            assertTessellation(13.0, new double[] { 0, 0, 0, 4, 4, 4, 4, 0, 0, 0, 0, 0 },
                new double[] { 1, 1, 3, 1, 3, 3, 1, 3 }, new double[] { 1.5, 1.5, 1.5, 2.5, 2.5, 2.5, 2.5, 1.5 },
                new double[] { 5, 5, 6, 5, 5, 5 });
            // a hole in the outer outline's corner, with two edges along the outer ones: the notch is empty.
            assertTessellation(15.0, new double[] { 0, 0, 4, 0, 4, 4, 0, 4 }, new double[] { 3, 3, 4, 3, 4, 4, 3, 4 });
            // two triangles that touch at a corner, walked as one outline that crosses itself there.
            assertTessellation(2.0, new double[] { 0, 0, 1, 1, 2, 2, 0, 2, 1, 1, 2, 0 });
            // two triangles that touch at a corner on the other's edge, as one outline.
            assertTessellation(14.5, new double[] { 0, 0, 2, 2, 5, 5, 9, 4, 9, 5, 0, 5 });
            // a hole to the left of a notch that hides the outer corner its ray meets first.
            assertTessellation(96.0, new double[] { 0, 0, 10, 0, 10, 10, 6, 10, 6, 7, 5, 7, 5, 10, 0, 10 },
                new double[] { 1, 4, 2, 5, 1, 6 });
            // two holes whose bridges end at the same outer corner.
            assertTessellation(98.0, new double[] { 0, 0, 10, 0, 10, 10, 0, 10 }, new double[] { 8, 1, 9, 2, 8, 3 },
                new double[] { 6, 7, 7, 8, 6, 9 });
        }

        [Fact]
        public void chopWithoutADirectionKeepsTheLinesBelowTheCutAndAddsNoCutLine()
        {
            CapInData capInData = new CapInData();
            capInData.polygons.Add(SGTessellatorManagedTests.outline(0, 0, 2, 0, 2, 2, 0, 2));
            PolygonData polygonData = new PolygonData();
            polygonData.addCapInData(capInData);

            PolygonData part = new PolygonData();
            // The cut runs along y = 1 across the 2 by 2 square.
            part.chopPolygonData(polygonData, new Coord2d(0, 1), new Coord2d(2, 1), (ChopType)4, null);

            Polygon polygon = part.getPolygon(0);
            List<(double, double)> lineYs = Enumerable.Range(0, polygon.lineNum()).Select(polygon.getLine).Select(line =>
                (part.vertexData.getVertex(line.StartIndex).y, part.vertexData.getVertex(line.EndIndex).y)).ToList();
            // A line running down from the cut at y = 1 to y = 0 must remain.
            Assert.Contains((1.0, 0.0), lineYs);
            // No line may reach above the cut, and none may run along it at y = 1.
            Assert.All(lineYs, ys => Assert.True(ys.Item1 <= 1.0 && ys.Item2 <= 1.0 && ys != (1.0, 1.0)));
            Assert.NotNull(part.capPolygons);
        }

        [Fact]
        public void uniquePolygonDataSkipsARepeatedCorner()
        {
            CapInData capInData = new CapInData();
            capInData.polygons.Add(SGTessellatorManagedTests.outline(1, 0, 0, 0, 0, 0, 0, 1));

            UniquePolygonData uniquePolygonData = new UniquePolygonData(capInData);

            // The second (0,0) is dropped, so the three distinct corners get 0, 1 and 2, and the
            // list closes by repeating 0.
            Assert.Equal(new List<int> { 0, 1, 2, 0 }, uniquePolygonData.polygonList[0].uniquePolygonCoordIndexList);
        }

        [Fact]
        public void transitionsOnALineIncludeBothEndsInTheOrderAsked()
        {
            TransitionInfo transitionInfo = new TransitionInfo();
            transitionInfo.addVertical(2.0, 3.0);
            // This is 1e-13 off 2.0, yet the expected lists include its 1.0, so matching the line
            // allows that much.
            transitionInfo.addVertical(2.0 + 1e-13, 1.0);
            transitionInfo.addVertical(2.0, 2.0);
            // 4.0 lies outside the range asked, so it must not appear.
            transitionInfo.addVertical(2.0, 4.0);
            // This is on another line, so 2.5 must not appear.
            transitionInfo.addVertical(5.0, 2.5);
            transitionInfo.sort();

            // Both ends, 1.0 and 3.0, are included.
            Assert.Equal(new List<double> { 1.0, 2.0, 3.0 }, transitionInfo.getAscendingVerticalTransitions(2.0, 1.0, 3.0));
            Assert.Equal(new List<double> { 3.0, 2.0, 1.0 }, transitionInfo.getDescendingVerticalTransitions(2.0, 3.0, 1.0));
        }
    }
}
