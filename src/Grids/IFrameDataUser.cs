/*
 * A per-frame grid of pathfinding nodes. It looks up nodes by world or grid coordinates, records
 * agent solutions over areas, and scores interference from other agents at a node.
 */
using System.Collections.Generic;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Core.Types;
using SeltaVel.Core.Id;
using UnityEngine;

namespace SeltaVel.Pathfinding.Grids
{
	public interface IFrameDataUser
	{
		PathfindingGridNode GetNode(Vector3 worldPosition);
		PathfindingGridNode GetNode(int x, int y);
		void SetNavSolutionForInert(Vector3 worldPosition, NavSolution solution, float x, float z, float eta);
		void Reset();
		void SetNavSolution(HashSet<int> hashingSet, int x, int y, NavSolution solution, int w, int h, float eta);
		/// <summary>
		/// Adds a step size to the ETA, identifier, team and direction inputs that
		/// NavSolutionReferences uses.
		/// </summary>
		int DetermineNavInterference(PathfindingGridNode gridNode, float eta, Vector2i direction, int stepSize, object identifier, bool onlyAvoidFriendlies, ObjectId team);
	}
}
