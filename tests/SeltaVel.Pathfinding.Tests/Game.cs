using System;
using System.Threading;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Pathfinding.Agents;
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

        /// <summary>
        /// A ship needing a depth of 3 and taking three-cell steps, at 10 units a second.
        /// </summary>
        public static TerrainPathfindRequest Ship(UniversalFrame frame, NavAgent agent, Vector3 from, Vector3 heading, Vector3 to, CollisionAvoidType avoid = CollisionAvoidType.None, bool allowUpwind = true)
        {
            var request = new TerrainPathfindRequest(agent);
            request.SetAgent(agent);
            request.SetKeyParameters(10f, 3f, -10000f, -10000f, heading, allowUpwind, 90f, avoid);
            ICoordSetter coords = request.CreateCoordSet(frame, from);
            coords.SetOneWorldB(to, 1f);
            coords.Finished();
            return request;
        }

        public static void Run(TerrainPathfindRequest request)
        {
            TerrainPathfinding.Instance.AddRequest(request);
            TickUntil(TerrainPathfinding.Instance.Testing_ReleaseWaitHandleUntilDone);
        }
    }
}
