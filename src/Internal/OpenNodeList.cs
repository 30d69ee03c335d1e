/*
 * Keeps open search nodes in a BinaryHeap ordered by PathfindNodeComparer, which ranks nodes by
 * estimated total cost with two tie-breaks. OpenNodeList forwards insert, remove, pop and clear
 * straight to that heap.
 */
using System;
using System.Collections.Generic;
using SeltaVel.Core.Collections;
using SeltaVel.Pathfinding.Nodes;

namespace SeltaVel.Pathfinding.Internal
{
    public class PathfindNodeComparer<T, TCost> : Comparer<T> where T : IPathfindNodeCosts<TCost> where TCost : IComparable<TCost>
    {
        public override int Compare(T x, T y)
        {
            if (x == null || y == null)
            {
                throw new ArgumentNullException();
            }

            // A lower TotalEstimateToComplete ranks lower. On a tie, x and y are swapped, so more
            // StepsInChain ranks lower, and then a higher TotalCostSoFar ranks lower. For example,
            // estimates 10 and 10 with steps 4 and 6 give 6.CompareTo(4) = 1, so the 6-step node
            // ranks lower.
            var ret = x.TotalEstimateToComplete.CompareTo(y.TotalEstimateToComplete);

            if (ret == 0)
            {
                ret = y.StepsInChain.CompareTo(x.StepsInChain);

                if (ret == 0)
                {
                    ret = y.TotalCostSoFar.CompareTo(x.TotalCostSoFar);
                }
            }
            
            return ret;
        }
    }
    
    public class OpenNodeList<T, TCost> : IOpenNodeList<T> where T : IPathfindNodeCosts<TCost> where TCost : IComparable<TCost>
    {
        private BinaryHeap<T> _pq = new BinaryHeap<T>(new PathfindNodeComparer<T, TCost>());

        public int Count => _pq.Count;

        public void Reset() => _pq.Clear();

        public void RemoveNode(T node) => _pq.Remove(node);

        public void AddNewOpenNode(T node) => _pq.Insert(node);
        
        public bool PopBest(out T best) => _pq.Pop(out best);

        [Obsolete("Use AddNewOpenNode instead")]
        public void Begin(T node) => _pq.Insert(node);
    }
}
