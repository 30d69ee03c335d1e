/*
 * Base for search nodes: holds the integer costs that the open-list comparer reads, and marks a
 * node open or closed against the static counter CitizenPathfind.PathfindIteration.
 */
using System;

namespace SeltaVel.Pathfinding.Nodes
{
    public abstract class AbstractNode : IPathfindNodeCosts<int>
    {
        public int TotalCostSoFar { get; set; }

        public int Heuristic { get; set; }

        public int TotalEstimateToComplete { get; set; }

        public int StepsInChain { get; set; }


        /// <summary>
        /// Set to the current iteration at construction and lowered by one on close. A node made in
        /// iteration 7 is open while the counter is 7 and holds 6 once closed. If closed, it counts
        /// as previous from counter 8 (6 &lt;= 8-2); if never closed, from counter 9.
        /// </summary>
        private int _openCloseIndex;


        protected AbstractNode()
        {
            _openCloseIndex = CitizenPathfind.PathfindIteration;
        }

        public void CloseNode()
        {
            _openCloseIndex--;
        }

        public bool IsNodeOpen()
        {
            return _openCloseIndex == CitizenPathfind.PathfindIteration;
        }

        public bool BelongsToPreviousIteration()
        {
            return _openCloseIndex <= (CitizenPathfind.PathfindIteration - 2);
        }

        public int CompareTo(object obj)
        {
            var node = obj as AbstractNode;
            var ret = TotalEstimateToComplete.CompareTo(node.TotalEstimateToComplete);
            if (ret == 0)
            {
                ret = -StepsInChain.CompareTo(node.StepsInChain);
            }

            return ret;
        }
    }
}
