/*
 * A queue of requests with a current one, which is exposed only as a copy.
 */
namespace SeltaVel.Pathfinding.Requests
{
	public interface IPathfindingRequestPool<T>
	{
		void Clear();

		void Add(T newRequest);

		void Finished();

		bool SelectNew();

		T CopyOfCurrent { get; }

		int QueueCountIncCurrent { get; }
	}
}
