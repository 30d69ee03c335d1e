namespace SeltaVel.Pathfinding.Internal
{
	/// <summary>
	/// Search outcome: continue, no path, goal reached, or iteration limit hit.
	/// </summary>
	public enum PathfindCompletionStatus
	{
		Continue,
		NoSolution,
		AchievedGoal,
		MaxIterations
	}
}
