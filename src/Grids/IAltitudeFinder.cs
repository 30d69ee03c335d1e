/*
 * Finds the terrain height at a position within a given universal frame.
 */
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using UnityEngine;

namespace SeltaVel.Pathfinding.Grids
{
	public interface IAltitudeFinder
	{
		float FindAltitudeOfTerrain(UniversalFrame frame, Vector3 position);
	}
}
