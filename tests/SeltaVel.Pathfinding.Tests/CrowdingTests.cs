/*
 * Tests how one agent's planned route raises the cost of grid cells for other agents. The first
 * test sails agent A north through the origin and probes the interference cost B would meet there.
 * It then runs eastward crossings with several avoidance modes and compares the routes. The second
 * test places fixed reservations around two points, checks which cells they cover, and checks that
 * they vanish once their agents move on.
 */
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns.Teams;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Example;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Requests;
using UnityEngine;
using Xunit;

namespace SeltaVel.Pathfinding.Tests
{
    public class CrowdingTests
    {
        private static readonly Vector2i East = new Vector2i(1, 0);

        /// <summary>
        /// Each agent reports a constant team id, so a test's team membership is just the integer
        /// passed here.
        /// </summary>
        private static NavAgent Agent(string name, int team) => new NavAgent(name, new TeamReturnConstant(new ObjectId(team)));

        /// <summary>
        /// Sails the agent from x = -300 to x = 300 heading +x, through the origin where A's
        /// northward route passes, and returns the route as x, z pairs; value tuples compare by
        /// value, so two routes count as equal only if every node matches.
        /// </summary>
        private static List<(double, double)> Crossing(UniversalFrame frame, NavAgent agent, CollisionAvoidType avoid)
        {
            TerrainPathfindRequest request = Program.Ship(frame, agent, new Vector3(-300f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(300f, 0f, 0f), avoid);
            Game.Run(request);
            Assert.True(request.NodeManager.PathfindingReachedGoal);
            // Withdraws this crossing's own trail, so each crossing meets only A's.
            agent.IncreaseIteration();
            return request.NodeManager.NodeList.Select(node => (node.UniversalPositionAtWaterLevel.x, node.UniversalPositionAtWaterLevel.z)).ToList();
        }

        [Fact]
        public void CrossingAnotherAgentsRoutePaysForItsCells()
        {
            UniversalFrame frame = Game.NewFrame(new IslandTerrain { IslandRadius = -1f });
            NavAgent a = Agent("a", 1);
            NavAgent b = Agent("b", 1);
            // A's northward run leaves its route in the grid data before any probe.
            Game.Run(Program.Ship(frame, a, new Vector3(0f, 0f, -300f), new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 300f)));

            // A passes the origin 30 s after the start, as B will.
            PathfindingFrameData data = PathfindingGridManager.Instance.GetData(frame);
            PathfindingGridNode crossing = data.GetNode(new Vector3(0f, 0f, 0f));
            // Probes at the origin, 30 s in, heading east: a different identifier pays with the
            // flag false whatever the team, while with the flag true only team 1, A's own team,
            // pays.
            Assert.True(data.DetermineNavInterference(crossing, 30f, East, 1, b.Identifier, false, new ObjectId(2)) > 0);
            Assert.True(data.DetermineNavInterference(crossing, 30f, East, 1, b.Identifier, true, new ObjectId(1)) > 0);
            Assert.Equal(0, data.DetermineNavInterference(crossing, 30f, East, 1, b.Identifier, true, new ObjectId(2)));
            // A's own identifier meets no cost from its own route.
            Assert.Equal(0, data.DetermineNavInterference(crossing, 30f, East, 1, a.Identifier, false, new ObjectId(1)));

            List<(double, double)> ignoring = Crossing(frame, b, CollisionAvoidType.None);
            List<(double, double)> avoiding = Crossing(frame, b, CollisionAvoidType.GoThrough);
            // The avoiding route differs from the ignoring one, which shows A's cells were priced.
            Assert.NotEqual(ignoring, avoiding);
            // Nice matches None for a team-2 agent and GoThrough for a team-1 agent, in line with
            // the flag-true probes above.
            Assert.Equal(ignoring, Crossing(frame, Agent("c", 2), CollisionAvoidType.Nice));
            Assert.Equal(avoiding, Crossing(frame, Agent("d", 1), CollisionAvoidType.Nice));
        }

        [Fact]
        public void InertReservationCoversItsAreaUntilTheAgentMovesOn()
        {
            PathfindingFrameData data = PathfindingGridManager.Instance.GetData(Game.NewFrame(new IslandTerrain()));
            NavAgent moored = Agent("moored", 1);
            NavAgent anchored = Agent("anchored", 1);
            // 25 units each side covers the cells up to 3 away.
            data.SetNavSolutionForInert(new Vector3(0f, 0f, 0f), new NavSolution(moored, 3, 3), 25f, 25f, 0f);
            data.SetNavSolutionForInert(new Vector3(500f, 0f, 0f), new NavSolution(anchored, 3, 3), 25f, 25f, 0f);
            // The cost an unrelated identifier on team 1 would meet at time 0 heading east.
            int Cost(int x, int y) => data.DetermineNavInterference(data.GetNode(x, y), 0f, East, 1, "ship", false, new ObjectId(1));

            Assert.True(Cost(0, 0) > 0);
            // Cell 3 lies inside the 25-unit reach and cell 4 outside it; cell 50 is the anchored
            // agent's centre at x = 500.
            Assert.True(Cost(3, 0) > 0);
            Assert.Equal(0, Cost(4, 0));
            Assert.True(Cost(50, 0) > 0);

            // Advancing one agent's iteration and cleaning the other up both withdraw their
            // reservations.
            moored.IncreaseIteration();
            anchored.CleanUp();
            Assert.Equal(0, Cost(0, 0));
            Assert.Equal(0, Cost(50, 0));
        }
    }
}
