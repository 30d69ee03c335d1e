/*
 * Describes a citizen's route request between local positions on one or two constructs and splits
 * it into per-construct legs. When the start and finish constructs differ, the route is cut at
 * each construct's LocalPortalPosition. Leg 0 runs from the start to the start construct's portal;
 * leg 1 runs from the finish construct's portal to the finish. The original request, its copies
 * and its legs all share one NodeManager instance.
 */
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using UnityEngine;

namespace SeltaVel.Pathfinding.Requests
{
    public class CitizenPathfindingRequest : AbstractPathfindingRequest
    {
        public NodeManager<SeltaVel.Pathfinding.Nodes.ConstructableNodeOutput, CitizenPathfindingRequest> NodeManager { get; set; }

        public NavAgent NavAgent { get; set; }
        
        public IConstructForPathfinding ConstructToStartOn { get; set; }

        public Vector3 StartLocalPosition { get; set; }

        public IConstructForPathfinding ConstructToFinishOn { get; set; }

        public Vector3 FinishLocalPosition { get; set; }


        public CitizenPathfindingRequest(object uniqueObject) : base(uniqueObject)
        {
            // A fresh CitizenNodeManager for each request. DeepCopy and SplitIntoParts pass this
            // same instance on instead of creating new ones.
            NodeManager = new CitizenNodeManager();
        }

        public override IPathfindingRequest DeepCopy()
        {
            // Only the request object is new. The node manager, agent and constructs are the same
            // references, and positions are value copies because Vector3 is a struct.
            var output = new CitizenPathfindingRequest(UniqueObject)
            {
                NodeManager = NodeManager,
                NavAgent = NavAgent,
                FinishLocalPosition = FinishLocalPosition,
                ConstructToStartOn = ConstructToStartOn,
                ConstructToFinishOn = ConstructToFinishOn,
                StartLocalPosition = StartLocalPosition
            };

            return output;
        }


        public override void CalculateNodes()
        {
        }

        public CitizenPathfindingRequestPart SplitIntoParts(int index, out int count)
        {
            // Constructs are compared as references. With two constructs, index 0 gives the first
            // leg and any other index gives the second. With one construct, count is 1 and index
            // is ignored.
            if (ConstructToStartOn != ConstructToFinishOn)
            {
                count = 2;

                if (index == 0)
                {
                    // This leg wipes the existing path. The second leg sets WipePathBeforeAdding
                    // to false, so its nodes can be added after this leg's.
                    return new CitizenPathfindingRequestPart(this)
                    {
                        NodeManager = NodeManager,
                        UniqueObject = UniqueObject,
                        NavAgent = NavAgent,
                        Construct = ConstructToStartOn,
                        StartLocalPosition = StartLocalPosition,
                        FinishLocalPosition = (Vector3)ConstructToStartOn.LocalPortalPosition,
                        WipePathBeforeAdding = true
                    };
                }

                return new CitizenPathfindingRequestPart(this)
                {
                    NodeManager = NodeManager,
                    UniqueObject = UniqueObject,
                    NavAgent = NavAgent,
                    Construct = ConstructToFinishOn,
                    StartLocalPosition = (Vector3)ConstructToFinishOn.LocalPortalPosition,
                    FinishLocalPosition = FinishLocalPosition,
                    WipePathBeforeAdding = false
                };
            }

            count = 1;
            return new CitizenPathfindingRequestPart(this)
            {
                NodeManager = NodeManager,
                UniqueObject = UniqueObject,
                NavAgent = NavAgent,
                FinishLocalPosition = FinishLocalPosition,
                Construct = ConstructToStartOn,
                StartLocalPosition = StartLocalPosition,
                WipePathBeforeAdding = true
            };
        }

        /// <summary>
        /// Across two constructs the result is a fixed 100, whatever the positions. On one
        /// construct it is the straight-line distance between the local positions; for example,
        /// (0,0,0) to (3,4,0) gives 5.
        /// </summary>
        public float DistanceBetweenStartAndFinish
        {
            get
            {
                if (ConstructToStartOn != ConstructToFinishOn)
                {
                    return 100;
                }

                return Vector3.Distance(StartLocalPosition, FinishLocalPosition);
            }
        }
    }
    
    public class CitizenPathfindingRequestPart
    {
        /// <summary>
        /// Link back to the whole request this leg was split from.
        /// </summary>
        public readonly CitizenPathfindingRequest RequestItself;

        public CitizenPathfindingRequestPart(CitizenPathfindingRequest requestItself)
        {
            RequestItself = requestItself;
        }

        public NodeManager<SeltaVel.Pathfinding.Nodes.ConstructableNodeOutput, CitizenPathfindingRequest> NodeManager { get; set; }

        public object UniqueObject { get; set; }

        public NavAgent NavAgent { get; set; }

        public IConstructForPathfinding Construct { get; set; }

        public Vector3 StartLocalPosition { get; set; }

        public Vector3 FinishLocalPosition { get; set; }

        public bool WipePathBeforeAdding { get; set; }
    }
}
