/*
 * Cost bookkeeping for a search node: cost so far, heuristic, estimated total to complete, and
 * chain length.
 */
using System;

namespace SeltaVel.Pathfinding.Nodes
{
    public interface IPathfindNodeCosts<TCost> where TCost : IComparable<TCost>
    {
        TCost TotalCostSoFar { get; }

        TCost Heuristic { get; }

        TCost TotalEstimateToComplete { get; }

        int StepsInChain { get; }

    }
}
