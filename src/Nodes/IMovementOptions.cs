/*
 * The result of checking one move: whether it is possible, its cost under standing and flying
 * constraints, and its flight and crouch requirements.
 */
namespace SeltaVel.Pathfinding.Nodes
{
	public interface IMovementOptions
    {
        int Cost(bool enforceStanding = true, bool allowflying = false);

        int AdditionalCost { get; set; }

        bool Possible { get; }

        bool RequiresFlight { get; }
        bool AllowsNonFlying { get; }
        bool RequiresCrouch { get; }
        bool AllowsFullHeight { get; }

        PathfindType MovementType { get; }

    }
}
