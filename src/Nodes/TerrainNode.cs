/*
 * Pooled search node for terrain grids, plus its exported form. Setup links a TerrainNode and a
 * PathfindingGridNode both ways and marks the grid node open for the given iteration, with
 * distance, cost and step count built on the parent's. Recycle drops the parent and grid
 * references before reuse. ToExternal copies the water-level position, reverse flag and direction
 * into a TerrainNodeExternal.
 */
using SeltaVel.Core.ObjectPooling.Concurrency.ReallySimple;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Grids;

namespace SeltaVel.Pathfinding.Nodes
{
    public class TerrainNodeExternal
    {
        public Vector2i DirectionTravelledToThisNode { get; set; }
        
        public Vector3d UniversalPositionAtWaterLevel { get; set; }

        public bool Reverse { get; set; }

        public TerrainNodeExternal(Vector3d positionAtWaterLevel, bool reverse, Vector2i direction)
        {
            UniversalPositionAtWaterLevel = positionAtWaterLevel;
            Reverse = reverse;
            DirectionTravelledToThisNode = direction;
        }
    }
    
    public class TerrainNode : AbstractNode , IReallySimpleRecycle
    {
        public PathfindingGridNode GridNode { get;  private set; }
        
        public int TotalDistanceSoFar { get; private set; }
        
        public TerrainNode Parent { get; private set; }
        
        public Vector2i DirectionTravelledToThisNode { get; private set; }
        
        public bool Reverse { get; set; }


        /// <summary>
        /// Parent must be non-null. For example, a parent with distance 10, cost 14 and 4 steps,
        /// plus distance 1, cost 3 and H 20, gives distance 11, cost 17, estimate 37 and 5 steps.
        /// </summary>
        public void Setup(PathfindingGridNode gridNode, int distance, int cost, int H, TerrainNode parent, Vector2i direction, int iteration)
        {
            Parent = parent;
            
            TotalDistanceSoFar = Parent.TotalDistanceSoFar  + distance;

            TotalCostSoFar = Parent.TotalCostSoFar + cost;
            Heuristic = H;

            TotalEstimateToComplete = TotalCostSoFar + Heuristic;
            
            DirectionTravelledToThisNode = direction;
            
            GridNode = gridNode;
            GridNode.TerrainNode = this;
            GridNode.SetOpen(iteration);
            
            StepsInChain = parent.StepsInChain + 1;
        }
        
        /// <summary>
        /// Start node, with no distance or cost so far.
        /// </summary>
        public void Setup(PathfindingGridNode gridNode, int H, Vector2i direction, int iteration)
        {
            Parent =null;
            
            TotalDistanceSoFar = 0;

            TotalCostSoFar = 0;

            Heuristic = H;

            TotalEstimateToComplete = Heuristic;
            
            DirectionTravelledToThisNode = direction;
            
            GridNode = gridNode;
            GridNode.TerrainNode = this;
            GridNode.SetOpen(iteration);
            
            StepsInChain = 1;
        }
        
        /// <summary>
        /// Clears only Parent and GridNode. Cost and direction fields keep their values until the
        /// next Setup. Neither Setup touches Reverse or Disallowed.
        /// </summary>
        public void Recycle(bool calledProperly = true)
        {
            Parent = null;
            GridNode = null;
        }

        public bool KeyNode => true;

        public bool Disallowed { get; set; } = false;

        /// <summary>
        /// futureTime is distance divided by speed as a float: 30 at speed 5 gives 6, which is
        /// added to GameTimer's cached time. A speed of 0 gives infinity, or NaN at zero distance,
        /// instead of an exception.
        /// </summary>
        public float ETA(float speed, out float futureTime)
        {
            futureTime = TotalDistanceSoFar / speed;
            return GameTimer.Instance.TimeCache + futureTime;
        }

        public TerrainNodeExternal ToExternal(UniversalFrame frameData)
        {
            return new TerrainNodeExternal(GridNode.UniversalPositionAtWaterLevel(frameData), Reverse, DirectionTravelledToThisNode);
        }
    }
}
