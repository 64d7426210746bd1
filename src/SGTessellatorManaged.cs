/*
 * Rotates a cap's outlines so that the plane normal points along +Z, runs the Constraint quadtree
 * on the resulting 2D outlines, and rotates the triangles back into the cap's plane. tessellate
 * sets the rotation axis and angle in fields before turn reads them, and records the common Z of
 * the rotated plane.
 */
using System;
using System.Collections.Generic;
using Selmevex.Core.Framework;
using Selmevex.Core.Framework.Utility.Math;
namespace QuanoNia
{
  public class SGTessellatorManaged
  {
    /// <summary>
    /// Unit rotation axis, set by tessellate and read by turn.
    /// </summary>
    private double rotationVecX;
    private double rotationVecY;
    private double rotationVecZ;
    /// <summary>
    /// Angle between the normal and +Z, in the range 0 to π.
    /// </summary>
    private double theta;
    /// <summary>
    /// Z of the last rotated corner; the 2D triangles are put back at this height, which relies on
    /// all corners lying in one plane.
    /// </summary>
    private double saveZ;

    /// <summary>
    /// Tessellates a cap: its outlines are turned into the XY plane, chopped and tessellated there
    /// by a quadtree of Constraint cells, and the triangles are turned back into the cap's plane.
    /// </summary>
    /// <param name="capInData">The cap: a plane normal and closed outlines in that plane.</param>
    /// <returns>Triangles that cover the cap by the even-odd rule, each counter-clockwise seen from the normal.</returns>
    public CapOutData tessellate(CapInData capInData)
    {
      Vector3d normal = capInData.planeNormal;
      double length = Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
      // The axis is normal × (0,0,1) divided by the normal's length, so its length is the sine of
      // the angle to +Z. For example, normal (1,0,0) gives axis (0,-1,0), sine 1 and theta π/2,
      // and turning (1,0,0) by π/2 about that axis yields (0,0,1).
      this.rotationVecX = normal.Y / length;
      this.rotationVecY = -normal.X / length;
      this.rotationVecZ = 0.0;
      double sine = Math.Sqrt(this.rotationVecX * this.rotationVecX + this.rotationVecY * this.rotationVecY);
      this.theta = Math.Atan2(sine, normal.Z / length);
      // For a normal parallel to Z the cross product gives no axis, so X is used instead; theta is
      // then 0, or π for (0,0,-1), which flips Y and Z.
      if (sine < 1E-12)
      {
        this.rotationVecX = 1.0;
        this.rotationVecY = 0.0;
      }
      else
      {
        this.rotationVecX /= sine;
        this.rotationVecY /= sine;
      }
      CapInData turnedCapInData = new CapInData();
      turnedCapInData.planeNormal = new Vector3d(0.0, 0.0, 1.0);
      foreach (List<Vector3d> polygon in capInData.polygons)
      {
        List<Vector3d> turnedPolygon = new List<Vector3d>();
        foreach (Vector3d corner in polygon)
        {
          Vector3d turnedCorner = this.turn(corner, this.theta);
          this.saveZ = turnedCorner.Z;
          turnedPolygon.Add(turnedCorner);
        }
        turnedCapInData.polygons.Add(turnedPolygon);
      }
      // dataMinMax writes into min and max; with no corners they stay at double.MaxValue and
      // double.MinValue.
      Coord2d min = new Coord2d(0.0, 0.0);
      Coord2d max = new Coord2d(0.0, 0.0);
      this.dataMinMax(turnedCapInData, min, max);
      // The root cell is a square sized to the longer extent and anchored at min, e.g. bounds
      // (0,0)-(6,2) give (0,0)-(6,6).
      double side = Math.Max(max.x - min.x, max.y - min.y);
      Constraint constraint = new Constraint(min, new Coord2d(min.x + side, min.y + side));
      CapOutData capOutData = new CapOutData(capInData.planeNormal);
      foreach (Vector3d corner in constraint.getCapOutData(turnedCapInData).triangleCoords)
      {
        // Back to the cap's plane: restore z, then turn by -theta about the same axis.
        capOutData.triangleCoords.Add(this.turn(new Vector3d(corner.X, corner.Y, this.saveZ), -this.theta));
      }
      return capOutData;
    }

    /// <summary>
    /// Turns a point about the axis rotationVecX/Y/Z (Rodrigues' formula).
    /// </summary>
    private Vector3d turn(Vector3d v, double angle)
    {
      double cos = Math.Cos(angle);
      double sin = Math.Sin(angle);
      double kx = this.rotationVecX;
      double ky = this.rotationVecY;
      double kz = this.rotationVecZ;
      // dot holds (k·v)(1 − cos); the terms multiplied by sin are the components of k × v.
      double dot = (kx * v.X + ky * v.Y + kz * v.Z) * (1.0 - cos);
      return new Vector3d(v.X * cos + (ky * v.Z - kz * v.Y) * sin + kx * dot,
        v.Y * cos + (kz * v.X - kx * v.Z) * sin + ky * dot,
        v.Z * cos + (kx * v.Y - ky * v.X) * sin + kz * dot);
    }

    /// <summary>
    /// Axis-aligned bounds of the corners' X and Y; Z is ignored.
    /// </summary>
    private void dataMinMax(CapInData capInData, Coord2d min, Coord2d max)
    {
      min.x = double.MaxValue;
      min.y = double.MaxValue;
      max.x = double.MinValue;
      max.y = double.MinValue;
      for (int polygonIndex = 0; polygonIndex < capInData.polygons.Count; ++polygonIndex)
      {
        List<Vector3d> polygon = capInData.polygons[polygonIndex];
        for (int pointIndex = 0; pointIndex < polygon.Count; ++pointIndex)
        {
          double x = polygon[pointIndex].X;
          double y = polygon[pointIndex].Y;
          if (x < min.x)
            min.x = x;
          if (y < min.y)
            min.y = y;
          if (x > max.x)
            max.x = x;
          if (y > max.y)
            max.y = y;
        }
      }
    }
  }
}
