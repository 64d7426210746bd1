using System.Collections.Generic;

namespace QuanoNia
{
    /// <summary>
    /// A closed outline of a cap, as vertex indices.
    /// </summary>
    internal class CapPolygon
    {
        /// <summary>
        /// Vertex indices, in order.
        /// </summary>
        public List<int> indices;

        public CapPolygon()
        {
            indices = new List<int>();
        }
    }

    /// <summary>
    /// The closed outlines of a cap.
    /// </summary>
    internal class CapPolygons
    {
        /// <summary>
        /// List of outlines.
        /// </summary>
        public List<CapPolygon> polygonList;

        public CapPolygons()
        {
            polygonList = new List<CapPolygon>();
        }

        /// <summary>
        /// Add an outline to this list.
        /// </summary>
        /// <param name="polygon">The outline.</param>
        public void addPolygon(CapPolygon polygon)
        {
            polygonList.Add(polygon);
        }
    }

    /// <summary>
    /// Connections between vertex indices, each used once when the outlines are walked.
    /// </summary>
    internal class CapEdgeConnections
    {
        /// <summary>
        /// Unused connections from each vertex index.
        /// </summary>
        private Dictionary<int, List<int>> connections;

        public CapEdgeConnections()
        {
            connections = new Dictionary<int, List<int>>();
        }

        /// <summary>
        /// Add a connection from one vertex to another.
        /// </summary>
        /// <param name="from">Index of the first vertex.</param>
        /// <param name="to">Index of the second vertex.</param>
        public void addConnection(int from, int to)
        {
            List<int> toList;
            if (!connections.TryGetValue(from, out toList))
            {
                toList = new List<int>();
                connections.Add(from, toList);
            }
            toList.Add(to);
        }

        /// <summary>
        /// A vertex that still has an unused connection.
        /// </summary>
        /// <returns>Its index, or -1 when there is none.</returns>
        public int getNextStartIndex()
        {
            foreach (KeyValuePair<int, List<int>> connection in connections)
            {
                if (connection.Value.Count > 0)
                {
                    return connection.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Follow one unused connection from a vertex and use it up in both directions.
        /// </summary>
        /// <param name="index">Index of the vertex.</param>
        /// <returns>Index of the connected vertex, or -1 when there is none.</returns>
        public int getNextIndex(int index)
        {
            List<int> toList;
            if (!connections.TryGetValue(index, out toList) || toList.Count == 0)
            {
                return -1;
            }
            int next = toList[0];
            toList.RemoveAt(0);
            connections[next].Remove(index);
            return next;
        }
    }
}
