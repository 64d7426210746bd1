using System;
using System.Collections.Generic;

namespace QuanoNia
{
    /// <summary>
    /// Triangle corners that lie on cell borders, so that the neighbouring cells can add them to 
    /// their own triangles. A border is keyed by its line's coordinate, shared by cells of any size.
    /// </summary>
    internal class TransitionInfo
    {
        /// <summary>
        /// Heights of the corners on each vertical border line, by the line's x.
        /// </summary>
        private Dictionary<double, List<double>> verticalTransitions;

        /// <summary>
        /// Positions of the corners on each horizontal border line, by the line's y.
        /// </summary>
        private Dictionary<double, List<double>> horizontalTransitions;

        public TransitionInfo()
        {
            verticalTransitions = new Dictionary<double, List<double>>();
            horizontalTransitions = new Dictionary<double, List<double>>();
        }

        /// <summary>
        /// Record a corner on a vertical border.
        /// </summary>
        /// <param name="x">The border line.</param>
        /// <param name="y">Height of the corner.</param>
        public void addVertical(double x, double y)
        {
            addTransition(verticalTransitions, x, y);
        }

        /// <summary>
        /// Record a corner on a horizontal border.
        /// </summary>
        /// <param name="y">The border line.</param>
        /// <param name="x">Position of the corner.</param>
        public void addHorizontal(double y, double x)
        {
            addTransition(horizontalTransitions, y, x);
        }

        /// <summary>
        /// Sort the recorded corners of every line; call it before reading them.
        /// </summary>
        public void sort()
        {
            foreach (List<double> values in verticalTransitions.Values)
            {
                values.Sort();
            }
            foreach (List<double> values in horizontalTransitions.Values)
            {
                values.Sort();
            }
        }

        /// <summary>
        /// Heights recorded on the vertical line x from fromY up to toY, both ends included.
        /// </summary>
        public List<double> getAscendingVerticalTransitions(double x, double fromY, double toY)
        {
            return getTransitions(verticalTransitions, x, fromY, toY);
        }

        /// <summary>
        /// Heights recorded on the vertical line x from fromY down to toY, both ends included.
        /// </summary>
        public List<double> getDescendingVerticalTransitions(double x, double fromY, double toY)
        {
            List<double> transitions = getTransitions(verticalTransitions, x, toY, fromY);
            transitions.Reverse();
            return transitions;
        }

        /// <summary>
        /// Positions recorded on the horizontal line y from fromX up to toX, both ends included.
        /// </summary>
        public List<double> getAscendingHorizontalTransitions(double y, double fromX, double toX)
        {
            return getTransitions(horizontalTransitions, y, fromX, toX);
        }

        /// <summary>
        /// Positions recorded on the horizontal line y from fromX down to toX, both ends included.
        /// </summary>
        public List<double> getDescendingHorizontalTransitions(double y, double fromX, double toX)
        {
            List<double> transitions = getTransitions(horizontalTransitions, y, toX, fromX);
            transitions.Reverse();
            return transitions;
        }

        private static void addTransition(Dictionary<double, List<double>> lines, double line, double value)
        {
            List<double> values;
            if (!lines.TryGetValue(Math.Round(line * 1e12), out values))
            {
                values = new List<double>();
                lines.Add(Math.Round(line * 1e12), values);
            }
            values.Add(value);
        }

        /// <summary>
        /// Sorted values recorded on a line between low and high, both included within 1e-12.
        /// </summary>
        private static List<double> getTransitions(Dictionary<double, List<double>> lines, double line,
            double low, double high)
        {
            List<double> transitions = new List<double>();
            List<double> values;
            if (lines.TryGetValue(Math.Round(line * 1e12), out values))
            {
                int index = values.BinarySearch(low - 1e-12);
                if (index < 0)
                {
                    index = ~index;
                }
                while (index > 0 && values[index - 1] >= low - 1e-12)
                {
                    index--;
                }
                for (; index < values.Count && values[index] <= high + 1e-12; index++)
                {
                    transitions.Add(values[index]);
                }
            }
            return transitions;
        }
    }
}
