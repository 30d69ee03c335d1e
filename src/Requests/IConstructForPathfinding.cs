/*
 * A construct whose local grid can be searched. It reports movement options per cell and
 * direction, converts local positions to global ones, and exposes a portal cell.
 */
using SeltaVel.Pathfinding.Internal;
using SeltaVel.Pathfinding.Nodes;
using UnityEngine;
using SeltaVel.Core.Types;

namespace SeltaVel.Pathfinding.Requests
{
	public interface IConstructForPathfinding
	{
		IMovementOptions CheckLocation(int x, int y, int z, PathfindDirection dir);


		Vector3 SafeLocalToGlobal(Vector3 p);


		bool Destroyed { get; }

		Vector3i LocalPortalPosition { get; }
	}
}
