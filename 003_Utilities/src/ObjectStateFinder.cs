using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Tracks candidate bindings between states and objects as a two-way graph, and narrows them
    /// down with each round of observed results.
    /// </summary>
    public class ObjectStateFinder<StateT, ObjT>
    {
        #region Vars.
        /// <summary>
        /// Let you choose whether state is determined by states having the same object bound to them, or states being bound to
        /// the same object
        /// </summary>
        public StateDeterminationType DeterminationType { get; set; }

        /// <summary>
        /// The graph for our states
        /// </summary>
        GraphNode<Node> states;

        /// <summary>
        /// The graph for our state objects
        /// </summary>
        GraphNode<Node> stateObjects;

        /// <summary>
        /// Stores a combined graph of all states and the objects corresponding to them
        /// </summary>
        GraphNode<Node> activatedStates;

        /// <summary>
        /// A list of objects the finder is made to solve
        /// </summary>
        public List<ObjT> Objects { get; private set; }
        #endregion
        #region Node.
        public enum NodeType
        {
            State,
            StateObject
        }

        /// <summary>
        /// Node is a struct, so a Tag taken out of a graph node is a copy, and Determined is
        /// changed through node.Tag.Determined on the graph node itself.
        /// </summary>
        public struct Node
        {
            public NodeType Type;
            public object Tag;

            public bool Determined;

            public override string ToString()
            {
                // This throws if Tag is null.
                return Type.ToString() + ": "+Tag.ToString();
            }
        }
        #endregion
        #region Methods.
        /// <summary>
        /// This constructor sets up the struct, and initializes the vars.
        /// </summary>
        public ObjectStateFinder(List<StateT> usedStates, List<ObjT> usedObjects, StateDeterminationType type)
        {
            Objects = usedObjects;
            DeterminationType = type;

            // First create a grap of all our states, and their connections.
            states = new GraphNode<Node>();
            stateObjects = new GraphNode<Node>();
            activatedStates = new GraphNode<Node>();

            // One local is reused for every node, and all three fields are set again on each pass
            // before it is copied into a new graph node.
            Node dataBit;
            foreach(StateT state in usedStates)
            {
                dataBit.Tag = state;
                dataBit.Type = NodeType.State;
                dataBit.Determined = false;
                states.Connect(new GraphNode<Node>(dataBit));
            }
            foreach(ObjT obj in usedObjects)
            {
                dataBit.Tag = obj;
                dataBit.Type = NodeType.StateObject;
                dataBit.Determined = false;
                stateObjects.Connect(new GraphNode<Node>(dataBit));
            }

            // Begin setting up our states according to rules.
            foreach (GraphNode<Node> stateObjectNode in stateObjects)
            foreach (GraphNode<Node> stateNode in states)
            {
                // At the start every object is a candidate for every state, and the rounds that
                // follow only take edges away or put them back.
                stateObjectNode.Connect(stateNode, GraphDirections.TwoWay);
            }
        }

        /// <summary>
        /// Given a list of activated states, and activated objects, Submit gives feedback on what should be activated after those
        /// states and objects. This is used to update the finder for the next iteration of solving our states. It has to be run
        /// multiple times, to reach a solution.
        /// </summary>
        /// <param name="activeObjects">Used for verifying that an object is actually being done</param>
        /// <param name="activeStates">Used for verifying that a state is actually being done</param>
        public void SubmitResults(List<ObjT> activeObjects, List<StateT> activeStates)
        {
            // Create a way to quickly look up states and objects.
            List<GraphNode<Node>> statesActive = new List<GraphNode<Node>>();
            List<GraphNode<Node>> statesInactive = new List<GraphNode<Node>>();

            List<GraphNode<Node>> objectsActive = new List<GraphNode<Node>>();
            List<GraphNode<Node>> objectsInactive = new List<GraphNode<Node>>();

            foreach (GraphNode<Node> node in states)
            {
                // Contains uses default equality on the tags, so states and objects need to
                // compare by value or keep the same instances across calls.
                if (activeStates.Contains((StateT)node.Tag.Tag))
                    statesActive.Add(node);
                else
                    statesInactive.Add(node);
            }

            foreach (GraphNode<Node> node in stateObjects)
            {
                if (activeObjects.Contains((ObjT)node.Tag.Tag))
                    objectsActive.Add(node);
                else
                    objectsInactive.Add(node);
            }

            // An object seen active cannot belong to a state seen inactive in the same round, and
            // the loop below applies the same rule the other way round.
            foreach (GraphNode<Node> activeObj in objectsActive)
            foreach (GraphNode<Node> inactiveState in statesInactive)
            {
                activeObj.Disconnect(inactiveState, GraphDirections.TwoWay);
            }

            foreach (GraphNode<Node> inactiveObj in objectsInactive)
            foreach (GraphNode<Node> activeState in statesActive)
            {
                // First remove all connections we don't need.
                inactiveObj.Disconnect(activeState, GraphDirections.TwoWay);
            }

            // Here we need to know what should be done next, so we create a specific graph for that state.
            // This will only ask single nodes, but multiple nodes of the same object can be tested before reaching
            // a multi node.
            foreach (StateT activeState in activeStates)
            {
                // If a state is not among the constructed states, GetStateGraphNode returns null
                // and that null is handed to Connect.
                activatedStates.Connect(GetStateGraphNode(activeState), GraphDirections.OneWay);
            }
        }

        public void VerifyObjects(List<ObjT> verifyObjects, List<ObjT> activeObjects, List<StateT> activeStates)
        {
            // Create a way to quickly look up states and objects.
            List<GraphNode<Node>> statesActive = new List<GraphNode<Node>>();
            List<GraphNode<Node>> statesInactive = new List<GraphNode<Node>>();

            List<GraphNode<Node>> objectsActive = new List<GraphNode<Node>>();
            List<GraphNode<Node>> objectsInactive = new List<GraphNode<Node>>();

            List<GraphNode<Node>> objects = new List<GraphNode<Node>>();

            foreach (GraphNode<Node> node in states)
            {
                if (activeStates.Contains((StateT)node.Tag.Tag))
                    statesActive.Add(node);
                else
                    statesInactive.Add(node);
            }

            foreach (GraphNode<Node> node in stateObjects)
            {
                if (activeObjects.Contains((ObjT)node.Tag.Tag))
                    objectsActive.Add(node);
                else
                    objectsInactive.Add(node);

                if (verifyObjects.Contains((ObjT)node.Tag.Tag))
                    objects.Add(node);
            }

            // Verified objects are taken out of the activated set through their current edges
            // before their edges are rebuilt.
            foreach (GraphNode<Node> node in objects)
            {
                foreach (GraphNode<Node> edge in node.Edges)
                {
                    activatedStates.Disconnect(edge, GraphDirections.TwoWay);
                }
                // isActive decides which group of objects receives the new edges, and inactive
                // objects get no new edges in this loop.
                bool isActive = objectsActive.Contains(node);
                List<GraphNode<Node>> graph;

                if (isActive)
                    graph = objectsActive;
                else
                    graph = objectsInactive;

                foreach (GraphNode<Node> objGraph in graph)
                foreach (GraphNode<Node> stateGraph in node.Edges)
                {
                    if (isActive && statesActive.Contains(stateGraph))
                        objGraph.Connect(stateGraph, GraphDirections.TwoWay);
                }
            }
            // In this second pass each verified object is linked back to every state that agrees
            // with its observed activity.
            foreach (GraphNode<Node> verifyNode in objects)
            {
                List<GraphNode<Node>> graph;
                if (objectsActive.Contains(verifyNode))
                    graph = statesActive;
                else
                    graph = statesInactive;
                foreach (GraphNode<Node> stateNode in graph)
                    stateNode.Connect(verifyNode, GraphDirections.TwoWay);
            }
        }

        /// <summary>
        /// While the finder is unsolved, Given a current state of the finder, it suggests which objects are currently active
        /// </summary>
        public List<ObjT> SuggestActiveObjects()
        {
            // First we need to get all the unique objects for each state.
            Dictionary<StateT, List<ObjT>> selectedObjects = GetObjectsForStates();

            // Create a list to avoid conflict.
            List<ObjT> suggest = new List<ObjT>();
            // Each object is handled at most once per call, even when it is a candidate for
            // several states, so one state's choice is not overturned by another.
            List<ObjT> avoidConflict = new List<ObjT>();

            // Begin iterating active objects according to rules.
            foreach (KeyValuePair<StateT, List<ObjT>> kvp in selectedObjects)
            {
                GraphNode<Node> stateGraphNode = GetStateGraphNode(kvp.Key);

                // && binds tighter than ||, so this reads (at most one object and activated) or
                // already determined.
                if (kvp.Value.Count <= 1 &&
                    activatedStates.Contains(stateGraphNode) ||
                    IsDetermined(stateGraphNode)
                )
                {
                    // If a graph node has no objects except the states that are already activated, it is determined
                    // Or if the state is already determined, we can mark it as determined in this pass.
                    // Both cases means that we have all the needed information, so we can tell this node to not care about otherwords
                    // its ordering are 100% fitting, this is used to stop conflict.
                    stateGraphNode.Tag.Determined = true;

                    // Determined is only ever set to true here and only cleared by ResetState.
                    continue;
                }

                // If it passed previous point, we need to add one of the nodes in here.
                // Here we iterate, and add one, skip one, add one, skip one, etc etc.
                // Hoayver if we are conflicting we need to swap it out to be skip one, add one, skip one, add one.
                bool flipFlop = false;
                // Unseen objects alternate between suggest and skip, starting with suggest, so a
                // state with objects A, B, C suggests A and C. An object already handled sets the
                // phase so the next unseen object is the opposite of that earlier choice.
                foreach (ObjT obj in kvp.Value)
                {
                    // check conflicts for each step.
                    if (avoidConflict.Contains(obj))
                    {
                        // can only resolve if we have active one at the moment.
                        if (suggest.Contains(obj))
                        {
                            flipFlop = true;
                        }
                        else
                        {
                            flipFlop = false;
                        }
                    }
                    else
                    {
                        if (!flipFlop)
                        {
                            suggest.Add(obj);
                        }
                        flipFlop = !flipFlop;

                        // All nodes get added to avoid conflict node, as we don't want to touch them again
                        avoidConflict.Add(obj);
                    }
                }
            }

            return suggest;
        }

        /// <summary>
        /// Tells whether all states are determined, which means that we have solved the finder
        /// </summary>
        public bool AllDetermined()
        {
            // With no states at all this returns true.
            return AllDetermined(DeterminationType);
        }

        /// <summary>
        /// Let's you to go checking how close to being solved you are, while in the middle of the process
        /// </summary>
        public bool AllDetermined(StateDeterminationType detType)
        {
            foreach(GraphNode<Node> node in states)
            {
                if (!IsDetermined(node, detType))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Check whether a specific state is determined or not
        /// </summary>
        public bool IsDetermined(StateT state)
        {
            return IsDetermined(state, DeterminationType);
        }

        /// <summary>
        /// Check whether a specific state currently is determined or not
        /// </summary>
        public bool IsDetermined(StateT state, StateDeterminationType detType)
        {
            return IsDetermined(GetStateGraphNode(state), detType);
        }

        /// <summary>
        /// Check whether a specific state currently is determined or not
        /// </summary>
        private bool IsDetermined(GraphNode<Node> state)
        {
            return IsDetermined(state, DeterminationType);
        }

        /// <summary>
        /// Check whether a specific state currently is determined or not
        /// </summary>
        private bool IsDetermined(GraphNode<Node> state, StateDeterminationType detType)
        {
            // Once a state has been marked Determined it stays determined, whatever its edges or
            // the detType asked for.
            if (state.Tag.Determined)
                return true;

            // First if we are an active graph, don't test with inactive nodes, it can't possibly be us.
            if (!activatedStates.Contains(state) && GetObjectsForState(state).Count > 0)
                return false;

            // Counts the nodes reached within two steps. State nodes add to activeObjects and
            // object nodes add to inactiveObjects.
            GraphNode<Node> usedObjects = state.FindRecursive(2);

            int activeObjects = 0;
            int inactiveObjects = 0;
            foreach (GraphNode<Node> node in usedObjects)
            {
                if (node.Tag.Type == NodeType.State)
                    activeObjects++;
                else
                    inactiveObjects++;
            }

            // ContainedObjects needs at least as many state nodes as object nodes. The other mode
            // needs at most one object node.
            if (detType == StateDeterminationType.ContainedObjects)
            {
                if (activeObjects >= inactiveObjects)
                    return true;
                else
                    return false;
            }
            else // We want the state that are furthest away from being the only one with the objects
            {
                if (inactiveObjects <= 1)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Generates a dictionary of states, and their connected objects
        /// The dictionary should be used as an easy route to every unique object connected to a state
        /// </summary>
        public Dictionary<StateT, List<ObjT>> GetObjectsForStates()
        {
            Dictionary<StateT, List<ObjT>> output = new Dictionary<StateT,List<ObjT>>();

            foreach (GraphNode<Node> node in states)
            {
                // The indexer overwrites, so a state listed twice keeps only the objects of its
                // last node.
                output[(StateT)node.Tag.Tag] = GetObjectsForState(node);
            }

            return output;
        }

        public List<ObjT> GetObjectsForState(GraphNode<Node> state)
        {
            List<ObjT> activeObjects = new List<ObjT>();

            // First find all nodes, but skip single nodes (index 0), because we don't want to produce conflict nodes.
            GraphNode<Node>  results = state.FindRecursive((int)NodeType.StateObject);

            foreach (GraphNode<Node> node in results)
            {
                // Just verifying type
                if(node.Tag.Type != NodeType.State)
                    activeObjects.Add((ObjT)node.Tag.Tag);
            }

            return activeObjects;
        }

        /// <summary>
        /// Gets the graphnode for a specific object
        /// </summary>
        private GraphNode<Node> GetObjectGraphNode(ObjT obj)
        {
            // This returns null when nothing matches, and it throws if a stored tag is null.
            return stateObjects.FirstOrDefault(o => ((ObjT)o.Tag.Tag).Equals(obj));
        }

        /// <summary>
        /// Gets the graphnode for a specific state
        /// </summary>
        private GraphNode<Node> GetStateGraphNode(StateT obj)
        {
            return states.FirstOrDefault(o => ((StateT)o.Tag.Tag).Equals(obj));
        }

        /// <summary>
        /// Removes activation from the state, and it's nodes
        /// </summary>
        public void ResetState(StateT state)
        {
            // A state that is not known gives null here, and the calls below then receive or
            // dereference that null.
            GraphNode<Node> node = GetStateGraphNode(state);
            
            // Disconnect the node from the graph
            activatedStates.Disconnect(node, GraphDirections.TwoWay);

            // Then inverse connect the objects
            foreach (GraphNode<Node> o in node.Edges)
            {
                // Objects connect to their normal path
                foreach (GraphNode<Node> s in states)
                {
                    o.Connect(s, GraphDirections.TwoWay);
                }
            }
            // A reset clears Determined on every state and every object, not only on this one, so
            // determination is worked out again from the edges.
            foreach (GraphNode<Node> s in states)
            {
                s.Tag.Determined = false;
            }
            foreach (GraphNode<Node> o in stateObjects)
            {
                o.Tag.Determined = false;
                // Every object is linked back to the reset state, which restores its starting
                // candidates.
                o.Connect(node, GraphDirections.TwoWay);
            }
        }
        #endregion
    }

    /// <summary>
    /// Chooses which rule IsDetermined applies when a state has not yet been marked Determined.
    /// </summary>
    public enum StateDeterminationType
    {
        /// <summary>
        /// This mode finds the state with the most objects in it, long as it increases count
        /// </summary>
        ContainedObjects,
        /// <summary>
        /// This mode finds the state that is the furthest away from conflict as it can be.
        /// </summary>
        DominateObjects
    }
}
