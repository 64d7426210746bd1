/*
 * Tessellates a flat cap that already lies parallel to the XY plane by building a quadtree over a
 * square region. getCapOutData first splits the root recursively: each split clips the parent's
 * polygon into four quadrant pieces and tessellates them, and a piece keeps being split while its
 * triangles include long skinny ones and the depth allows. Leaf border vertices are gathered in
 * one shared TransitionInfo. After it is sorted, every leaf re-triangulates so that its border
 * edges pass through the points other leaves registered on the same lines. Refinement passes then
 * split leaves whose re-triangulated output is still skinny, and finally all leaf triangles are
 * gathered into one CapOutData.
 */
using System;
using System.Collections.Generic;
using Selmevex.Core.Framework;
using Selmevex.Core.Framework.Utility.Math;
namespace QuanoNia
{
  /// <summary>
  /// One square cell of the quadtree; once addConstraint has run on it, a cell is either a leaf
  /// holding its own triangles or has all four children set.
  /// </summary>
  internal class Constraint
  {
    /// <summary>
    /// Set only on cells whose triangles were accepted; the root never gets it, since getCapOutData
    /// always splits the root.
    /// </summary>
    public bool isLeaf;
    /// <summary>
    /// Lower-left and upper-right corners of the cell; children halve both axes.
    /// </summary>
    public Coord2d min;
    public Coord2d max;
    public Constraint constraintBottomLeft;
    public Constraint constraintBottomRight;
    public Constraint constraintTopLeft;
    public Constraint constraintTopRight;
    /// <summary>
    /// The parent's polygon clipped to this cell; addTransitions adds vertices to its vertexData,
    /// and refinement splits a leaf starting from it.
    /// </summary>
    public PolygonData polygonDataLeaf;
    /// <summary>
    /// Tessellation of polygonDataLeaf with non-positive-area triangles removed; only its vertices
    /// feed TransitionInfo.
    /// </summary>
    public CapOutData capOutDataLeaf;
    /// <summary>
    /// capOutDataLeaf rebuilt by addTransitions so border edges include the recorded transition
    /// points; refinement tests this one and appendCapOutData returns it.
    /// </summary>
    public CapOutData capOutDataLeafWithTransitions;
    /// <summary>
    /// Set by a refinement pass when it splits any leaf; being static, it is shared by every
    /// Constraint tree.
    /// </summary>
    private static bool refineAll;

    /// <summary>
    /// Children stay null until addConstraint splits the cell.
    /// </summary>
    public Constraint(Coord2d min, Coord2d max)
    {
      this.isLeaf = false;
      this.capOutDataLeaf = null;
      this.min = min;
      this.max = max;
      this.constraintBottomLeft = null;
      this.constraintBottomRight = null;
      this.constraintTopLeft = null;
      this.constraintTopRight = null;
    }

    /// <summary>
    /// Called on the root cell. Transitions are sorted before each addTransitions call, and every
    /// pass rebuilds all leaves' transition triangles, because leaves split in that pass register
    /// new points on borders they share with other leaves.
    /// </summary>
    public CapOutData getCapOutData(CapInData capInData)
    {
      TransitionInfo transitionInfo = new TransitionInfo();
      PolygonData polygonData = new PolygonData();
      polygonData.addCapInData(capInData);
      // Initial build at depth 1 without refinement, which always splits the root into four
      // quadrants.
      this.addConstraint(polygonData, transitionInfo, 1, false);
      transitionInfo.sort();
      this.addTransitions(transitionInfo);
      // At most 15 refinement passes; the loop ends early after a pass that split no leaf, because
      // refineAll then stays false.
      int passes = 0;
      Constraint.refineAll = true;
      if (Constraint.refineAll)
      {
        while (passes < 15)
        {
          ++passes;
          // Cleared before the walk so that only splits made in this pass set it again.
          Constraint.refineAll = false;
          this.addConstraint(polygonData, transitionInfo, 1, true);
          transitionInfo.sort();
          this.addTransitions(transitionInfo);
          if (!Constraint.refineAll)
            break;
        }
      }
      // The output keeps the input's plane normal and holds the leaves' triangles in quadtree
      // order.
      CapOutData allCapOutData = new CapOutData(capInData.planeNormal);
      this.appendCapOutData(allCapOutData);
      return allCapOutData;
    }

    /// <summary>
    /// With doRefine false it splits this cell into four quadrants, clips polygonData into each,
    /// and tessellates or further splits each child. With doRefine true it only descends to the
    /// leaves and splits those whose transition-aware triangles are still skinny.
    /// </summary>
    private void addConstraint(
      PolygonData polygonData,
      TransitionInfo transitionInfo,
      int depth,
      bool doRefine)
    {
      // True while refinement splits an existing leaf; each new child is then split again at once
      // instead of being tessellated, so one refined leaf ends up as at least sixteen leaves.
      bool splitLeaf = false;
      if (doRefine)
      {
        if (this.isLeaf)
        {
          // A leaf stays as it is when its transition-aware triangles pass the skinny test.
          if (this.noLongSkinnyTriangles(this.capOutDataLeafWithTransitions))
            return;
          splitLeaf = true;
          // Marks that this pass changed the tree, so getCapOutData runs another pass.
          Constraint.refineAll = true;
          this.isLeaf = false;
        }
        else if (depth <= 13)
        {
          // Interior cells pass refinement down only up to depth 13; deeper interior cells are
          // left unchanged. Each child is given its own clipped polygon kept from the split that
          // created it.
          this.constraintBottomLeft.addConstraint(this.constraintBottomLeft.polygonDataLeaf, transitionInfo, depth + 1, doRefine);
          this.constraintBottomRight.addConstraint(this.constraintBottomRight.polygonDataLeaf, transitionInfo, depth + 1, doRefine);
          this.constraintTopLeft.addConstraint(this.constraintTopLeft.polygonDataLeaf, transitionInfo, depth + 1, doRefine);
          this.constraintTopRight.addConstraint(this.constraintTopRight.polygonDataLeaf, transitionInfo, depth + 1, doRefine);
          return;
        }
        else
          return;
      }
      // Quadrants meet at the cell centre, e.g. min (0,0) and max (8,8) give midX = midY = 4 and
      // children (0,0)-(4,4), (4,0)-(8,4), (0,4)-(4,8), (4,4)-(8,8).
      double minX = this.min.x;
      double maxX = this.max.x;
      double minY = this.min.y;
      double maxY = this.max.y;
      double midX = (maxX + minX) * 0.5;
      double midY = (maxY + minY) * 0.5;
      Coord2d bottomLeftMin = new Coord2d(minX, minY);
      Coord2d bottomLeftMax = new Coord2d(midX, midY);
      this.constraintBottomLeft = new Constraint(bottomLeftMin, bottomLeftMax);
      Coord2d bottomLeftCut1 = new Coord2d(bottomLeftMin.x, bottomLeftMax.y);
      Coord2d bottomLeftCut2 = new Coord2d(bottomLeftMax.x, bottomLeftMax.y);
      // Clipping takes two chops: first along the horizontal line y = midY, then along the
      // vertical line x = midX. Each quadrant pairs a different direction of the cut points with a
      // different ChopType to pick its side, so a cut's point order and its ChopType belong
      // together. Bottom-left: the horizontal cut runs from minX right to midX, the vertical one
      // from midY down to minY.
      PolygonData bottomLeftPart = new PolygonData();
      bottomLeftPart.chopPolygonData(polygonData, bottomLeftCut1, bottomLeftCut2, ChopType.chopLeftFromRight, transitionInfo);
      Coord2d bottomLeftCut3 = new Coord2d(bottomLeftMax.x, bottomLeftMax.y);
      Coord2d bottomLeftCut4 = new Coord2d(bottomLeftMax.x, bottomLeftMin.y);
      // The child keeps its clipped polygon even when it is split further, since recursion and
      // refinement read polygonDataLeaf.
      this.constraintBottomLeft.polygonDataLeaf = new PolygonData();
      this.constraintBottomLeft.polygonDataLeaf.chopPolygonData(bottomLeftPart, bottomLeftCut3, bottomLeftCut4, ChopType.chopAboveFromBelow, transitionInfo);
      if (splitLeaf)
      {
        this.constraintBottomLeft.addConstraint(this.constraintBottomLeft.polygonDataLeaf, transitionInfo, depth + 1, false);
      }
      else
      {
        // Tessellate the piece and drop triangles whose signed area is not positive. Below depth
        // 13 a piece with a skinny triangle is split again; otherwise it becomes a leaf even if it
        // is still skinny.
        this.constraintBottomLeft.capOutDataLeaf = this.constraintBottomLeft.polygonDataLeaf.tessellate();
        this.constraintBottomLeft.capOutDataLeaf = this.removeTrianglesWithZeroArea(this.constraintBottomLeft.capOutDataLeaf);
        bool noLongSkinny = this.noLongSkinnyTriangles(this.constraintBottomLeft.capOutDataLeaf);
        if (depth < 13 && !noLongSkinny)
        {
          this.constraintBottomLeft.addConstraint(this.constraintBottomLeft.polygonDataLeaf, transitionInfo, depth + 1, false);
        }
        else
        {
          this.constraintBottomLeft.isLeaf = true;
          // Only leaves register border vertices, and they do so with their own bounds.
          this.addTransitionInfo(this.constraintBottomLeft.capOutDataLeaf, bottomLeftMin.x, bottomLeftMax.x, bottomLeftMin.y, bottomLeftMax.y, transitionInfo);
        }
      }
      // Bottom-right: the horizontal cut runs from midX right to maxX, the vertical one from minY
      // up to midY.
      Coord2d bottomRightMin = new Coord2d(midX, minY);
      Coord2d bottomRightMax = new Coord2d(maxX, midY);
      this.constraintBottomRight = new Constraint(bottomRightMin, bottomRightMax);
      Coord2d bottomRightCut1 = new Coord2d(bottomRightMin.x, bottomRightMax.y);
      Coord2d bottomRightCut2 = new Coord2d(bottomRightMax.x, bottomRightMax.y);
      PolygonData bottomRightPart = new PolygonData();
      bottomRightPart.chopPolygonData(polygonData, bottomRightCut1, bottomRightCut2, ChopType.chopRightFromLeft, transitionInfo);
      Coord2d bottomRightCut3 = new Coord2d(bottomRightMin.x, bottomRightMax.y);
      Coord2d bottomRightCut4 = new Coord2d(bottomRightMin.x, bottomRightMin.y);
      this.constraintBottomRight.polygonDataLeaf = new PolygonData();
      this.constraintBottomRight.polygonDataLeaf.chopPolygonData(bottomRightPart, bottomRightCut4, bottomRightCut3, ChopType.chopAboveFromBelow, transitionInfo);
      if (splitLeaf)
      {
        this.constraintBottomRight.addConstraint(this.constraintBottomRight.polygonDataLeaf, transitionInfo, depth + 1, false);
      }
      else
      {
        this.constraintBottomRight.capOutDataLeaf = this.constraintBottomRight.polygonDataLeaf.tessellate();
        this.constraintBottomRight.capOutDataLeaf = this.removeTrianglesWithZeroArea(this.constraintBottomRight.capOutDataLeaf);
        bool noLongSkinny = this.noLongSkinnyTriangles(this.constraintBottomRight.capOutDataLeaf);
        if (depth < 13 && !noLongSkinny)
        {
          this.constraintBottomRight.addConstraint(this.constraintBottomRight.polygonDataLeaf, transitionInfo, depth + 1, false);
        }
        else
        {
          this.constraintBottomRight.isLeaf = true;
          this.addTransitionInfo(this.constraintBottomRight.capOutDataLeaf, bottomRightMin.x, bottomRightMax.x, bottomRightMin.y, bottomRightMax.y, transitionInfo);
        }
      }
      // Top-left: the horizontal cut runs from midX left to minX, the vertical one from maxY down
      // to midY.
      Coord2d topLeftMin = new Coord2d(minX, midY);
      Coord2d topLeftMax = new Coord2d(midX, maxY);
      this.constraintTopLeft = new Constraint(topLeftMin, topLeftMax);
      Coord2d topLeftCut1 = new Coord2d(topLeftMin.x, topLeftMin.y);
      Coord2d topLeftCut2 = new Coord2d(topLeftMax.x, topLeftMin.y);
      PolygonData topLeftPart = new PolygonData();
      topLeftPart.chopPolygonData(polygonData, topLeftCut2, topLeftCut1, ChopType.chopLeftFromRight, transitionInfo);
      Coord2d topLeftCut3 = new Coord2d(topLeftMax.x, topLeftMax.y);
      Coord2d topLeftCut4 = new Coord2d(topLeftMax.x, topLeftMin.y);
      this.constraintTopLeft.polygonDataLeaf = new PolygonData();
      this.constraintTopLeft.polygonDataLeaf.chopPolygonData(topLeftPart, topLeftCut3, topLeftCut4, ChopType.chopBelowFromAbove, transitionInfo);
      if (splitLeaf)
      {
        this.constraintTopLeft.addConstraint(this.constraintTopLeft.polygonDataLeaf, transitionInfo, depth + 1, false);
      }
      else
      {
        this.constraintTopLeft.capOutDataLeaf = this.constraintTopLeft.polygonDataLeaf.tessellate();
        this.constraintTopLeft.capOutDataLeaf = this.removeTrianglesWithZeroArea(this.constraintTopLeft.capOutDataLeaf);
        bool noLongSkinny = this.noLongSkinnyTriangles(this.constraintTopLeft.capOutDataLeaf);
        if (depth < 13 && !noLongSkinny)
        {
          this.constraintTopLeft.addConstraint(this.constraintTopLeft.polygonDataLeaf, transitionInfo, depth + 1, false);
        }
        else
        {
          this.constraintTopLeft.isLeaf = true;
          this.addTransitionInfo(this.constraintTopLeft.capOutDataLeaf, topLeftMin.x, topLeftMax.x, topLeftMin.y, topLeftMax.y, transitionInfo);
        }
      }
      // Top-right: the horizontal cut runs from maxX left to midX, the vertical one from midY up
      // to maxY.
      Coord2d topRightMin = new Coord2d(midX, midY);
      Coord2d topRightMax = new Coord2d(maxX, maxY);
      this.constraintTopRight = new Constraint(topRightMin, topRightMax);
      Coord2d topRightCut1 = new Coord2d(topRightMin.x, topRightMin.y);
      Coord2d topRightCut2 = new Coord2d(topRightMax.x, topRightMin.y);
      PolygonData topRightPart = new PolygonData();
      topRightPart.chopPolygonData(polygonData, topRightCut2, topRightCut1, ChopType.chopRightFromLeft, transitionInfo);
      Coord2d topRightCut3 = new Coord2d(topRightMin.x, topRightMax.y);
      Coord2d topRightCut4 = new Coord2d(topRightMin.x, topRightMin.y);
      this.constraintTopRight.polygonDataLeaf = new PolygonData();
      this.constraintTopRight.polygonDataLeaf.chopPolygonData(topRightPart, topRightCut4, topRightCut3, ChopType.chopBelowFromAbove, transitionInfo);
      if (splitLeaf)
      {
        this.constraintTopRight.addConstraint(this.constraintTopRight.polygonDataLeaf, transitionInfo, depth + 1, false);
      }
      else
      {
        this.constraintTopRight.capOutDataLeaf = this.constraintTopRight.polygonDataLeaf.tessellate();
        this.constraintTopRight.capOutDataLeaf = this.removeTrianglesWithZeroArea(this.constraintTopRight.capOutDataLeaf);
        bool noLongSkinny = this.noLongSkinnyTriangles(this.constraintTopRight.capOutDataLeaf);
        if (depth < 13 && !noLongSkinny)
        {
          this.constraintTopRight.addConstraint(this.constraintTopRight.polygonDataLeaf, transitionInfo, depth + 1, false);
        }
        else
        {
          this.constraintTopRight.isLeaf = true;
          this.addTransitionInfo(this.constraintTopRight.capOutDataLeaf, topRightMin.x, topRightMax.x, topRightMin.y, topRightMax.y, transitionInfo);
        }
      }
    }

    /// <summary>
    /// Rebuilds capOutDataLeafWithTransitions for every leaf. Each triangle is walked as a closed
    /// loop. Where an edge lies along one side of the cell, the points that the transition query
    /// returns for the span between its ends are inserted in walking order, so triangles of
    /// neighbouring leaves can meet at the same border vertices. getCapOutData sorts transitionInfo
    /// before each call.
    /// </summary>
    private void addTransitions(TransitionInfo transitionInfo)
    {
      if (this.isLeaf)
      {
        this.capOutDataLeafWithTransitions = new CapOutData(this.capOutDataLeaf.planeNormal);
        for (int coordIndex = 0; coordIndex < this.capOutDataLeaf.triangleCoords.Count; coordIndex += 3)
        {
          Vector3d triangleCoord1 = this.capOutDataLeaf.triangleCoords[coordIndex];
          Vector3d triangleCoord2 = this.capOutDataLeaf.triangleCoords[coordIndex + 1];
          Vector3d triangleCoord3 = this.capOutDataLeaf.triangleCoords[coordIndex + 2];
          CapPolygon capPolygon = new CapPolygon();
          // Corners get indices from the leaf's vertexData; the loop is closed by repeating the
          // first index.
          int firstIndex = this.polygonDataLeaf.vertexData.addVertex(triangleCoord1.X, triangleCoord1.Y);
          capPolygon.indices.Add(firstIndex);
          capPolygon.indices.Add(this.polygonDataLeaf.vertexData.addVertex(triangleCoord2.X, triangleCoord2.Y));
          capPolygon.indices.Add(this.polygonDataLeaf.vertexData.addVertex(triangleCoord3.X, triangleCoord3.Y));
          capPolygon.indices.Add(firstIndex);
          List<int> indices = capPolygon.indices;
          CapPolygon outline = new CapPolygon();
          // previous starts at the last index, which is the first corner again, so the first step
          // is a zero-length edge that handles the first corner on its own.
          Coord2d previous = this.polygonDataLeaf.vertexData.getVertex(indices[indices.Count - 1]);
          int previousPoint = this.transitionPoint(previous);
          // Index last appended to outline; an index equal to the one just added is not appended
          // again.
          int lastAdded = -1;
          for (int i = 0; i < indices.Count; ++i)
          {
            Coord2d current = this.polygonDataLeaf.vertexData.getVertex(indices[i]);
            int currentPoint = this.transitionPoint(current);
            // Codes 1, 5 and 7 are the left side and its two corners, so both ends being among
            // them means the edge runs along x = min.x.
            if ((previousPoint == 5 || previousPoint == 7 || previousPoint == 1) && (currentPoint == 5 || currentPoint == 7 || currentPoint == 1))
            {
              double fromY = previous.y;
              double toY = current.y;
              // The query direction follows the edge so points come out in walking order, e.g. an
              // edge from y = 3 to y = 1 uses the descending list.
              List<double> directedTransitions = fromY < toY ? transitionInfo.getAscendingVerticalTransitions(this.min.x, fromY, toY) : transitionInfo.getDescendingVerticalTransitions(this.min.x, fromY, toY);
              for (int j = 0; j < directedTransitions.Count; ++j)
              {
                // In the side branches only the returned points are appended, not current itself.
                int added = this.polygonDataLeaf.vertexData.addVertex(this.min.x, directedTransitions[j]);
                if (added != lastAdded)
                  outline.indices.Add(added);
                lastAdded = added;
              }
            }
            else if ((previousPoint == 6 || previousPoint == 8 || previousPoint == 2) && (currentPoint == 6 || currentPoint == 8 || currentPoint == 2))
            {
              double fromY = previous.y;
              double toY = current.y;
              List<double> directedTransitions = fromY < toY ? transitionInfo.getAscendingVerticalTransitions(this.max.x, fromY, toY) : transitionInfo.getDescendingVerticalTransitions(this.max.x, fromY, toY);
              for (int j = 0; j < directedTransitions.Count; ++j)
              {
                int added = this.polygonDataLeaf.vertexData.addVertex(this.max.x, directedTransitions[j]);
                if (added != lastAdded)
                  outline.indices.Add(added);
                lastAdded = added;
              }
            }
            else if ((previousPoint == 5 || previousPoint == 6 || previousPoint == 3) && (currentPoint == 5 || currentPoint == 6 || currentPoint == 3))
            {
              double fromX = previous.x;
              double toX = current.x;
              List<double> directedTransitions = fromX < toX ? transitionInfo.getAscendingHorizontalTransitions(this.min.y, fromX, toX) : transitionInfo.getDescendingHorizontalTransitions(this.min.y, fromX, toX);
              for (int j = 0; j < directedTransitions.Count; ++j)
              {
                int added = this.polygonDataLeaf.vertexData.addVertex(directedTransitions[j], this.min.y);
                if (added != lastAdded)
                  outline.indices.Add(added);
                lastAdded = added;
              }
            }
            else if ((previousPoint == 7 || previousPoint == 8 || previousPoint == 4) && (currentPoint == 7 || currentPoint == 8 || currentPoint == 4))
            {
              double fromX = previous.x;
              double toX = current.x;
              List<double> directedTransitions;
              if (fromX < toX)
                directedTransitions = transitionInfo.getAscendingHorizontalTransitions(this.max.y, fromX, toX);
              else
                directedTransitions = transitionInfo.getDescendingHorizontalTransitions(this.max.y, fromX, toX);
              for (int j = 0; j < directedTransitions.Count; ++j)
              {
                int added = this.polygonDataLeaf.vertexData.addVertex(directedTransitions[j], this.max.y);
                if (added != lastAdded)
                  outline.indices.Add(added);
                lastAdded = added;
              }
            }
            else
            {
              // The edge is not along one side, so only its end corner is appended.
              int added = this.polygonDataLeaf.vertexData.addVertex(current.x, current.y);
              if (added != lastAdded)
                outline.indices.Add(added);
              lastAdded = added;
            }
            previous = current;
            previousPoint = currentPoint;
          }
          // With four entries the outline is just the closed triangle, so the original triangle is
          // kept unchanged.
          if (outline.indices.Count == 4)
          {
            this.capOutDataLeafWithTransitions.triangleCoords.Add(triangleCoord1);
            this.capOutDataLeafWithTransitions.triangleCoords.Add(triangleCoord2);
            this.capOutDataLeafWithTransitions.triangleCoords.Add(triangleCoord3);
          }
          else
          {
            // Otherwise the outline, now holding extra border points, is fanned from the
            // triangle's centroid: one triangle (centroid, prev, next) per outline edge, starting
            // with the edge from the last entry to the first. Fan triangles get z = 0.
            double centerX = (triangleCoord3.X + (triangleCoord2.X + triangleCoord1.X)) / 3.0;
            double centerY = (triangleCoord3.Y + (triangleCoord2.Y + triangleCoord1.Y)) / 3.0;
            Coord2d lastVertex = this.polygonDataLeaf.vertexData.getVertex(outline.indices[outline.indices.Count - 1]);
            double prevX = lastVertex.x;
            double prevY = lastVertex.y;
            for (int k = 0; k < outline.indices.Count; ++k)
            {
              Coord2d vertex = this.polygonDataLeaf.vertexData.getVertex(outline.indices[k]);
              double nextX = vertex.x;
              double nextY = vertex.y;
              this.capOutDataLeafWithTransitions.triangleCoords.Add(new Vector3d(centerX, centerY, 0.0));
              this.capOutDataLeafWithTransitions.triangleCoords.Add(new Vector3d(prevX, prevY, 0.0));
              this.capOutDataLeafWithTransitions.triangleCoords.Add(new Vector3d(nextX, nextY, 0.0));
              prevX = nextX;
              prevY = nextY;
            }
          }
        }
        // Drops fan triangles without positive area, such as one whose prev and next are the same
        // vertex.
        this.capOutDataLeafWithTransitions = this.removeTrianglesWithZeroArea(this.capOutDataLeafWithTransitions);
      }
      else
      {
        // Interior cell: recurse into all four children.
        this.constraintBottomLeft.addTransitions(transitionInfo);
        this.constraintBottomRight.addTransitions(transitionInfo);
        this.constraintTopLeft.addTransitions(transitionInfo);
        this.constraintTopRight.addTransitions(transitionInfo);
      }
    }

    /// <summary>
    /// Classifies a point against this cell's border with a 1e-12 tolerance: 5, 6, 7 and 8 are the
    /// corners (min.x,min.y), (max.x,min.y), (min.x,max.y) and (max.x,max.y); 1, 2, 3 and 4 are the
    /// left, right, bottom and top sides; 0 is anywhere else. Corners are tested first, so a corner
    /// is never reported as a side.
    /// </summary>
    private int transitionPoint(Coord2d coord)
    {
      double distMinX = Math.Abs(coord.x - this.min.x);
      double distMaxX = Math.Abs(coord.x - this.max.x);
      double distMinY = Math.Abs(coord.y - this.min.y);
      double distMaxY = Math.Abs(coord.y - this.max.y);
      return distMinX < 1E-12 && distMinY < 1E-12 ? 5 : (distMaxX < 1E-12 && distMinY < 1E-12 ? 6 : (distMinX < 1E-12 && distMaxY < 1E-12 ? 7 : (distMaxX < 1E-12 && distMaxY < 1E-12 ? 8 : (distMinX < 1E-12 ? 1 : (distMaxX < 1E-12 ? 2 : (distMinY < 1E-12 ? 3 : (distMaxY < 1E-12 ? 4 : 0)))))));
    }

    /// <summary>
    /// Depth-first collection of every leaf's transition-aware triangles, with children in
    /// bottom-left, bottom-right, top-left, top-right order.
    /// </summary>
    private void appendCapOutData(CapOutData allCapOutData)
    {
      if (this.isLeaf)
      {
        for (int index = 0; index < this.capOutDataLeafWithTransitions.triangleCoords.Count; ++index)
        {
          allCapOutData.triangleCoords.Add(this.capOutDataLeafWithTransitions.triangleCoords[index]);
        }
      }
      else
      {
        this.constraintBottomLeft.appendCapOutData(allCapOutData);
        this.constraintBottomRight.appendCapOutData(allCapOutData);
        this.constraintTopLeft.appendCapOutData(allCapOutData);
        this.constraintTopRight.appendCapOutData(allCapOutData);
      }
    }

    /// <summary>
    /// Returns a new CapOutData that keeps only triangles with strictly positive signed area, so
    /// triangles with negative area are dropped as well as degenerate ones. The input is read in
    /// groups of three.
    /// </summary>
    private CapOutData removeTrianglesWithZeroArea(CapOutData capOutData)
    {
      CapOutData result = new CapOutData(capOutData.planeNormal);
      for (int index = 0; index < capOutData.triangleCoords.Count; index += 3)
      {
        Vector3d triangleCoord1 = capOutData.triangleCoords[index];
        Vector3d triangleCoord2 = capOutData.triangleCoords[index + 1];
        Vector3d triangleCoord3 = capOutData.triangleCoords[index + 2];
        if (Geometry.signedArea(triangleCoord1, triangleCoord2, triangleCoord3) > 0.0)
        {
          result.triangleCoords.Add(triangleCoord1);
          result.triangleCoords.Add(triangleCoord2);
          result.triangleCoords.Add(triangleCoord3);
        }
      }
      return result;
    }

    /// <summary>
    /// Records each triangle vertex that lies within 1e-12 of one of the given sides: vertical
    /// lines are keyed by x and get the vertex's y, horizontal lines are keyed by y and get its x.
    /// A corner vertex is recorded on both a vertical and a horizontal line, and a vertex shared by
    /// several triangles is passed once per triangle.
    /// </summary>
    private void addTransitionInfo(
      CapOutData capOutData,
      double left,
      double right,
      double bottom,
      double top,
      TransitionInfo transitionInfo)
    {
      for (int index = 0; index < capOutData.triangleCoords.Count; ++index)
      {
        Vector3d triangleCoord = capOutData.triangleCoords[index];
        if (Math.Abs(triangleCoord.X - left) < 1E-12)
          transitionInfo.addVertical(left, triangleCoord.Y);
        if (Math.Abs(triangleCoord.X - right) < 1E-12)
          transitionInfo.addVertical(right, triangleCoord.Y);
        if (Math.Abs(triangleCoord.Y - bottom) < 1E-12)
          transitionInfo.addHorizontal(bottom, triangleCoord.X);
        if (Math.Abs(triangleCoord.Y - top) < 1E-12)
          transitionInfo.addHorizontal(top, triangleCoord.X);
      }
    }

    /// <summary>
    /// Returns false at the first triangle whose 2·area / longest² is below 0.005, and true
    /// otherwise, including when there are no triangles. When signedArea gives the triangle's area,
    /// 2·area / longest is the height onto the longest edge, so the ratio is that height over the
    /// longest edge: with a longest edge of 10, a height below 0.05 fails. Negative signed area
    /// also fails.
    /// </summary>
    private bool noLongSkinnyTriangles(CapOutData capOutData)
    {
      for (int index = 0; index < capOutData.triangleCoords.Count; index += 3)
      {
        Vector3d triangleCoord1 = capOutData.triangleCoords[index];
        Vector3d triangleCoord2 = capOutData.triangleCoords[index + 1];
        Vector3d triangleCoord3 = capOutData.triangleCoords[index + 2];
        double area = Geometry.signedArea(triangleCoord1, triangleCoord2, triangleCoord3);
        double edge1X = triangleCoord2.X - triangleCoord1.X;
        double edge1Y = triangleCoord2.Y - triangleCoord1.Y;
        double edge2X = triangleCoord3.X - triangleCoord2.X;
        double edge2Y = triangleCoord3.Y - triangleCoord2.Y;
        double edge3X = triangleCoord1.X - triangleCoord3.X;
        double edge3Y = triangleCoord1.Y - triangleCoord3.Y;
        double edge2Length = Math.Sqrt(edge2Y * edge2Y + edge2X * edge2X);
        double edge3Length = Math.Sqrt(edge3Y * edge3Y + edge3X * edge3X);
        double longestEdge = Math.Sqrt(edge1Y * edge1Y + edge1X * edge1X);
        if (edge2Length > longestEdge)
          longestEdge = edge2Length;
        if (edge3Length > longestEdge)
          longestEdge = edge3Length;
        if (area * 2.0 / longestEdge / longestEdge < 0.005)
          return false;
      }
      return true;
    }
  }
}
