/*
 * Runs one A* search for a citizen over integer local positions, spreading the work over
 * FixedUpdate calls. StartPathfinding seeds the open list with the start node. Each FixedUpdate
 * then expands nodes until a per-frame budget, the iteration cap, the goal, or an empty open list
 * stops it. At the end, the chosen node's parent chain is turned into a start-to-end list and
 * handed to the request's NodeManager. PathfindCompletion tracks both the goal and the nearest
 * node so far, so a partial path can be returned when the goal is not reached.
 */
using System;
using System.Collections.Generic;
using SeltaVel.Core.Collections.Arrays;
using SeltaVel.Core.Types;
using SeltaVel.Pathfinding.Nodes;
using SeltaVel.Pathfinding.Requests;
using UnityEngine;

namespace SeltaVel.Pathfinding.Internal
{
	public class CitizenPathfindRoutineInstance
	{
		public bool IsRunning { get; private set; }

		public void StartPathfinding(
			CitizenPathfindingRequestPart current)
		{
			Current = current;
			CitizenPathfind.PathfindIteration += 2;
			Vector3i startLocalPosition = (Vector3i) Current.StartLocalPosition;
			this.B = (Vector3i) Current.FinishLocalPosition;
			// _nodes is not cleared between runs. GetNodeStatus treats nodes where
			// BelongsToPreviousIteration is true as unchecked instead.
			this._open.Reset();
			this._completion.Reset();
			this.IsRunning = true;
			// The start node also goes through AssessClosure, so starting on the goal completes at
			// once.
			this.AddOpen(startLocalPosition.x, startLocalPosition.y, startLocalPosition.z, this.Heuristic(startLocalPosition.x, startLocalPosition.y, startLocalPosition.z));
		}

		public bool FixedUpdate()
		{
			bool result;

			if (Current.Construct.Destroyed)
			{
				// A destroyed construct ends the search at once with the best node so far, marked
				// as not reaching the goal.
				End(_completion.NodeToUse(), true);
				result = true;
			}
			else
			{
				// Returns false while the search still has work for later frames, and true once
				// End has run.
				result = Run();
			}

			return result;
		}

		private bool Run()
		{
			// With 5000 maximum and 500 per frame, the loop yields when the counter reaches 500,
			// 1000 and so on. That check comes before Iterate, so the node for that count is
			// expanded on the next call.
			while (_completion.Iterate())
			{
				if (_completion.EnoughForOneFrame())
				{
					return false;
				}
				Iterate();
				if (_completion.GetStatus() != PathfindCompletionStatus.Continue)
				{
					break;
				}
			}
			ConstructableNode nodeToUse = _completion.NodeToUse();
			// MaxIterations and NoSolution both report that the goal was not reached. The nearest
			// node is still used for the path.
			this.End(nodeToUse, _completion.GetStatus() != PathfindCompletionStatus.AchievedGoal);
			return true;
		}

		private void Iterate()
		{
			ConstructableNode constructableNode;
			if (this._open.PopBest(out constructableNode))
			{
				int x = constructableNode.X;
				int y = constructableNode.Y;
				int z = constructableNode.Z;
				// Thirteen neighbours: four straight, four diagonal and one down on the same
				// level, plus four step-ups. There is no straight-up move.
				this.CheckPosition(constructableNode, PathfindDirection.Right, x + 1, y, z);
				this.CheckPosition(constructableNode, PathfindDirection.Left, x - 1, y, z);
				this.CheckPosition(constructableNode, PathfindDirection.Forward, x, y, z + 1);
				this.CheckPosition(constructableNode, PathfindDirection.Back, x, y, z - 1);
				this.CheckPosition(constructableNode, PathfindDirection.Down, x, y - 1, z);
				this.CheckPosition(constructableNode, PathfindDirection.ForwardRight, x + 1, y, z + 1);
				this.CheckPosition(constructableNode, PathfindDirection.ForwardLeft, x - 1, y, z + 1);
				this.CheckPosition(constructableNode, PathfindDirection.BackRight, x + 1, y, z - 1);
				this.CheckPosition(constructableNode, PathfindDirection.BackLeft, x - 1, y, z - 1);
				this.CheckPosition(constructableNode, PathfindDirection.StepUpForward, x, y + 1, z + 1);
				this.CheckPosition(constructableNode, PathfindDirection.StepUpBack, x, y + 1, z - 1);
				this.CheckPosition(constructableNode, PathfindDirection.StepUpRight, x + 1, y + 1, z);
				this.CheckPosition(constructableNode, PathfindDirection.StepUpLeft, x - 1, y + 1, z);
				constructableNode.CloseNode();
			}
			if (this._open.Count == 0)
			{
				// GetStatus checks the goal first, so finding the goal on the last expansion still
				// reports AchievedGoal.
				this._completion.NoSolutionFound();
			}
		}

		private void CheckPosition(
			ConstructableNode N, PathfindDirection dir, int x, int y, int z)
		{
			NodeStatus nodeStatus = this.GetNodeStatus(x, y, z);
			if (nodeStatus != NodeStatus.Closed)
			{
				IMovementOptions movementOptions = this.Current.Construct.CheckLocation(x, y, z, dir);
				int moveCost = movementOptions.Cost(true, false);
				if (this.B.x == x && this.B.y == y && this.B.z == z)
				{
					// This override only affects the cheaper-path comparison below. The new node
					// is built from movementOptions, not from moveCost.
					moveCost = 10;
				}
				if (nodeStatus != NodeStatus.Open)
				{
					this.AddOpen(x, y, z, movementOptions, N, null);
				}
				else
				{
					ConstructableNode constructableNode = this._nodes.Read(x, y, z);
					if (constructableNode.TotalCostSoFar > N.TotalCostSoFar + moveCost)
					{
						// A cheaper route to an open node replaces it. AddOpen removes the old
						// node from the open list.
						this.AddOpen(x, y, z, movementOptions, N, constructableNode);
					}
				}
			}
		}

		private NodeStatus GetNodeStatus(int x, int y, int z)
		{
			ConstructableNode constructableNode = this._nodes.Read(x, y, z);
			NodeStatus result;
			if (constructableNode != null && !constructableNode.BelongsToPreviousIteration())
			{
				result = ((!constructableNode.IsNodeOpen()) ? NodeStatus.Closed : NodeStatus.Open);
			}
			else
			{
				result = NodeStatus.Unchecked;
			}
			return result;
		}
		private void End(ConstructableNode parent, bool didntReachGoal)
		{
			this.IsRunning = false;
			// The parent chain runs from the chosen node back to the start, so it is reversed to
			// go start to end.
			this.Current.NavAgent.IncreaseIteration();
			List<ConstructableNodeOutput> list = new List<ConstructableNodeOutput>();
			if (parent != null)
			{
				bool more = true;
				while (more)
				{
					list.Add(parent.GenOutput(this.Current.Construct));
					parent = parent.Parent;
					if (parent == null)
					{
						more = false;
					}
				}
			}
			list.Reverse();
			// NodeManager is locked while the path and iteration count are written, so both are
			// stored together.
			lock (this.Current.NodeManager)
			{
				this.Current.NodeManager.FinaliseWithAlreadyReversedList(list, this.Current.WipePathBeforeAdding, this.Current.RequestItself, !didntReachGoal);
				this.Current.NodeManager.IterationsRequiredForSolution = this._completion.GetNumberOfIterationsPerformed();
			}
		}

		private void AddOpen(int x, int y, int z, IMovementOptions movementDescription, ConstructableNode parent, ConstructableNode currentInHere = null)
		{
			if (currentInHere != null && currentInHere.IsNodeOpen())
			{
				this._open.RemoveNode(currentInHere);
			}
			int H = this.Heuristic(x, y, z);
			ConstructableNode n = new ConstructableNode(x, y, z, movementDescription, H, parent);
			this._open.AddNewOpenNode(n);
			this._nodes.Write(x, y, z, n);
			this.AssessClosure(n);
		}

		private void AssessClosure(ConstructableNode m)
		{
			// Manhattan distance in cells. 0 marks the goal, and every node also competes to be
			// the nearest fallback.
			int distance = Mathf.Abs(m.X - this.B.x) + Mathf.Abs(m.Y - this.B.y) + Mathf.Abs(m.Z - this.B.z);
			if (distance == 0)
			{
				this._completion.GoalAchieved(m);
			}
			this._completion.RootOutBestNode(m, distance);
		}

		private void AddOpen(int x, int y, int z, float H)
		{
			ConstructableNode constructableNode = new ConstructableNode(x, y, z, H);
			this._open.Begin(constructableNode);
			this._nodes.Write(x, y, z, constructableNode);
			this.AssessClosure(constructableNode);
		}

		private int Heuristic(int x, int y, int z)
		{
			// Lateral and vertical distances get separate weights. Example: 3 cells sideways and 1
			// up gives 3*LateralHeuristic + 1*VerticalHeuristic.
			return (Mathf.Abs(this.B.x - x) + Mathf.Abs(this.B.z - z)) * (int)PathfindType.LateralHeuristic + Mathf.Abs(this.B.y - y) * (int)PathfindType.VerticalHeuristic;
		}

		private IOpenNodeList<ConstructableNode> _open = new OpenNodeList<ConstructableNode, int>();

		public IStorage<ConstructableNode> _nodes = new ThreeDDictionary<ConstructableNode>(128);

		/// <summary>
		/// 5000 iterations at most per search, with at most 500 expanded per FixedUpdate.
		/// </summary>
		private IPathfindCompletion<ConstructableNode> _completion = new PathfindCompletion<ConstructableNode, int>(5000, 500);

		public Vector3i B;

		private CitizenPathfindingRequestPart Current;
	}
}
