using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// A graph node holding a value and its list of edges. Enumerating the node gives its edges;
    /// an edge is stored at most once.
    /// </summary>
    public class GraphNode<T> : IEnumerable<GraphNode<T>>
    {
        /// <summary>
        /// A field, so a struct value can be changed in place through node.Tag.
        /// </summary>
        public T Tag;

        private List<GraphNode<T>> edges = new List<GraphNode<T>>();

        public GraphNode()
        {
        }

        public GraphNode(T tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// A copy of the edges, so the graph may be changed while they are enumerated.
        /// </summary>
        public IEnumerable<GraphNode<T>> Edges
        {
            get { return edges.ToList(); }
        }

        public void Connect(GraphNode<T> node)
        {
            Connect(node, GraphDirections.OneWay);
        }

        /// <summary>
        /// A null node is ignored.
        /// </summary>
        public void Connect(GraphNode<T> node, GraphDirections direction)
        {
            if (node == null)
                return;

            if (!edges.Contains(node))
                edges.Add(node);
            if (direction == GraphDirections.TwoWay && !node.edges.Contains(this))
                node.edges.Add(this);
        }

        public void Disconnect(GraphNode<T> node, GraphDirections direction)
        {
            if (node == null)
                return;

            edges.Remove(node);
            if (direction == GraphDirections.TwoWay)
                node.edges.Remove(this);
        }

        /// <summary>
        /// Tells whether there is an edge from this node to the given one.
        /// </summary>
        public bool Contains(GraphNode<T> node)
        {
            return node != null && edges.Contains(node);
        }

        /// <summary>
        /// Returns a new node whose edges are every node reached within depth steps, each once,
        /// nearest first. The start node itself (depth 0) is left out.
        /// </summary>
        public GraphNode<T> FindRecursive(int depth)
        {
            var result = new GraphNode<T>();
            var seen = new HashSet<GraphNode<T>> { this };
            var level = new List<GraphNode<T>> { this };

            for (int i = 0; i < depth && level.Count > 0; i++)
            {
                var next = new List<GraphNode<T>>();
                foreach (var node in level)
                {
                    foreach (var edge in node.edges)
                    {
                        if (seen.Add(edge))
                        {
                            next.Add(edge);
                            result.edges.Add(edge);
                        }
                    }
                }
                level = next;
            }
            return result;
        }

        public IEnumerator<GraphNode<T>> GetEnumerator()
        {
            return Edges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
