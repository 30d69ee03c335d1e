using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns.Teams;
using SeltaVel.Core.Types;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Example;
using SeltaVel.Pathfinding.Nodes;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using UnityEngine;
using Xunit;

namespace SeltaVel.Pathfinding.Tests
{
    public class CitizenTests
    {
        private static CitizenPathfindingRequest Walk(IConstructForPathfinding from, Vector3 start, IConstructForPathfinding to, Vector3 finish, object owner = null)
        {
            var citizen = new NavAgent("citizen", new TeamReturnConstant(new ObjectId(1)));
            return new CitizenPathfindingRequest(owner ?? citizen)
            {
                NavAgent = citizen,
                ConstructToStartOn = from,
                StartLocalPosition = start,
                ConstructToFinishOn = to,
                FinishLocalPosition = finish
            };
        }

        private static void Run(params CitizenPathfindingRequest[] requests)
        {
            foreach (CitizenPathfindingRequest request in requests)
            {
                CitizenPathfind.Instance.AddRequest(request);
            }
            Game.TickUntil(() => ((CitizenPathfind)CitizenPathfind.Instance).RequestPool.QueueCountIncCurrent == 0);
        }

        private static BlockConstruct Deck()
        {
            var deck = new BlockConstruct();
            deck.Fill(0, 9, -1, -1, 0, 9);
            return deck;
        }

        private static List<Vector3i> Cells(CitizenPathfindingRequest request) => request.NodeManager.NodeList.Select(node => node.ToVector3()).ToList();

        private static void AssertStepsToNeighbours(List<Vector3i> cells)
        {
            for (int i = 1; i < cells.Count; i++)
            {
                Assert.True(Math.Abs(cells[i].x - cells[i - 1].x) <= 1 && Math.Abs(cells[i].y - cells[i - 1].y) <= 1 && Math.Abs(cells[i].z - cells[i - 1].z) <= 1, $"{cells[i - 1]} to {cells[i]}");
            }
        }

        [Fact]
        public void CitizenWalksThroughTheDoorway()
        {
            BlockConstruct deck = Program.BuildDeck();
            CitizenPathfindingRequest walk = Walk(deck, new Vector3(1f, 0f, 1f), deck, new Vector3(1f, 0f, 8f));
            Run(walk);

            List<Vector3i> cells = Cells(walk);
            Assert.True(walk.NodeManager.PathfindingReachedGoal);
            Assert.Equal(new Vector3i(1, 0, 1), cells.First());
            Assert.Equal(new Vector3i(1, 0, 8), cells.Last());
            Assert.Contains(new Vector3i(7, 0, 5), cells);
            AssertStepsToNeighbours(cells);
            Assert.Equal(new Vector3(1f, 5f, 8f), walk.NodeManager.NodeList.Last().ToGameWorld());
            Assert.Equal(PathValidity.Valid, walk.NodeManager.IsSolutionStillValid(walk));

            walk.FinishLocalPosition = new Vector3(1f, 0f, 7f);
            Assert.Equal(PathValidity.Invalid, walk.NodeManager.IsSolutionStillValid(walk));
            walk.FinishLocalPosition = new Vector3(1.5f, 0f, 8f);
            Assert.Equal(PathValidity.Valid, walk.NodeManager.IsSolutionStillValid(walk));
            walk.ConstructToFinishOn = Deck();
            Assert.Equal(PathValidity.Invalid, walk.NodeManager.IsSolutionStillValid(walk));
        }

        [Fact]
        public void WalkAcrossTwoConstructsGoesThroughTheirPortals()
        {
            BlockConstruct first = Deck();
            first.LocalPortalPosition = new Vector3i(8, 0, 8);
            BlockConstruct second = Deck();
            second.LocalPortalPosition = new Vector3i(1, 0, 1);
            CitizenPathfindingRequest walk = Walk(first, new Vector3(1f, 0f, 1f), second, new Vector3(6f, 0f, 3f));
            Run(walk);

            List<ConstructableNodeOutput> nodes = walk.NodeManager.NodeList;
            int split = nodes.FindIndex(node => node.Construct == second);
            Assert.True(walk.NodeManager.PathfindingReachedGoal);
            Assert.True(split > 0);
            Assert.All(nodes.Take(split), node => Assert.Same(first, node.Construct));
            Assert.All(nodes.Skip(split), node => Assert.Same(second, node.Construct));
            Assert.Equal(new Vector3i(1, 0, 1), nodes[0].ToVector3());
            Assert.Equal(new Vector3i(8, 0, 8), nodes[split - 1].ToVector3());
            Assert.Equal(new Vector3i(1, 0, 1), nodes[split].ToVector3());
            Assert.Equal(new Vector3i(6, 0, 3), nodes.Last().ToVector3());
        }

        [Fact]
        public void CitizenStepsUpOntoALedgeAndFallsOffIt()
        {
            BlockConstruct deck = Deck();
            deck.Fill(4, 5, 0, 0, 0, 9);
            CitizenPathfindingRequest walk = Walk(deck, new Vector3(1f, 0f, 4f), deck, new Vector3(8f, 0f, 4f));
            Run(walk);

            List<Vector3i> cells = Cells(walk);
            Assert.True(walk.NodeManager.PathfindingReachedGoal);
            AssertStepsToNeighbours(cells);
            Assert.Contains(walk.NodeManager.NodeList, node => node.movementDescription is MovementOptionsStepUp);
            Assert.Contains(walk.NodeManager.NodeList, node => node.movementDescription is MovementOptionsFall);
            Assert.DoesNotContain(cells, cell => deck.Solid.Contains((cell.x, cell.y, cell.z)));
        }

        [Fact]
        public void DiagonalPastABlockedCornerIsNotTaken()
        {
            BlockConstruct deck = Deck();
            deck.Fill(2, 2, 0, 1, 1, 1);
            CitizenPathfindingRequest walk = Walk(deck, new Vector3(1f, 0f, 1f), deck, new Vector3(4f, 0f, 4f));
            Run(walk);

            List<Vector3i> cells = Cells(walk);
            Assert.True(walk.NodeManager.PathfindingReachedGoal);
            for (int i = 1; i < cells.Count; i++)
            {
                Assert.DoesNotContain((cells[i].x, 0, cells[i - 1].z), deck.Solid);
                Assert.DoesNotContain((cells[i - 1].x, 0, cells[i].z), deck.Solid);
            }
        }

        [Fact]
        public void DestroyedConstructEndsTheSearchAtOnce()
        {
            BlockConstruct deck = Program.BuildDeck();
            deck.Destroyed = true;
            CitizenPathfindingRequest walk = Walk(deck, new Vector3(1f, 0f, 1f), deck, new Vector3(1f, 0f, 8f));
            Run(walk);

            Assert.False(walk.NodeManager.PathfindingReachedGoal);
            Assert.Equal(0, walk.NodeManager.IterationsRequiredForSolution);
            Assert.Equal(new[] { new Vector3i(1, 0, 1) }, Cells(walk));
        }

        [Fact]
        public void SecondRequestFromTheSameOwnerIsDroppedWhileTheFirstIsQueued()
        {
            BlockConstruct deck = Deck();
            var owner = new object();
            CitizenPathfindingRequest first = Walk(deck, new Vector3(1f, 0f, 1f), deck, new Vector3(5f, 0f, 5f), owner);
            CitizenPathfindingRequest second = Walk(deck, new Vector3(1f, 0f, 1f), deck, new Vector3(8f, 0f, 8f), owner);
            // Nothing stands under this finish, so the search runs for several ticks while the
            // other two wait.
            CitizenPathfindingRequest busy = Walk(deck, new Vector3(1f, 0f, 1f), deck, new Vector3(5f, 9f, 5f));
            Run(busy, first, second);

            Assert.True(first.NodeManager.PathfindingReachedGoal);
            Assert.Null(second.NodeManager.RequestCalculated);
        }
    }
}
