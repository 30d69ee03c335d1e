/*
 * One sampled cell of a pathfinding grid. It holds its grid and minor coordinates, the terrain
 * altitude measured when it is built, and search state packed into one integer per pathfinding
 * iteration. It derives world and flat-grid positions from its coordinates and the static grid
 * constants. It caches the terrain extremes over a wide neighbourhood. Nav solution data is
 * attached lazily and is only read when it exists.
 */
using SeltaVel.Core.Id;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Nodes;
using UnityEngine;

namespace SeltaVel.Pathfinding.Grids
{
	public class PathfindingGridNode
	{
		public NavSolutionReferences NavSolutionReferences
		{
			get
			{
				// Created on first access. DetermineNavInterference reads the field directly, so
				// nodes never stamped with a solution get no object.
				return _navSolutionReferences ?? (_navSolutionReferences = new NavSolutionReferences());
			}
		}

		public int XCoordOfGrid { get; private set; }

		public int YCoordOfGrid { get; private set; }

		public int XGridCoord { get; private set; }

		public int YGridCoord { get; private set; }

		public int StatusAndIteration { get; set; }

		public TerrainNode TerrainNode { get; set; }

		public float TerrainAltitude { get; private set; }

		/// <summary>
		/// -10000 marks "not yet computed" for both wide altitude caches.
		/// </summary>
		public float WideTerrainAltitdeMax { get; private set; } = -10000f;

		public float WideTerrainAltitudeMin { get; private set; } = -10000f;

		public PathfindingGridNode(int gridCoordX, int gridCoordY, int x, int y, UniversalFrame ourFrame, IAltitudeFinder finder)
		{
			this.XCoordOfGrid = gridCoordX;
			this.YCoordOfGrid = gridCoordY;
			this.XGridCoord = x;
			this.YGridCoord = y;
			if (finder != null)
			{
				// Samples terrain at the cell's world x/z. Without a finder, -1000 is used.
				this.TerrainAltitude = finder.FindAltitudeOfTerrain(ourFrame, new Vector3(this.WorldX, 0f, this.WorldZ));
			}
			else
			{
				this.TerrainAltitude = -1000f;
			}
			this.StatusAndIteration = 0;
		}

		/// <summary>
		/// Compares this cell with four diagonal cells 6 cells (60 m) away. Sea travel takes the
		/// highest altitude and land travel takes the lowest. Each result is cached after the first
		/// call, and the lookups may create nodes in neighbouring grids.
		/// </summary>
		public float GetWidthBerthTerrainAltitude(PathfindingFrameData data, PathfindingGridNode.TerrainAltitudeType type)
		{
			int berthInCells = 6;
			if (type == PathfindingGridNode.TerrainAltitudeType.MaxForSeaTravel)
			{
				if (this.WideTerrainAltitdeMax == -10000f)
				{
					float terrainAltitude = data.GetNode(this.TotalGridX - berthInCells, this.TotalGridY - berthInCells).TerrainAltitude;
					float terrainAltitude2 = data.GetNode(this.TotalGridX - berthInCells, this.TotalGridY + berthInCells).TerrainAltitude;
					float terrainAltitude3 = data.GetNode(this.TotalGridX + berthInCells, this.TotalGridY - berthInCells).TerrainAltitude;
					float terrainAltitude4 = data.GetNode(this.TotalGridX + berthInCells, this.TotalGridY + berthInCells).TerrainAltitude;
					this.WideTerrainAltitdeMax = Mathf.Max(new float[]
					{
						this.TerrainAltitude,
						terrainAltitude,
						terrainAltitude2,
						terrainAltitude3,
						terrainAltitude4
					});
				}
				return this.WideTerrainAltitdeMax;
			}
			if (this.WideTerrainAltitudeMin == -10000f)
			{
				float terrainAltitude5 = data.GetNode(this.TotalGridX - berthInCells, this.TotalGridY - berthInCells).TerrainAltitude;
				float terrainAltitude6 = data.GetNode(this.TotalGridX - berthInCells, this.TotalGridY + berthInCells).TerrainAltitude;
				float terrainAltitude7 = data.GetNode(this.TotalGridX + berthInCells, this.TotalGridY - berthInCells).TerrainAltitude;
				float terrainAltitude8 = data.GetNode(this.TotalGridX + berthInCells, this.TotalGridY + berthInCells).TerrainAltitude;
				this.WideTerrainAltitudeMin = Mathf.Min(new float[]
				{
					this.TerrainAltitude,
					terrainAltitude5,
					terrainAltitude6,
					terrainAltitude7,
					terrainAltitude8
				});
			}
			return this.WideTerrainAltitudeMin;
		}

		/// <summary>
		/// StatusAndIteration encodes state per iteration. For iteration 7, 14 means closed, 15
		/// means open, and any value below 14 means the node is unchecked. Raising the iteration
		/// resets every node without touching it.
		/// </summary>
		public bool GetUnchecked(int iteration)
		{
			return this.StatusAndIteration < iteration * 2;
		}

		public bool GetOpen(int iteration)
		{
			return this.StatusAndIteration == iteration * 2 + 1;
		}

		public bool GetClosed(int iteration)
		{
			return this.StatusAndIteration == iteration * 2;
		}

		public void SetOpen(int iteration)
		{
			this.StatusAndIteration = iteration * 2 + 1;
		}

		public void SetClosed(int iteration)
		{
			this.StatusAndIteration = iteration * 2;
		}

		public float WorldX
		{
			get
			{
				// Example: grid X 1 with minor -30 gives 1000 - 300 = 700.
				return this.XCoordOfGrid * PathfindingFrameData.GridSize + PathfindingFrameData.GridSampleSize * this.XGridCoord;
			}
		}

		public float WorldZ
		{
			get
			{
				return this.YCoordOfGrid * PathfindingFrameData.GridSize + PathfindingFrameData.GridSampleSize * this.YGridCoord;
			}
		}

		public int TotalGridX
		{
			get
			{
				return this.XCoordOfGrid * PathfindingFrameData.GridResolution + this.XGridCoord;
			}
		}

		public int TotalGridY
		{
			get
			{
				return this.YCoordOfGrid * PathfindingFrameData.GridResolution + this.YGridCoord;
			}
		}

		public Vector3d UniversalPositionAtWaterLevel(UniversalFrame frame)
		{
			if (ReferenceEquals(frame, null))
			{
				return new Vector3d(this.WorldX, 0.0, this.WorldZ);
			}
			// The position is taken at height 0 in the frame.
			return frame.FramePositionToUniversalPosition(new Vector3(this.WorldX, 0f, this.WorldZ));
		}

		public int ManhattonDistanceFrom(PathfindingGridNode other)
		{
			// Distance in cells along the flat grid axes.
			return Mathf.Abs(this.TotalGridX - other.TotalGridX) + Mathf.Abs(this.TotalGridY - other.TotalGridY);
		}

		public int DetermineNavInterference(float eta, object identifier, bool onlyAvoidFriendlies, ObjectId team, Vector2i direction)
		{
			if (this._navSolutionReferences != null)
			{
				return this._navSolutionReferences.DetermineNavInterference(eta, identifier, onlyAvoidFriendlies, team, direction);
			}
			return 0;
		}

		private NavSolutionReferences _navSolutionReferences = null;

		public enum TerrainAltitudeType
		{
			MinForLandTravel,
			MaxForSeaTravel
		}
	}
}
