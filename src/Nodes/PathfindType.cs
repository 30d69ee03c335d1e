namespace SeltaVel.Pathfinding.Nodes
{
	/// <summary>
	/// Base movement costs. Lateral and Fall share 10, and StepUp and LateralHeuristic share 16.
	/// </summary>
	public enum PathfindType
    {
        Lateral = 10,
        Fall = 10,
        Diagonal = 14,
        StepUp = 16,
        LateralHeuristic = 16,
        VerticalHeuristic = 20,
        ClimbUp = 40
    }
}
