using System.Collections.Generic;
using Selmevex.Core.Framework;
using Selmevex.Core.Framework.Utility.Math;
namespace QuanoNia
{
  public class SGTessellatorManaged
  {
    private double rotationVecX;
    private double rotationVecY;
    private double rotationVecZ;
    private double theta;
    private double saveZ;

    private void dataMinMax(CapInData capInData, Coord2d min, Coord2d max)
    {
      min.x = double.MaxValue;
      min.y = double.MaxValue;
      max.x = double.MinValue;
      max.y = double.MinValue;
      int polygonIndex = 0;
      for (int polygonCount = capInData.polygons.Count; polygonIndex < polygonCount; ++polygonIndex)
      {
        List<Vector3d> polygon = capInData.polygons[polygonIndex];
        int pointIndex = 0;
        for (int pointCount = polygon.Count; pointIndex < pointCount; ++pointIndex)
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
