/*
 * Accepts citizen pathfinding requests.
 */
using SeltaVel.Pathfinding.Requests;

namespace SeltaVel.Pathfinding
{
	public interface ICitizenPathfindUser
	{
		void AddRequest(CitizenPathfindingRequest newRequest);
	}
}
