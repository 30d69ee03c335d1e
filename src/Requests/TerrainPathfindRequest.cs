/*
 * Defines the terrain route request and the coordinate set it carries: one start point A and any
 * number of goal points B, each with a weighting. A CoordSetter from CreateCoordSet collects the
 * Bs and, on Finished, installs its CoordSet as the request's Coords. Until then Coords is null.
 * CalculateNodes resolves the world positions to PathfindingGridNode objects through
 * PathfindingGridManager for the set's frame.
 */
using System.Collections.Generic;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using JetBrains.Annotations;
using UnityEngine;

namespace SeltaVel.Pathfinding.Requests
{
    public class CoordSet
    {
        public CoordSet(UniversalFrame frame, Vector3 worldA)
        {
            OurFrame = frame;
            WorldA = worldA;
        }
        
        public PathfindingGridNode GridA { get; private set; }

        public Vector3 WorldA { get; set; }

        [CanBeNull]
        public UniversalFrame OurFrame { get; }
        public int BCount => WorldBs.Count;


        /// <summary>
        /// WorldBs and BWeightings gain and lose entries only in pairs, so index i in both refers
        /// to the same goal. CalculateNodes fills GridBs in WorldBs order.
        /// </summary>
        public List<PathfindingGridNode> GridBs { get; private set; } = new List<PathfindingGridNode>();

        public List<Vector3> WorldBs { get; private set; } = new List<Vector3>();

        public List<float> BWeightings { get; private set; } = new List<float>();
        
        
        public CoordSet DeepCopy() // This is necessary because using the same reference here as we are in our awaiting list is putting the same item in the grid list twice if we re-pathfind concurrently
        {
            // Copies only world positions and weightings. GridA and GridBs start empty in the
            // copy, so CalculateNodes must run before grid nodes are used.
            var output = new CoordSet(OurFrame, WorldA);

            output.WorldBs.AddRange(WorldBs);
            output.BWeightings.AddRange(BWeightings);
       
            return output;
        }

        /// <summary>
        /// Appends to GridBs without clearing it, so on a fresh copy GridBs[i] matches WorldBs[i].
        /// </summary>
        public void CalculateNodes()
        {
            foreach (var pos in WorldBs)
            {
                GridBs.Add(PathfindingGridManager.Instance.GetData(OurFrame).GetNode(pos));
            }
            GridA = PathfindingGridManager.Instance.GetData(OurFrame).GetNode(WorldA);
        }
    }
    
    public class CoordSetter : ICoordSetter
    {
        private readonly CoordSet _coords;
        private ICoordSettable _settableClass;

        
        public CoordSetter( UniversalFrame frame, Vector3 A, ICoordSettable settable)
        {
            _settableClass = settable;
            _coords = new CoordSet(frame, A);
        }

        public int BCount => _coords.BCount;

        /// <summary>
        /// The request sees nothing until this runs. It then holds this setter's CoordSet object
        /// itself, so later Add or Clear calls on the setter still change it.
        /// </summary>
        public void Finished()
        {
            _settableClass.SetCoord( _coords);
        }
        
        public void ClearBs()
        {
            _coords.WorldBs.Clear();
            _coords.GridBs.Clear();
            _coords.BWeightings.Clear();
        }

        /// <summary>
        /// Replaces all goals with this single one and its weighting. GridBs is also cleared, by
        /// ClearBs.
        /// </summary>
        public void SetOneWorldB(Vector3 b, float heuristicCostFactor)
        {
            ClearBs();
            
            _coords.WorldBs.Add(b);
            _coords.BWeightings.Add(heuristicCostFactor);
        }

        public void AddWorldB(Vector3 b, float heuristicCostFactor)
        {
            _coords.WorldBs.Add(b);
            _coords.BWeightings.Add(heuristicCostFactor);
        }
    }
    
    public class TerrainPathfindRequest : AbstractPathfindingRequest, ICoordSettable
    {
        #region ICoordSetter 

        /// <summary>
        /// Null until a CoordSetter's Finished runs. DeepCopy and CalculateNodes read it without a
        /// null check, so Finished must run first.
        /// </summary>
        public CoordSet Coords { get; private set; } = null;

        void ICoordSettable.SetCoord( CoordSet set)
        {
            Coords = set;
        }
        public ICoordSetter CreateCoordSet( UniversalFrame frame, Vector3 A)
        {
            return new CoordSetter(frame, A, this);
        }

        #endregion
        
        
        public float Speed { get; private set; } = 5;

        public bool BeingProcessed { get; set; }

        [NotNull]
        public NodeManager<SeltaVel.Pathfinding.Nodes.TerrainNodeExternal, TerrainPathfindRequest> NodeManager { get; private set; } = new TerrainNodeManager();
        
        
        public bool AllowUpwind { get; private set; }
        
        public CollisionAvoidType CollisionAvoidSettings { get; private set; } = CollisionAvoidType.GoThrough;
        
        public bool AllowReverse { get; private set; }

        public bool StartInReverse { get; private set; }
        
        public Vector2i InitialDirection { get; private set; }
        
        public int StepSize { get; set; } = 1;
        
        public float DepthRequired { get; private set; }
        public float LandRequired { get; private set; }
        
        public float MaximumHeightToGoToOnLand { get; private set; }
        
        public int NavSolutionPlacementWidth { get; set; } = 3;
        

        public TerrainPathfindRequest(object uniqueObject) : base(uniqueObject) { }


        public NavAgent NavAgent { get; private set; }

        public void SetAgent(NavAgent agent) => NavAgent = agent;

        /// <summary>
        /// dir becomes a grid direction through CalcInitialDirection, and turningCircle becomes
        /// StepSize through PathfindingGridManager. turningCircle itself is not stored.
        /// </summary>
        public void SetKeyParameters(float speed, float depthRequired, float landRequired, float maximumHeightToGoToOnLand, Vector3 dir, bool allowUpwind, float turningCircle, CollisionAvoidType collisionAvoidSettings)
        {
            Speed = speed;
            
            DepthRequired = depthRequired;
            LandRequired = landRequired;
            MaximumHeightToGoToOnLand = maximumHeightToGoToOnLand;
            
            InitialDirection = CalcInitialDirection(dir);

            AllowUpwind = allowUpwind;

            StepSize = PathfindingGridManager.TurningCircleToGridElements(turningCircle);
            CollisionAvoidSettings = collisionAvoidSettings;
        }


        public void SetReversingParameters(bool allowReverse, bool startInReverse)
        {
            AllowReverse = allowReverse;
            // StartInReverse is true only when reversing is allowed: (false, true) stores false
            // for both.
            StartInReverse = allowReverse && startInReverse;
        }

        public override IPathfindingRequest DeepCopy()
        {
            // Shares the node manager and agent with the original, but Coords gets its own copy.
            // Resolving grid nodes on the copy therefore leaves the queued request's lists
            // unchanged.
            var output = new TerrainPathfindRequest(UniqueObject)
            {
                NodeManager = NodeManager,
                BeingProcessed = BeingProcessed,
                AllowUpwind = AllowUpwind,
                StartInReverse = StartInReverse,
                InitialDirection = InitialDirection,
                StepSize = StepSize,
                Speed = Speed,
                NavAgent = NavAgent,
                AllowReverse = AllowReverse,
                DepthRequired = DepthRequired,
                LandRequired = LandRequired,
                MaximumHeightToGoToOnLand = MaximumHeightToGoToOnLand,
                Coords = Coords.DeepCopy(),
                CollisionAvoidSettings = CollisionAvoidSettings,
                NavSolutionPlacementWidth = NavSolutionPlacementWidth
            };

            return output;
        }

        public override void CalculateNodes()
        {
            Coords.CalculateNodes();
        }

        /// <summary>
        /// Flattens dir, normalises it and rounds each axis to -1, 0 or 1, giving one of eight
        /// neighbour steps. For example, (1,5,1) becomes (0.707,0,0.707) and then (1,1). A vertical
        /// or zero dir normalises to zero and gives (0,0).
        /// </summary>
        public static Vector2i CalcInitialDirection(Vector3 dir)
        {
            dir.y = 0;

            dir = dir.normalized;

            return new Vector2i(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(dir.z));
        }
    }
}
