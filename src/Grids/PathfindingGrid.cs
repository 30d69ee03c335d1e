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
			// Clamps to the array edges, and the offset is rebuilt from the clamped slot so a new
			// node records where it really sits.
			int num = x + PathfindingFrameData.Grid0Offset;
			int num2 = y + PathfindingFrameData.Grid0Offset;
			num = Clamping.Clamp(num, 0, PathfindingFrameData.GridResolution - 1);
			num2 = Clamping.Clamp(num2, 0, PathfindingFrameData.GridResolution - 1);
			x = num - PathfindingFrameData.Grid0Offset;
			y = num2 - PathfindingFrameData.Grid0Offset;
			PathfindingGridNode pathfindingGridNode = this.Nodes[num, num2];
			if (pathfindingGridNode == null)
			{
				PathfindingGridNode pathfindingGridNode2;
				this.Nodes[num, num2] = (pathfindingGridNode2 = new PathfindingGridNode(this.X, this.Y, x, y, frame, finder));
				pathfindingGridNode = pathfindingGridNode2;
			}
			return pathfindingGridNode;
		}

		public PathfindingGridNode[,] Nodes = null;
	}
}
