using System.Collections.Generic;

namespace QuanoNia
{
    /// <summary>
    /// Positions where the outlines cross a cut line.
    /// </summary>
    internal class CrossingList
    {
        private List<double> crossings;

        public CrossingList()
        {
            crossings = new List<double>();
        }

        /// <summary>
        /// Add a crossing.
        /// </summary>
        /// <param name="pos">Position of the crossing along the cut line.</param>
        public void AddCrossing(double pos)
        {
            crossings.Add(pos);
        }

        /// <summary>
        /// The crossings in ascending order.
        /// </summary>
        public double[] GetAscendingCrossingArray()
        {
            crossings.Sort();
            return crossings.ToArray();
        }

        /// <summary>
        /// The crossings in descending order.
        /// </summary>
        public double[] GetDescendingCrossingArray()
        {
            double[] descending = GetAscendingCrossingArray();
            System.Array.Reverse(descending);
            return descending;
        }
    }
}
