/*
 * Accepts terrain pathfinding requests and exposes a testing call returning a bool.
 */
using SeltaVel.Pathfinding.Requests;

namespace SeltaVel.Pathfinding
{
	public interface ITerrainPathfindUser
	{
		void AddRequest(TerrainPathfindRequest newRequest);
		bool Testing_ReleaseWaitHandleUntilDone();
	}
}
