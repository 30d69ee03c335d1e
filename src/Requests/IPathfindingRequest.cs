/*
 * A request that can be deep copied and can calculate its nodes.
 */
namespace SeltaVel.Pathfinding.Requests
{
	public interface IPathfindingRequest
    {
        object UniqueObject { get; }

        IPathfindingRequest DeepCopy();

        void CalculateNodes();
    }
    
}
