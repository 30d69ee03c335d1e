/*
 * Decides whether, and at what cost, a move between grid cells can be made, from a BlockerInfo
 * snapshot. Each subclass sets Possible, the crouch and flight requirements and a PathfindType
 * from its own choice of BlockerInfo flags. The base Cost method turns those into one integer.
 */
namespace SeltaVel.Pathfinding.Nodes
{
    public abstract class MovementOptions : IMovementOptions
    {
        /// <summary>
        /// Checks run in order, and any failure returns the same fixed 1000: the move is
        /// impossible, it needs a crouch while standing is enforced, or it needs flight while
        /// flying is off. Otherwise the result is AdditionalCost plus the PathfindType's underlying
        /// integer; for example, AdditionalCost 2 with a type valued 1 gives 3.
        /// </summary>
        public int Cost(bool enforceStanding = true, bool allowflying = false)
        {
            if (!Possible)
            {
                return 1000;
            }
            
            if (enforceStanding && RequiresCrouch)
            {
                return 1000;
            }
            
            if (!allowflying && RequiresFlight)
            {
                return 1000;
            }
            
            return AdditionalCost + (int) MovementType;
        }
        

        public int AdditionalCost { get; set; } = 0;
        public bool Possible { get; protected set; }
        public bool RequiresFlight { get; protected set; }
        /// <summary>
        /// These setters store the inverse: setting AllowsNonFlying to false makes RequiresFlight
        /// true.
        /// </summary>
        public bool AllowsNonFlying { get => !RequiresFlight; set => RequiresFlight = !value; }
        public bool RequiresCrouch { get; protected set; }
        public bool AllowsFullHeight { get => !RequiresCrouch;  set => RequiresCrouch = !value; }
        public PathfindType MovementType { get; protected set; }
    }
    
    
    public class MovementOptionsLateral : MovementOptions 
    {
        public MovementOptionsLateral(BlockerInfo info)
        {
            Possible = info.ToLow && info.FromLow;
            AllowsFullHeight = info.ToStandingRoom && info.FromStandingRoom;
            AllowsNonFlying = info.FromFloorIsPresent;
            MovementType = PathfindType.Lateral;
        }
    }


    public class MovementOptionsFall : MovementOptions 
    {
        public MovementOptionsFall(BlockerInfo info)
        {
            // Same clearance checks as the lateral move, but no floor is needed at the start, and
            // the move is costed as PathfindType.Lateral.
            Possible = info.ToLow && info.FromLow;
            AllowsFullHeight = info.ToStandingRoom && info.FromStandingRoom;
            AllowsNonFlying = true;
            MovementType = PathfindType.Lateral;
        }
    }

    public class MovementOptionsDiagonal : MovementOptions
    {
        public MovementOptionsDiagonal(BlockerInfo info)
        {
            Possible = info.ToLow && info.FromLow && info.Blocker1Low && info.Blocker2Low;
            AllowsFullHeight = info.ToStandingRoom && info.FromStandingRoom && info.Blocker1StandingRoom && info.Blocker2StandingRoom;
            AllowsNonFlying = info.FromFloorIsPresent;
            MovementType = PathfindType.Diagonal;
        }
    }

    public class MovementOptionsStepUp : MovementOptions
    {
        public MovementOptionsStepUp(BlockerInfo info) 
        {
            // Needs standing room, not just low clearance, at the start cell. A floor at the start
            // picks StepUp over ClimbUp, while the need for flight depends on the destination
            // floor.
            Possible = info.ToLow && info.FromStandingRoom;
            AllowsFullHeight = info.ToStandingRoom && info.FromStandingRoom;
            AllowsNonFlying = info.ToFloorIsPresent;

            if (info.FromFloorIsPresent)
            {
                MovementType = PathfindType.StepUp;
            }
            else
            {
                MovementType = PathfindType.ClimbUp;
            }
        }
    }
}
