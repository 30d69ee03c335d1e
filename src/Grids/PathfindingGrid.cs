/*
 * Stores the lazily created nodes of one square grid and hands out the node for a minor
 * coordinate, building it on first request. The minor coordinate is shifted by Grid0Offset into a
 * 0-based array slot.
 */
using SeltaVel.Core.Help;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;

namespace SeltaVel.Pathfinding.Grids
{
	public class PathfindingGrid
	{
		public int X { get; private set; }

		public int Y { get; private set; }

		public PathfindingGrid(int x, int y, int resolution)
		{
			this.X = x;
			this.Y = y;
			this.Nodes = new PathfindingGridNode[resolution, resolution];
		}

		public PathfindingGridNode RetrieveNode(int x, int y, UniversalFrame frame, IAltitudeFinder finder)
		{
			int slotX = x + PathfindingFrameData.Grid0Offset;
			int slotY = y + PathfindingFrameData.Grid0Offset;
			// Coordinates outside -50..49 are clamped to the edge slot. The node is then built
			// with the clamped coordinate, so asking for minor 60 returns the node at 49.
			slotX = Clamping.Clamp(slotX, 0, PathfindingFrameData.GridResolution - 1);
			slotY = Clamping.Clamp(slotY, 0, PathfindingFrameData.GridResolution - 1);
			x = slotX - PathfindingFrameData.Grid0Offset;
			y = slotY - PathfindingFrameData.Grid0Offset;
			PathfindingGridNode pathfindingGridNode = this.Nodes[slotX, slotY];
			if (pathfindingGridNode == null)
			{
				pathfindingGridNode = this.Nodes[slotX, slotY] = new PathfindingGridNode(this.X, this.Y, x, y, frame, finder);
			}
			return pathfindingGridNode;
		}

		public PathfindingGridNode[,] Nodes = null;
	}
}
