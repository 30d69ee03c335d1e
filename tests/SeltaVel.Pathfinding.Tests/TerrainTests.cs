/*
 * Runs whole searches end to end. Each test builds a frame over an island terrain with
 * Game.NewFrame, makes a request with Program.Ship, runs it through the TerrainPathfinding
 * singleton and inspects the request's NodeManager. The tests cover routing round land, staying on
 * land, turning and reversing limits, goal choice and partial routes. They also cover which queued
 * requests are dropped, main-thread running and profiling counts. One test works on TerrainNode
 * directly to check that a recycled start node carries no cost.
 */
using System.Linq;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns.Teams;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Example;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Nodes;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using SeltaVel.Profiling;
using UnityEngine;
using Xunit;

namespace SeltaVel.Pathfinding.Tests
{
    public class TerrainTests
    {
        private static readonly Vector3 East = new Vector3(1f, 0f, 0f);

        private static NavAgent Agent(string name, int team = 1) => new NavAgent(name, new TeamReturnConstant(new ObjectId(team)));

        /// <summary>
        /// Flattens a node's universal position onto y = 0 so it can be passed to the terrain or
        /// measured against world goals; the casts narrow double to float.
        /// </summary>
        private static Vector3 At(TerrainNodeExternal node) => new Vector3((float)node.UniversalPositionAtWaterLevel.x, 0f, (float)node.UniversalPositionAtWaterLevel.z);

        [Fact]
        public void ShipGoesRoundTheIslandThroughDeepWater()
        {
            var terrain = new IslandTerrain();
            UniversalFrame frame = Game.NewFrame(terrain);
            TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(-400f, 0f, 0f), East, new Vector3(400f, 0f, 0f));
            Game.Run(ship);

            Assert.True(ship.NodeManager.PathfindingReachedGoal);
            Assert.True(ship.NodeManager.NodeCount > 2);
            // Every node must lie at least 3 units below the water line, since altitude + 3 <= 0.
            Assert.All(ship.NodeManager.NodeList, node => Assert.True(terrain.FindAltitudeOfTerrain(frame, At(node)) + 3f <= 0f));
            // The last node need only be within 30 units of the goal.
            Assert.True(Vector3.Distance(At(ship.NodeManager.NodeList.Last()), new Vector3(400f, 0f, 0f)) < 30f);
            Assert.Equal(PathValidity.Valid, ship.NodeManager.IsSolutionStillValid(ship));

            // Replacing the goal with one 20 units off makes the stored solution invalid although
            // the route is unchanged.
            ICoordSetter moved = ship.CreateCoordSet(frame, new Vector3(-400f, 0f, 0f));
            moved.SetOneWorldB(new Vector3(400f, 0f, 20f), 1f);
            moved.Finished();
            Assert.Equal(PathValidity.Invalid, ship.NodeManager.IsSolutionStillValid(ship));
        }

        [Fact]
        public void ARecycledNodeSetUpAsTheStartHasNoCostSoFar()
        {
            PathfindingFrameData data = PathfindingGridManager.Instance.GetData(Game.NewFrame(new IslandTerrain()));
            var start = new TerrainNode();
            start.Setup(data.GetNode(0, 0), 0, new Vector2i(1, 0), 1);
            var node = new TerrainNode();
            // Gives the node a parent and nonzero costs so the recycle has something to clear.
            node.Setup(data.GetNode(1, 0), 10, 10, 0, start, new Vector2i(1, 0), 1);

            node.Recycle();
            // Set up again as a start under iteration 2, the recycled node must report a
            // TotalCostSoFar of 0, not its earlier cost.
            node.Setup(data.GetNode(0, 0), 0, new Vector2i(1, 0), 2);
            Assert.Equal(0, node.TotalCostSoFar);
        }

        [Fact]
        public void LandVehicleKeepsToLandAndOffTheHill()
        {
            var terrain = new IslandTerrain { IslandRadius = 450f, HillRadius = 100f };
            UniversalFrame frame = Game.NewFrame(terrain);
            TerrainPathfindRequest car = Program.Ship(frame, Agent("car"), new Vector3(-250f, 0f, 0f), East, new Vector3(250f, 0f, 0f));
            // With these key parameters every node must sit at exactly LandHeight, so the route
            // stays off both the sea and the hill.
            car.SetKeyParameters(10f, -10000f, 0f, 20f, East, true, 90f, CollisionAvoidType.None);
            Game.Run(car);

            Assert.True(car.NodeManager.PathfindingReachedGoal);
            Assert.All(car.NodeManager.NodeList, node => Assert.Equal(terrain.LandHeight, terrain.FindAltitudeOfTerrain(frame, At(node))));
        }

        [Fact]
        public void WithoutUpwindNoStepGoesStraightTowardMinusY()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            // The goal lies straight along -z, with upwind travel disallowed.
            TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(0f, 0f, 300f), East, new Vector3(0f, 0f, -300f), allowUpwind: false);
            Game.Run(ship);

            Assert.True(ship.NodeManager.NodeCount > 2);
            // The route needs more than two nodes, and no node may be reached by a step with x = 0
            // and negative y.
            Assert.DoesNotContain(ship.NodeManager.NodeList, node => node.DirectionTravelledToThisNode.x == 0 && node.DirectionTravelledToThisNode.y < 0);
        }

        [Fact]
        public void ReversingShipBacksToAGoalJustBehind()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(0f, 0f, 0f), East, new Vector3(-90f, 0f, 0f));
            // With reversing on, the goal 90 units behind the heading is reached and every node
            // must be a reversing one.
            ship.SetReversingParameters(true, false);
            Game.Run(ship);

            Assert.True(ship.NodeManager.PathfindingReachedGoal);
            Assert.True(ship.NodeManager.NodeCount >= 2);
            Assert.All(ship.NodeManager.NodeList, node => Assert.True(node.Reverse));
        }

        [Fact]
        public void OfTwoEquallyWeightedGoalsTheRouteEndsAtTheNearer()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(0f, 0f, 0f), East, new Vector3(0f, 0f, 600f));
            // A new coordinate set replaces the single goal with two of equal weight, 600 and 300
            // units from the start; the route must end within 30 units of the nearer one.
            ICoordSetter goals = ship.CreateCoordSet(frame, new Vector3(0f, 0f, 0f));
            goals.AddWorldB(new Vector3(0f, 0f, 600f), 1f);
            goals.AddWorldB(new Vector3(-300f, 0f, 0f), 1f);
            goals.Finished();
            Game.Run(ship);

            Assert.True(ship.NodeManager.PathfindingReachedGoal);
            Assert.True(Vector3.Distance(At(ship.NodeManager.NodeList.Last()), new Vector3(-300f, 0f, 0f)) < 30f);
        }

        [Fact]
        public void UnreachableGoalGivesAPartialRoute()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain());
            // The goal at the origin is on the island, so the search still returns nodes but
            // reports the goal unreached and marks the solution invalid.
            TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(-400f, 0f, 0f), East, new Vector3(0f, 0f, 0f));
            Game.Run(ship);

            Assert.NotEmpty(ship.NodeManager.NodeList);
            Assert.False(ship.NodeManager.PathfindingReachedGoal);
            Assert.Equal(PathValidity.Invalid, ship.NodeManager.IsSolutionStillValid(ship));
        }

        [Fact]
        public void RequestsWithoutGoalOrAgentAndRepeatsOfAQueuedOwnerAreDropped()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            NavAgent agent = Agent("ship");
            // One request has an agent but a coordinate set with no goal; the next has a goal but
            // no agent.
            var noGoal = new TerrainPathfindRequest("no goal");
            noGoal.SetAgent(agent);
            noGoal.CreateCoordSet(frame, new Vector3(0f, 0f, 0f)).Finished();
            var noAgent = new TerrainPathfindRequest("no agent");
            ICoordSetter coords = noAgent.CreateCoordSet(frame, new Vector3(0f, 0f, 0f));
            coords.SetOneWorldB(new Vector3(100f, 0f, 0f), 1f);
            coords.Finished();
            // Both ship requests share one agent, so the second arrives while the first for the
            // same owner is queued, and it is dropped.
            TerrainPathfindRequest first = Program.Ship(frame, agent, new Vector3(0f, 0f, 0f), East, new Vector3(100f, 0f, 0f));
            TerrainPathfindRequest second = Program.Ship(frame, agent, new Vector3(0f, 0f, 0f), East, new Vector3(200f, 0f, 0f));

            TerrainPathfinding.Instance.AddRequest(noGoal);
            TerrainPathfinding.Instance.AddRequest(noAgent);
            TerrainPathfinding.Instance.AddRequest(first);
            // Running the second ticks until the whole queue is done; a null RequestCalculated
            // marks a dropped request.
            Game.Run(second);

            Assert.Null(noGoal.NodeManager.RequestCalculated);
            Assert.Null(noAgent.NodeManager.RequestCalculated);
            Assert.True(first.NodeManager.PathfindingReachedGoal);
            Assert.Null(second.NodeManager.RequestCalculated);
        }

        [Fact]
        public void SceneChangeClearsTheQueue()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(0f, 0f, 0f), East, new Vector3(100f, 0f, 0f));
            TerrainPathfinding.Instance.AddRequest(ship);
            // A scene change raised before any tick leaves the queued request uncomputed.
            GameEvents.SceneChange.Raise();
            Game.TickUntil(TerrainPathfinding.Instance.Testing_ReleaseWaitHandleUntilDone);

            Assert.Null(ship.NodeManager.RequestCalculated);
        }

        [Fact]
        public void RunOnMainThreadFindsTheRouteWithinTheTicks()
        {
            ((TerrainPathfinding)TerrainPathfinding.Instance).Stop();
            TerrainPathfinding.RunOnMainThread = true;
            try
            {
                UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
                TerrainPathfindRequest ship = Program.Ship(frame, Agent("ship"), new Vector3(0f, 0f, 0f), East, new Vector3(300f, 0f, 0f));
                TerrainPathfinding.Instance.AddRequest(ship);
                // On the main thread the search must finish within 10 ticks.
                for (int tick = 0; tick < 10 && ship.NodeManager.RequestCalculated == null; tick++)
                {
                    GameEvents.PrePreFixedUpdateEvent.Raise(null);
                }

                Assert.True(ship.NodeManager.PathfindingReachedGoal);
            }
            finally
            {
                // Restores the flag and stops again even if the assert fails, so later tests are
                // not left in main-thread mode.
                TerrainPathfinding.RunOnMainThread = false;
                ((TerrainPathfinding)TerrainPathfinding.Instance).Stop();
            }
        }

        [Fact]
        public void ProfilingCountsOneSearch()
        {
            var profiles = new ProfileCollection();
            profiles.AddModule(new TerrainPathfindingProfile());
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            P.Active = true;
            try
            {
                Game.Run(Program.Ship(frame, Agent("ship"), new Vector3(0f, 0f, 0f), East, new Vector3(300f, 0f, 0f)));
            }
            finally
            {
                P.Active = false;
            }

            // One search may take many iterations but ends once, with exactly one End and one End
            // (lock) sample.
            Assert.True(profiles.Profiles.Single(p => p.Name == "Iteration").Count >= 1);
            Assert.Equal(1, profiles.Profiles.Single(p => p.Name == "End").Count);
            Assert.Equal(1, profiles.Profiles.Single(p => p.Name == "End (lock)").Count);
        }
    }
}
