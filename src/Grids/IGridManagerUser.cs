/*
 * Provides pathfinding data per universal frame and holds the altitude finder used for terrain
 * heights.
 */
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;

namespace SeltaVel.Pathfinding.Grids
{
	public interface IGridManagerUser
	{
		IAltitudeFinder AltitudeFinder { get; set; }

		void Reset();
		PathfindingFrameData GetData(UniversalFrame frame);

	}
}
