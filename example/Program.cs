/*
 * Builds a 4 by 4 square with a 2 by 2 hole in a tilted plane and tessellates it. It then checks
 * that the triangle areas add to 12 and that every corner lies in the plane.
 */
using System;
using System.Collections.Generic;
using QuanoNia;
using Selmevex.Core.Framework.Utility.Math;

// A 4 x 4 square with a 2 x 2 square hole, in the plane through (1, 2, 3) with normal (1, 1, 1).
double s = Math.Sqrt(1.0 / 2.0), t = Math.Sqrt(1.0 / 6.0);
// u and v are unit length and perpendicular to each other and to (1, 1, 1), so At(a, b) places the
// point a, b in the plane through (1, 2, 3).
Vector3d u = new Vector3d(s, -s, 0.0), v = new Vector3d(t, t, -2.0 * t);
Vector3d At(double a, double b) => new Vector3d(1.0 + a * u.X + b * v.X, 2.0 + a * u.Y + b * v.Y, 3.0 + a * u.Z + b * v.Z);

CapInData capInData = new CapInData();
capInData.planeNormal = new Vector3d(1.0, 1.0, 1.0);
capInData.polygons.Add(new List<Vector3d> { At(0, 0), At(4, 0), At(4, 4), At(0, 4) });
capInData.polygons.Add(new List<Vector3d> { At(1, 1), At(1, 3), At(3, 3), At(3, 1) });

CapOutData capOutData = new SGTessellatorManaged().tessellate(capInData);

double area = 0.0;
List<Vector3d> c = capOutData.triangleCoords;
for (int i = 0; i < c.Count; i += 3)
{
    double ax = c[i + 1].X - c[i].X, ay = c[i + 1].Y - c[i].Y, az = c[i + 1].Z - c[i].Z;
    double bx = c[i + 2].X - c[i].X, by = c[i + 2].Y - c[i].Y, bz = c[i + 2].Z - c[i].Z;
    // Cross product of two edges; half its length is the triangle's area.
    double nx = ay * bz - az * by, ny = az * bx - ax * bz, nz = ax * by - ay * bx;
    area += Math.Sqrt(nx * nx + ny * ny + nz * nz) / 2.0;
}
double offPlane = 0.0;
foreach (Vector3d p in c)
{
    // The distance from the plane is the dot product with (1, 1, 1) divided by its length √3.
    offPlane = Math.Max(offPlane, Math.Abs((p.X - 1.0) + (p.Y - 2.0) + (p.Z - 3.0)) / Math.Sqrt(3.0));
}
Console.WriteLine($"triangles: {c.Count / 3}");
Console.WriteLine($"total area: {area:F6} (square 16 less hole 4 = 12)");
Console.WriteLine($"largest distance of a corner from the plane: {offPlane:E1}");
// Min keeps the loop inside the list when there are fewer than six corners.
for (int i = 0; i < Math.Min(6, c.Count); i++)
{
    Console.WriteLine($"corner {i}: ({c[i].X:F4}, {c[i].Y:F4}, {c[i].Z:F4})");
}
