/*
 * Holds one pathfinding cell position as a grid index plus a cell offset inside that grid, and
 * turns the pair into one flat cell index on each axis.
 */
namespace SeltaVel.Pathfinding.Grids
{
	public struct GridCoord
	{
		public int MajorX;

		public int MajorY;

		public int MinorX;

		public int MinorY;

		/// <summary>
		/// With GridResolution 100, MajorX 2 and MinorX -30 give 170.
		/// </summary>
		public int TotalGridX
		{
			get
			{
				return this.MajorX * PathfindingFrameData.GridResolution + this.MinorX;
			}
		}

		public int TotalGridY
		{
			get
			{
				return this.MajorY * PathfindingFrameData.GridResolution + this.MinorY;
			}
		}

		public GridCoord(int majorX, int majorY, int minorX, int minorY)
		{
			this.MajorX = majorX;
			this.MajorY = majorY;
			this.MinorX = minorX;
			this.MinorY = minorY;
		}
	}
}
