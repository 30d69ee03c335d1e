/*
 * Stores a computed route as a list whose index 0 is the current node, with look-ahead accessors
 * up to three nodes further on. It also records the request the route was computed for and whether
 * the goal was reached. Subclasses decide in IsSolutionStillValid whether the stored route still
 * fits a new request.
 */
using System.Collections.Generic;
using SeltaVel.Core.Widgets;

namespace SeltaVel.Pathfinding.Requests.NodeManagers
{
    public abstract class NodeManager<TNode, TRequest> where TRequest : IPathfindingRequest
    {
        public TRequest RequestCalculated;

        public abstract PathValidity IsSolutionStillValid(TRequest request);

        public bool PathfindingReachedGoal { get; private set; }

        /// <summary>
        /// Each look-ahead falls back to the one before it when the list is short. With two nodes,
        /// Future and DistantFuture both return NodeList[1]; with none, all four return default.
        /// </summary>
        public TNode Current => HasCurrent ? NodeList[0] : default(TNode);

        public TNode Next => HasNext ? NodeList[1] : Current;

        public TNode Future => HasFuture ? NodeList[2] : Next;

        public TNode DistantFuture => HasDistantFuture ? NodeList[3] : Future;

        public bool HasCurrent => NodeCount >= 1;

        public bool HasNext => NodeCount >= 2;

        public bool HasFuture => NodeCount >= 3;

        public bool HasDistantFuture => NodeCount >= 4;

        public int IterationsRequiredForSolution { get; set; }

        public List<TNode> NodeList { get; } = new List<TNode>();

        public GameTime SolutionFoundTime = new GameTime();

        public void AddNode(TNode node)
        {
            if (node != null)
            {
                NodeList.Add(node);
            }
        }


        public void ClearNodes()
        {
            NodeList.Clear();
        }

        /// <summary>
        /// Reverses the list in place, so the node added last becomes Current.
        /// </summary>
        public void ReverseAndFinalise(TRequest requestCalculated, bool goalReached)
        {
            PathfindingReachedGoal = goalReached;
            NodeList.Reverse();
            RequestCalculated = requestCalculated;

            SolutionFoundTime.Now();
        }

        /// <summary>
        /// Takes the list as already in travel order. With wipeExisting false the list is appended,
        /// so a call with true followed by one with false joins two segments.
        /// </summary>
        public void FinaliseWithAlreadyReversedList(List<TNode> reversedList, bool wipeExisting, TRequest positionCalculatedFor, bool goalReached)
        {
            PathfindingReachedGoal = goalReached;
            
            if (wipeExisting)
            {
                NodeList.Clear();
            }

            NodeList.AddRange(reversedList);
            RequestCalculated = positionCalculatedFor;

            SolutionFoundTime.Now();
        }

        /// <summary>
        /// Removes index 0, the node Current returns, and reports whether the list is now empty.
        /// With two nodes, one is left and the result is false.
        /// </summary>
        public bool RemoveLastNode()
        {
            if (NodeCount >= 1)
            {
                NodeList.RemoveAt(0);
            }

            return NodeCount == 0;
        }

        public int NodeCount => NodeList.Count;
    }
}
