/*
 * Hands out one PathfindingFrameData per frame through a single shared instance. A separate data
 * set serves callers with no frame. Static helpers turn a turning-circle size into a step length
 * in cells or metres. Data objects are created on first request and use whatever AltitudeFinder is
 * set at that moment.
 */
using System.Collections.Concurrent;
using System.Threading;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using UnityEngine;

namespace SeltaVel.Pathfinding.Grids
{
	public class PathfindingGridManager : IGridManagerUser
	{
		public static IGridManagerUser Instance
		{
			get
			{
				return _instance ?? (_instance = new PathfindingGridManager());
			}
		}

		public static int TurningCircleToGridElements(float n)
		{
			// The value is divided by three cell widths and never falls below one cell. Example: n
			// 100 gives 100 / 30 = 3.33, which rounds to 3 cells, or 30 metres.
			return Mathf.Max(1, Mathf.RoundToInt(n / (3f * PathfindingFrameData.GridSampleSize)));
		}

		public static float TurningCircleToStepSizeInMetres(float n)
		{
			return TurningCircleToGridElements(n) * PathfindingFrameData.GridSampleSize;
		}

		private PathfindingGridManager()
		{
		}

		public void Reset()
		{
			_dictionary.Clear();
			// After a reset, GetData builds fresh data objects. Objects handed out earlier keep
			// their own grids.
			_framelessSet = null;
		}

		public IAltitudeFinder AltitudeFinder { get; set; }

		public PathfindingFrameData GetData(UniversalFrame frame)
		{
			if (ReferenceEquals(frame, null))
			{
				if (_framelessSet == null)
				{
					// If several threads race here, CompareExchange stores only the first instance
					// and the others are discarded.
					Interlocked.CompareExchange(ref _framelessSet, new PathfindingFrameData(null, AltitudeFinder), null);
				}
				return _framelessSet;
			}
			PathfindingFrameData pathfindingFrameData;
			if (_dictionary.TryGetValue(frame, out pathfindingFrameData))
			{
				return pathfindingFrameData;
			}
			pathfindingFrameData = new PathfindingFrameData(frame, AltitudeFinder);
			// If another thread added this frame first, GetOrAdd returns that thread's instance
			// instead of the one built here.
			return _dictionary.GetOrAdd(frame, pathfindingFrameData);
		}

		private static PathfindingGridManager _instance;

		private PathfindingFrameData _framelessSet = null;

		private readonly ConcurrentDictionary<UniversalFrame, PathfindingFrameData> _dictionary = new ConcurrentDictionary<UniversalFrame, PathfindingFrameData>();
	}
}
