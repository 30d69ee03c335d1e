namespace SeltaVel.Pathfinding.Requests.NodeManagers
{
	/// <summary>
	/// State of a path: still incomplete, valid, or invalid.
	/// </summary>
	public enum PathValidity
    {
        PathIncomplete,
        Valid,
        Invalid
    }
}
