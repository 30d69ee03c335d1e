using System;
using System.Threading;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Requests;
using UnityEngine;
using Xunit;

// The searches are singletons on shared worker threads, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeltaVel.Pathfinding.Tests
{
    /// <summary>
    /// Does the game's part for the tests: hands over a terrain, builds requests and ticks.
    /// </summary>
    internal static class Game
    {
        public static UniversalFrame NewFrame(IAltitudeFinder terrain)
        {
            PathfindingGridManager.Instance.AltitudeFinder = terrain;
            return new UniversalFrame(new UniversalTransform(new Vector3d(0, 0, 0)));
        }

        public static void TickUntil(Func<bool> done)
        {
            for (int tick = 0; !done(); tick++)
            {
                Assert.True(tick < 3000, "the search did not finish");
                GameEvents.PrePreFixedUpdateEvent.Raise(null);
                Thread.Sleep(1);
            }
        }

        public static void Run(TerrainPathfindRequest request)
        {
            TerrainPathfinding.Instance.AddRequest(request);
            TickUntil(TerrainPathfinding.Instance.Testing_ReleaseWaitHandleUntilDone);
        }
    }
}
