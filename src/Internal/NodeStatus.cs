namespace SeltaVel.Pathfinding.Internal
{
	/// <summary>
	/// Marks whether a node is open, closed, or not yet checked.
	/// </summary>
	public enum NodeStatus
	{
		Open,
		Closed,
		Unchecked
	}
}
