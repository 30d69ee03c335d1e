/*
 * Builds a set of world-space targets, each with a heuristic cost factor, ending with Finished.
 */
using UnityEngine;

namespace SeltaVel.Pathfinding.Requests
{
	public interface ICoordSetter
    {
        void ClearBs();

        void AddWorldB(Vector3 b, float heuristicCostFactor);

        int BCount { get; }

        void Finished();

        void SetOneWorldB(Vector3 b, float heuristicCostFactor);
    }
}
