/*
 * Keeps the pathfinding grids of one frame, creating grids and nodes lazily as they are asked for,
 * and maps world positions and flat cell indices onto them. Lookups go from a world position or
 * flat index to a GridCoord, then through CoordToNode to a grid, then to a node inside that grid.
 * Callers stamp NavSolution references over rectangles of nodes and later sum interference along a
 * line of nodes. One lock guards the grid list and node creation. A second lock guards the
 * per-node solution data. A change to the frame throws all grids away.
 */
using System.Collections.Generic;
using SeltaVel.Core.Help;
using SeltaVel.Core.Id;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Pathfinding.Agents;
using JetBrains.Annotations;
using UnityEngine;

namespace SeltaVel.Pathfinding.Grids
{
	public class PathfindingFrameData : IFrameDataUser
	{
		public PathfindingFrameData([CanBeNull] UniversalFrame frame, IAltitudeFinder altitudeFinder)
		{
			_ourFrame = frame;
			_altitudeFinder = altitudeFinder;
			if (ReferenceEquals(frame, null))
			{
				return;
			}
			frame.Changed += Frame_Changed;
		}

		/// <summary>
		/// Node altitudes were sampled in the old frame placement, so the grids are dropped and
		/// rebuilt on demand.
		/// </summary>
		private void Frame_Changed(UniversalTransform arg1, UniversalTransform arg2)
		{
			Reset();
		}

		public void Reset()
		{
			lock (_lockForGridCreation)
			{
				_grids.Clear();
				_lastGrid = null;
			}
		}

		public static float GridSize { get; private set; } = 1000f;

		public static int GridResolution { get; private set; } = 100;

		/// <summary>
		/// With the defaults this is 1000 / 100 = 10 metres per cell.
		/// </summary>
		public static float GridSampleSize { get; private set; } = PathfindingFrameData.GridSize / PathfindingFrameData.GridResolution;

		/// <summary>
		/// Minor coordinates run from -50 to 49, so slot 0 of a grid's array is minor -50.
		/// </summary>
		public static int Grid0Offset { get; private set; } = PathfindingFrameData.GridResolution / 2;

		[CanBeNull] private readonly UniversalFrame _ourFrame;

		private readonly IAltitudeFinder _altitudeFinder;

		private readonly object _lockForGridCreation = new object();

		private readonly object _lockForNavInterference = new object();

		private readonly List<PathfindingGrid> _grids = new List<PathfindingGrid>();

		/// <summary>
		/// Caches the grid used last, so repeated lookups inside one grid skip the linear search of
		/// _grids.
		/// </summary>
		private PathfindingGrid _lastGrid = null;

		public PathfindingGridNode CoordToNode(GridCoord coords)
		{
			PathfindingGridNode result;
			lock (_lockForGridCreation)
			{
				// The grid is located, or created and stored, while the lock is held, so two
				// threads cannot add the same grid twice.
				if (_lastGrid == null || _lastGrid.X != coords.MajorX || _lastGrid.Y != coords.MajorY)
				{
					PathfindingGrid pathfindingGrid = null;
					for (int i = 0; i < _grids.Count; i++)
					{
						if (_grids[i].X == coords.MajorX && _grids[i].Y == coords.MajorY)
						{
							pathfindingGrid = _grids[i];
							break;
						}
					}
					if (pathfindingGrid != null)
					{
						_lastGrid = pathfindingGrid;
					}
					else
					{
						_lastGrid = new PathfindingGrid(coords.MajorX, coords.MajorY, PathfindingFrameData.GridResolution);
						_grids.Add(_lastGrid);
					}
				}
				result = _lastGrid.RetrieveNode(coords.MinorX, coords.MinorY, _ourFrame, this._altitudeFinder);
			}
			return result;
		}

		public PathfindingGridNode GetNode(int totalX, int totalY)
		{
			return CoordToNode(TotalToGridCoord(totalX, totalY));
		}

		public GridCoord TotalToGridCoord(int totalX, int totalY)
		{
			// Mathf.RoundToInt sends halves to the even integer, so minor can reach +50. The
			// checks below move that case into the next grid. Example: totalX 250 gives 2.5, which
			// rounds to major 2 with minor 50, and becomes major 3 with minor -50. That is still
			// 250.
			int majorX = Mathf.RoundToInt((float)totalX / PathfindingFrameData.GridResolution);
			int majorY = Mathf.RoundToInt((float)totalY / PathfindingFrameData.GridResolution);
			int minorX = totalX - majorX * PathfindingFrameData.GridResolution;
			int minorY = totalY - majorY * PathfindingFrameData.GridResolution;
			if (minorX == PathfindingFrameData.Grid0Offset)
			{
				majorX++;
				minorX = -PathfindingFrameData.Grid0Offset;
			}
			if (minorY == PathfindingFrameData.Grid0Offset)
			{
				majorY++;
				minorY = -PathfindingFrameData.Grid0Offset;
			}
			return new GridCoord(majorX, majorY, minorX, minorY);
		}

		public void SetNavSolutionForInert(Vector3 worldPos, NavSolution solution, float worldx, float worldy, float eta)
		{
			GridCoord gridCoord = WorldPositionToPathfindingGridCoordinatAndGridIndex(worldPos);
			SetNavSolution(null, gridCoord.TotalGridX, gridCoord.TotalGridY, solution, worldx, worldy, eta);
		}

		private void SetNavSolution(HashSet<int> hashingSet, int totalX, int totalY, NavSolution S, float worldx, float worldy, float eta)
		{
			// World extents become cell radii, with 1 added to cover a partial cell. Example:
			// worldx 25 gives 25 / 10 = 2.5, truncated to 2, so the radius is 3.
			SetNavSolution(hashingSet, totalX, totalY, S, (int)(worldx / PathfindingFrameData.GridSampleSize) + 1, (int)(worldy / PathfindingFrameData.GridSampleSize) + 1, eta);
		}

		public void SetNavSolution(HashSet<int> hashingSet, int totalX, int totalY, NavSolution S, int radiusx, int radiusy, float eta)
		{
			// Stamps a (2*radiusx+1) by (2*radiusy+1) block centred on (totalX, totalY). Each node
			// gets its offset from the centre.
			for (int i = totalX - radiusx; i <= totalX + radiusx; i++)
			{
				for (int j = totalY - radiusy; j <= totalY + radiusy; j++)
				{
					// A shared hashingSet skips cells already stamped by an earlier call using the
					// same set. With null, every cell is stamped.
					int cellKey = i * 25000 + j;
					if (hashingSet == null || hashingSet.Add(cellKey))
					{
						PathfindingGridNode node = GetNode(i, j);
						// GetNode has already taken and released the creation lock, so the two
						// locks are never held together here.
						lock (_lockForNavInterference)
						{
							node.NavSolutionReferences.SetSolution(S, i - totalX, j - totalY, eta);
						}
					}
				}
			}
		}

		public void SetNavSolutionBetweenTwoPoints(HashSet<int> hashingSet, int totalX_A, int totalY_A, int totalX_B, int totalY_B, NavSolution S, int radiusx, int radiusy, float etaA, float etaB)
		{
			float dx = totalX_B - totalX_A;
			float dy = totalY_B - totalY_A;
			float dEta = etaB - etaA;
			// Steps along the longer axis, so each step moves at most one cell on each axis. The
			// loop stops before B. When A equals B, steps is 0 and nothing is stamped. Example: A
			// (0,0) to B (4,2) stamps centres at x 0, 1, 2, 3, with y rising 0.5 per step.
			float steps = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
			float stepX = dx / steps;
			float stepY = dy / steps;
			float stepEta = dEta / steps;
			float x = totalX_A;
			float y = totalY_A;
			float eta = etaA;
			for (int i = 0; i < steps; i++)
			{
				SetNavSolution(hashingSet, Rounding.FloatToInt(x), Rounding.FloatToInt(y), S, radiusx, radiusy, eta);
				x += stepX;
				y += stepY;
				eta += stepEta;
			}
		}

		public int DetermineNavInterference(PathfindingGridNode GN, float ETA, Vector2i direction, int stepSize, object identifier, bool onlyAvoidFriendlies, ObjectId team)
		{
			int interference = 0;
			for (int i = 0; i < stepSize; i++)
			{
				// Walks stepSize cells backwards against direction, starting at GN itself, and
				// adds up each node's interference at the given ETA.
				PathfindingGridNode node = GetNode(GN.TotalGridX - direction.x * i, GN.TotalGridY - direction.y * i);
				lock (_lockForNavInterference)
				{
					interference += node.DetermineNavInterference(ETA, identifier, onlyAvoidFriendlies, team, direction);
				}
			}
			return interference;
		}

		public GridCoord WorldPositionToPathfindingGridCoordinatAndGridIndex(Vector3 worldPosition)
		{
			// The world z axis maps to grid Y. Example: x 1234 gives major 1 and minor round(23.4)
			// = 23. x 500 gives major 0 with minor 50, which wraps to major 1 with minor -50.
			int majorX = Mathf.RoundToInt(worldPosition.x / PathfindingFrameData.GridSize);
			int majorY = Mathf.RoundToInt(worldPosition.z / PathfindingFrameData.GridSize);
			int minorX = Mathf.RoundToInt((worldPosition.x - majorX * PathfindingFrameData.GridSize) / PathfindingFrameData.GridSize * PathfindingFrameData.GridResolution);
			int minorY = Mathf.RoundToInt((worldPosition.z - majorY * PathfindingFrameData.GridSize) / PathfindingFrameData.GridSize * PathfindingFrameData.GridResolution);
			if (minorX == PathfindingFrameData.Grid0Offset)
			{
				majorX++;
				minorX = -PathfindingFrameData.Grid0Offset;
			}
			if (minorY == PathfindingFrameData.Grid0Offset)
			{
				majorY++;
				minorY = -PathfindingFrameData.Grid0Offset;
			}
			return new GridCoord(majorX, majorY, minorX, minorY);
		}

		public PathfindingGridNode GetNode(Vector3 worldPosition)
		{
			GridCoord coords = WorldPositionToPathfindingGridCoordinatAndGridIndex(worldPosition);
			return CoordToNode(coords);
		}
	}
}
