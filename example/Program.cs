using System;
using System.Threading;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns.Teams;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using SeltaVel.Profiling;

namespace SeltaVel.Pathfinding.Example
{
    /// <summary>
    /// Does the game's part: hands the library a terrain and a construct, asks for a ship's route
    /// round an island and a citizen's path through a doorway, and ticks until both are found.
    /// </summary>
    public static class Program
    {
        private const int MaximumTicks = 2000;

        public static int Main()
        {
            PathfindingGridManager.Instance.AltitudeFinder = new IslandTerrain();
            var frame = new UniversalFrame(new UniversalTransform(new Vector3d(0, 0, 0)));
            P.Active = true;
            var profiles = new ProfileCollection();
            profiles.AddModule(new TerrainPathfindingProfile());

            var ship = new NavAgent("ship", new TeamReturnConstant(new ObjectId(1)));
            TerrainPathfindRequest shipRequest = Ship(frame, ship, new UnityEngine.Vector3(-400f, 0f, 0f), new UnityEngine.Vector3(1f, 0f, 0f), new UnityEngine.Vector3(400f, 0f, 0f), CollisionAvoidType.GoThrough);
            TerrainPathfinding.Instance.AddRequest(shipRequest);

            BlockConstruct deck = BuildDeck();
            var citizen = new NavAgent("citizen", new TeamReturnConstant(new ObjectId(1)));
            var walk = new CitizenPathfindingRequest(citizen)
            {
                NavAgent = citizen,
                ConstructToStartOn = deck,
                ConstructToFinishOn = deck,
                StartLocalPosition = new UnityEngine.Vector3(1f, 0f, 1f),
                FinishLocalPosition = new UnityEngine.Vector3(1f, 0f, 8f)
            };
            CitizenPathfind.Instance.AddRequest(walk);

            int ticks = 0;
            while (!HasResult(shipRequest.NodeManager) || !HasResult(walk.NodeManager))
            {
                if (++ticks > MaximumTicks)
                {
                    Console.WriteLine($"No result after {MaximumTicks} ticks.");
                    return 1;
                }
                GameTimer.Instance.TimeCache += 0.02f;
                GameEvents.PrePreFixedUpdateEvent.Raise(null);
                Thread.Sleep(2);
            }
            ((TerrainPathfinding)TerrainPathfinding.Instance).Stop();
            ((CitizenPathfind)CitizenPathfind.Instance).Stop();

            Console.WriteLine($"Both searches done after {ticks} ticks.");
            Console.WriteLine($"Ship route, {shipRequest.NodeManager.NodeCount} waypoints:");
            foreach (var node in shipRequest.NodeManager.NodeList)
            {
                Console.WriteLine($"  {node.UniversalPositionAtWaterLevel}{(node.Reverse ? " reverse" : "")}");
            }
            Console.WriteLine($"  reached goal: {shipRequest.NodeManager.PathfindingReachedGoal}, still valid: {shipRequest.NodeManager.IsSolutionStillValid(shipRequest)}");

            Console.WriteLine($"Citizen path, {walk.NodeManager.NodeCount} cells:");
            foreach (var node in walk.NodeManager.NodeList)
            {
                Console.WriteLine($"  {node.ToVector3()} -> world {node.ToGameWorld()}");
            }
            Console.WriteLine($"  reached goal: {walk.NodeManager.PathfindingReachedGoal}, still valid: {walk.NodeManager.IsSolutionStillValid(walk)}");

            Console.WriteLine("Terrain search timings:");
            foreach (var profile in profiles.Profiles)
            {
                Console.WriteLine($"  {profile.Grouping.Name} / {profile.Name}: {profile.Count} runs, {profile.TotalMilliseconds:0.###} ms");
            }
            return 0;
        }

        /// <summary>
        /// A ship needing a depth of 3 and taking three-cell steps, at 10 units a second.
        /// </summary>
        public static TerrainPathfindRequest Ship(UniversalFrame frame, NavAgent agent, UnityEngine.Vector3 from, UnityEngine.Vector3 heading, UnityEngine.Vector3 to, CollisionAvoidType avoid = CollisionAvoidType.None, bool allowUpwind = true)
        {
            var request = new TerrainPathfindRequest(agent);
            request.SetAgent(agent);
            request.SetKeyParameters(10f, 3f, -10000f, -10000f, heading, allowUpwind, 90f, avoid);
            ICoordSetter coords = request.CreateCoordSet(frame, from);
            coords.SetOneWorldB(to, 1f);
            coords.Finished();
            return request;
        }

        /// <summary>
        /// A 10 by 10 deck standing on the island, split at z = 5 by a wall with a doorway at x = 7.
        /// </summary>
        public static BlockConstruct BuildDeck()
        {
            var deck = new BlockConstruct { Position = new UnityEngine.Vector3(0f, 5f, 0f) };
            deck.Fill(0, 9, -1, -1, 0, 9);
            deck.Fill(0, 9, 0, 1, 5, 5);
            deck.Solid.Remove((7, 0, 5));
            deck.Solid.Remove((7, 1, 5));
            return deck;
        }

        private static bool HasResult<TNode, TRequest>(NodeManager<TNode, TRequest> manager) where TRequest : IPathfindingRequest
        {
            lock (manager)
            {
                return manager.RequestCalculated != null;
            }
        }
    }
}
