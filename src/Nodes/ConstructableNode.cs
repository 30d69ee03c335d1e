/*
 * Builds nodes for searching a construct's integer grid and turns them into output records. Each
 * node links to its Parent and adds to its TotalCostSoFar and StepsInChain. GenOutput pairs a
 * node's coordinates and the movement that reached it with a construct. ConstructableNodeOutput
 * converts that pairing back to a world position through the construct's SafeLocalToGlobal.
 */
using SeltaVel.Core.Types;
using SeltaVel.Pathfinding.Requests;
using UnityEngine;

namespace SeltaVel.Pathfinding.Nodes
{
    public class ConstructableNode : AbstractNode
    {
        public int X;
        public int Y;
        public int Z;

        private readonly IMovementOptions _movementDescription;

        public ConstructableNode Parent;

        /// <summary>
        /// The parent must be non-null, since its cost and step count are read. The move cost comes
        /// from Cost() with its defaults: standing enforced, no flying. For example, parent cost
        /// 12, Cost() 3 and H 7.9 give TotalCostSoFar 15, Heuristic 7 after truncation, and
        /// estimate 22.
        /// </summary>
        public ConstructableNode(int X, int Y, int Z, IMovementOptions movementDescription, float H, ConstructableNode parent)
        {
            Parent = parent;
            this._movementDescription = movementDescription;
            this.X = X;
            this.Y = Y;
            this.Z = Z;

            TotalCostSoFar = parent.TotalCostSoFar + _movementDescription.Cost();
            Heuristic = (int)H;
            TotalEstimateToComplete = TotalCostSoFar + Heuristic;
            StepsInChain = parent.StepsInChain + 1;
        }
        
        /// <summary>
        /// Adds the float cost before truncating the sum: parent 12 plus 2.6 gives (int)14.6 = 14.
        /// No movement description is assigned here, so GenOutput passes null for it.
        /// </summary>
        public ConstructableNode(int X, int Y, int Z, float cost, float H, ConstructableNode parent)
        {
            Parent = parent;
            this.X = X;
            this.Y = Y;
            this.Z = Z;

            TotalCostSoFar = (int)(parent.TotalCostSoFar +cost);
            Heuristic = (int)H;
            TotalEstimateToComplete = TotalCostSoFar + Heuristic;
            StepsInChain = parent.StepsInChain + 1;
        }

        
        // init
        public ConstructableNode(int X, int Y, int Z, float H)
        {
            // Start node: no parent or movement, zero cost, an estimate equal to the truncated H,
            // and StepsInChain 1, which the other constructors add one to.
            _movementDescription = null;
            Parent = null;
            this.X = X;
            this.Y = Y;
            this.Z = Z;

            TotalCostSoFar = 0;
            Heuristic = (int)H;
            TotalEstimateToComplete = (int) H;
            StepsInChain = 1;
        }


        public ConstructableNodeOutput GenOutput(IConstructForPathfinding C)
        {
            return new ConstructableNodeOutput(X, Y, Z, _movementDescription, C);
        }
    }
    
    
    public class ConstructableNodeOutput
    {
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }


        public IConstructForPathfinding Construct;
        public IMovementOptions movementDescription;

        public ConstructableNodeOutput(int x, int y, int z, IMovementOptions option, IConstructForPathfinding C)
        {
            X = x;
            Y = y;
            Z = z;

            movementDescription = option;
            Construct = C;
        }

        public Vector3 ToGameWorld()
        {
            return Construct.SafeLocalToGlobal((Vector3)ToVector3());
        }

        public Vector3i ToVector3()
        {
            return new Vector3i(X, Y, Z);
        }
    }
}
