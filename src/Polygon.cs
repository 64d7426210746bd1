using System;
using System.Collections.Generic;

namespace QuanoNia 
{
    /// <summary>
    /// This class defines one line of a polygon between two corners.
    /// </summary>
    internal class PolygonLine
    {
        /// <summary>
        /// Index of the first corner.
        /// </summary>
        public int StartIndex;

        /// <summary>
        /// Index of the second corner.
        /// </summary>
        public int EndIndex;

        public PolygonLine(int i0, int i1)
        {
            this.StartIndex = i0;
            this.EndIndex = i1;
        }
    }

    /// <summary>
    /// This class defines a polygon.
    /// </summary>
    internal class Polygon
    {
        /// <summary>
        /// List of lines.
        /// </summary>
        private List<PolygonLine> lineList;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Polygon()
        {
            lineList = new List<PolygonLine>();
        }

        /// <summary>
        /// Add a line to this polygon.
        /// </summary>
        /// <param name="i0">Index of the first corner.</param>
        /// <param name="i1">Index of the second corner.</param>
        public void addLine(int i0, int i1)
        {
            lineList.Add(new PolygonLine(i0, i1));
        }

        /// <summary>
        /// Number of lines that define this polygon.
        /// </summary>
        /// <returns>The number of lines.</returns>
        public int lineNum()
        {
            return lineList.Count;
        }

        /// <summary>
        /// Returns the line with the given index.
        /// </summary>
        /// <param name="lineIndex">Index of the line.</param>
        /// <returns>The line.</returns>
        public PolygonLine getLine(int lineIndex)
        {
            return lineList[lineIndex];
        }
    }
}
