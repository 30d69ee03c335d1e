/*
 * Decides whether a citizen's stored route can be reused for a new request, by comparing the new
 * request with the one the route was computed for.
 */
using SeltaVel.Pathfinding.Nodes;
using UnityEngine;

namespace SeltaVel.Pathfinding.Requests.NodeManagers
{
    public class CitizenNodeManager : NodeManager<ConstructableNodeOutput, CitizenPathfindingRequest>
    {
        public override PathValidity IsSolutionStillValid(CitizenPathfindingRequest request)
        {
            if (RequestCalculated == null)
            {
                return PathValidity.PathIncomplete;
            }
            
            if (!PathfindingReachedGoal)
            {
                return PathValidity.Invalid;
            }
            
            if (RequestCalculated.ConstructToFinishOn != request.ConstructToFinishOn)
            {
                return PathValidity.Invalid;
            }
            
            // Compares squared distance, so the finish may drift about 0.67 units. A 0.6 move
            // gives 0.36 and passes; a 0.7 move gives 0.49 and fails.
            if (Vector3.SqrMagnitude(RequestCalculated.FinishLocalPosition - request.FinishLocalPosition) > 0.45f)
            {
                return PathValidity.Invalid;
            }

            // An empty path still passes when start and finish are within 1. Across two constructs
            // the distance is always 100, so an empty list there fails and is logged.
            if (NodeCount == 0 && (request.DistanceBetweenStartAndFinish > 1))
            {
                if (request.DistanceBetweenStartAndFinish > 3)
                {
                    Debug.Log($"Interesting failure case because the goal has been reported as reached and yet we have no nodes. Distance of {request.DistanceBetweenStartAndFinish}");
                }
                
                return PathValidity.Invalid;
            }

            return PathValidity.Valid;
        }
    }
}
