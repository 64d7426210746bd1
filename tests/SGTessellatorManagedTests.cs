using System;
using System.Collections.Generic;
using System.Linq;
using Selmevex.Core.Framework.Utility.Math;
using Xunit;

namespace QuanoNia.Tests
{
    public class SGTessellatorManagedTests
    {
        private static readonly Vector3d zAxis = new Vector3d(0.0, 0.0, 1.0);

        /// <summary>
        /// The input is flat x, y pairs with z set to 0; an odd length throws at xy[i + 1].
        /// </summary>
        internal static List<Vector3d> outline(params double[] xy)
        {
            List<Vector3d> corners = new List<Vector3d>();
            for (int i = 0; i < xy.Length; i += 2)
            {
                corners.Add(new Vector3d(xy[i], xy[i + 1], 0.0));
            }
            return corners;
        }

        private static CapOutData tessellate(Vector3d planeNormal, params List<Vector3d>[] polygons)
        {
            CapInData capInData = new CapInData();
            capInData.planeNormal = planeNormal;
            capInData.polygons.AddRange(polygons);
            return new SGTessellatorManaged().tessellate(capInData);
        }

        /// <summary>
        /// Signed area of each triangle, positive when it is counter-clockwise seen from the normal.
        /// </summary>
        private static List<double> areas(CapOutData capOutData, Vector3d normal)
        {
            // Dividing by the length makes the normal's magnitude irrelevant, so (2, 2, 2) works
            // as a normal.
            double length = Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
            List<Vector3d> c = capOutData.triangleCoords;
            List<double> result = new List<double>();
            for (int i = 0; i < c.Count; i += 3)
            {
                double ax = c[i + 1].X - c[i].X, ay = c[i + 1].Y - c[i].Y, az = c[i + 1].Z - c[i].Z;
                double bx = c[i + 2].X - c[i].X, by = c[i + 2].Y - c[i].Y, bz = c[i + 2].Z - c[i].Z;
                // (ab x ac) . n / |n| / 2 is the triangle's area projected on the plane, signed by
                // the side n points to.
                result.Add(((ay * bz - az * by) * normal.X + (az * bx - ax * bz) * normal.Y
                    + (ax * by - ay * bx) * normal.Z) / length / 2.0);
            }
            return result;
        }

        [Fact]
        public void squareWithHoleLeavesTheHoleEmpty()
        {
            CapOutData capOutData = tessellate(zAxis, outline(0, 0, 4, 0, 4, 4, 0, 4), outline(1, 1, 3, 1, 3, 3, 1, 3));

            List<double> triangleAreas = areas(capOutData, zAxis);
            Assert.All(triangleAreas, area => Assert.True(area > 0.0));
            // 16 - 4 = 12.
            Assert.Equal(12.0, triangleAreas.Sum(), 9);
            List<Vector3d> c = capOutData.triangleCoords;
            for (int i = 0; i < c.Count; i += 3)
            {
                double x = (c[i].X + c[i + 1].X + c[i + 2].X) / 3.0;
                double y = (c[i].Y + c[i + 1].Y + c[i + 2].Y) / 3.0;
                // A centroid inside the hole means a triangle covers part of it.
                Assert.False(x > 1.0 && x < 3.0 && y > 1.0 && y < 3.0, "a triangle in the hole");
            }
        }

        [Fact]
        public void cellsOfDifferentDepthsMeetEdgeToEdge()
        {
            const int count = 500;
            List<Vector3d> circle = new List<Vector3d>();
            for (int i = 0; i < count; i++)
            {
                circle.Add(new Vector3d(Math.Cos(2.0 * Math.PI * i / count), Math.Sin(2.0 * Math.PI * i / count), 0.0));
            }

            CapOutData capOutData = tessellate(zAxis, circle);

            // The area of a regular 500-gon in the unit circle is n/2 * sin(2 pi / n), about
            // 3.1415.
            Assert.Equal(count / 2.0 * Math.Sin(2.0 * Math.PI / count), areas(capOutData, zAxis).Sum(), 9);
            List<Vector3d> c = capOutData.triangleCoords;
            // Distinct corners are sorted by X, so the binary search finds those within an edge's
            // X span.
            List<Vector3d> corners = c.GroupBy(p => (p.X, p.Y)).Select(g => g.First()).OrderBy(p => p.X).ToList();
            double[] xs = corners.Select(p => p.X).ToArray();
            for (int i = 0; i < c.Count; i++)
            {
                Vector3d a = c[i];
                // At i % 3 == 2 the edge wraps back to the triangle's first corner.
                Vector3d b = c[i % 3 == 2 ? i - 2 : i + 1];
                double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                // A miss gives the complement of the insertion point, which ~k undoes.
                int k = Array.BinarySearch(xs, Math.Min(a.X, b.X) - 1e-9);
                for (k = k < 0 ? ~k : k; k < xs.Length && xs[k] < Math.Max(a.X, b.X) + 1e-9; k++)
                {
                    Vector3d p = corners[k];
                    double t = ((p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y)) / length / length;
                    double distance = Math.Abs((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X)) / length;
                    // A corner strictly between an edge's ends and within 1e-11 of it means the
                    // neighbours do not share whole edges.
                    Assert.False(t > 1e-9 && t < 1.0 - 1e-9 && distance < 1e-11, "a corner inside another triangle's edge");
                }
            }
        }

        /// <summary>
        /// (0, 0, -1) points down, so areas() measures orientation against -Z.
        /// </summary>
        [Theory]
        [InlineData(2.0, 2.0, 2.0)]
        [InlineData(0.0, 0.0, -1.0)]
        public void tiltedHoledCapKeepsAreaOrientationAndPlane(double nx, double ny, double nz)
        {
            Vector3d normal = new Vector3d(nx, ny, nz);
            double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
            double[] n = { nx / length, ny / length, nz / length };
            // u and v span the plane, u x v = n.
            double[] u = { n[2], 0.0, -n[0] };
            if (Math.Abs(n[1]) > 0.9)
            {
                u = new[] { 0.0, -n[2], n[1] };
            }
            double uLength = Math.Sqrt(u[0] * u[0] + u[1] * u[1] + u[2] * u[2]);
            u = u.Select(value => value / uLength).ToArray();
            double[] v = { n[1] * u[2] - n[2] * u[1], n[2] * u[0] - n[0] * u[2], n[0] * u[1] - n[1] * u[0] };
            // The offset (1, 2, 3) keeps the plane off the origin.
            Func<double[], List<Vector3d>> inPlane = xy => Enumerable.Range(0, xy.Length / 2).Select(i => new Vector3d(
                1.0 + xy[2 * i] * u[0] + xy[2 * i + 1] * v[0],
                2.0 + xy[2 * i] * u[1] + xy[2 * i + 1] * v[1],
                3.0 + xy[2 * i] * u[2] + xy[2 * i + 1] * v[2])).ToList();

            // The outer outline runs counter-clockwise in u, v and the hole clockwise.
            CapOutData capOutData = tessellate(normal, inPlane(new double[] { 0, 0, 4, 0, 4, 4, 0, 4 }),
                inPlane(new double[] { 1, 1, 1, 3, 3, 3, 3, 1 }));

            // The output must hold the very normal instance that was passed in.
            Assert.Same(normal, capOutData.planeNormal);
            List<double> triangleAreas = areas(capOutData, normal);
            Assert.All(triangleAreas, area => Assert.True(area > 0.0));
            Assert.Equal(12.0, triangleAreas.Sum(), 9);
            // Every output corner must lie on the plane through (1, 2, 3) with normal n.
            Assert.All(capOutData.triangleCoords, p => Assert.Equal(0.0, (p.X - 1.0) * n[0] + (p.Y - 2.0) * n[1] + (p.Z - 3.0) * n[2], 9));
        }

        /// <summary>
        /// The first outline is clockwise (area -0.5), yet the sum must be +0.5; the diamond's
        /// diagonals are 4 and 4, giving 8.
        /// </summary>
        [Theory]
        [InlineData(0.5, new double[] { 1, 0, 0, 0, 0, 1 })]
        [InlineData(8.0, new double[] { 2, 0, 4, 2, 2, 4, 0, 2 })]
        public void cornerAtOriginAndCornersOnMidLinesKeepTheFullArea(double area, double[] xy)
        {
            Assert.Equal(area, areas(tessellate(zAxis, outline(xy)), zAxis).Sum(), 9);
        }

        [Fact]
        public void capWithoutOutlinesGivesNoTriangles()
        {
            // Neither no outlines nor single-corner outlines produce triangles.
            Assert.Empty(tessellate(zAxis).triangleCoords);
            Assert.Empty(tessellate(zAxis, outline(1, 1), outline(2, 2)).triangleCoords);
        }
    }
}
