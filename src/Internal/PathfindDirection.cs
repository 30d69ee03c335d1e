/*
 * Movement directions: six axis moves, four diagonals and four step-ups. NumberOfOptions comes
 * last, so its value, 14, equals the count of directions.
 */
namespace SeltaVel.Pathfinding.Internal
{
    public enum PathfindDirection
    {
        Right,
        Left,
        Forward,
        Back,
        Down,
        Up,
        ForwardRight,
        ForwardLeft,
        BackRight,
        BackLeft,

        StepUpForward,
        StepUpBack,
        StepUpRight,
        StepUpLeft,

        NumberOfOptions
    }
}
