using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Nodes;
using UnityEngine;

namespace SeltaVel.Pathfinding.Requests.NodeManagers
{
    public class TerrainNodeManager : NodeManager<TerrainNodeExternal, TerrainPathfindRequest>
    {
        /// <summary>
        /// Reuse a stored route only if it reached the goal and the request still has the same goals,
        /// none of them moved by more than one grid cell.
        /// </summary>
        public override PathValidity IsSolutionStillValid(TerrainPathfindRequest request)
        {
            if (RequestCalculated == null)
            {
                return PathValidity.PathIncomplete;
            }

            if (!PathfindingReachedGoal)
            {
                return PathValidity.Invalid;
            }

            if (RequestCalculated.Coords.BCount != request.Coords.BCount)
            {
                return PathValidity.Invalid;
            }

            for (int i = 0; i < request.Coords.BCount; i++)
            {
                if (Vector3.Distance(RequestCalculated.Coords.WorldBs[i], request.Coords.WorldBs[i]) > PathfindingFrameData.GridSampleSize)
                {
                    return PathValidity.Invalid;
                }
            }

            return PathValidity.Valid;
        }
    }
}
