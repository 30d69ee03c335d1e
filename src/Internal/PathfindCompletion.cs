/*
 * Tracks how an iterative pathfinding search ends: the iteration count against a cap and a
 * per-frame budget, an optional goal node, and the nearest node seen so far as a fallback.
 * GetStatus ranks the goal above the cap, and the cap above the no-solution flag. NodeToUse
 * returns the goal or the fallback. The ambiguous variant adds a path-length penalty when ranking
 * nodes and can prefer a close fallback to a long goal path.
 */
using System;
using SeltaVel.Pathfinding.Nodes;

namespace SeltaVel.Pathfinding.Internal
{
	public class PathfindCompletion<TNode, TCost> : IPathfindCompletion<TNode> where TNode : IPathfindNodeCosts<TCost> where TCost : IComparable<TCost>
	{
		public PathfindCompletion(int maxIterations, int iterationsPerFrame)
		{
			this._maximumIterations = maxIterations;
			this._iterationsPerFrame = iterationsPerFrame;
		}

		protected readonly int _maximumIterations;

		protected readonly int _iterationsPerFrame;

		protected bool _runRanOutOfOptionsAndFailed;

		protected TNode _goalNode;

		protected TNode _closestNodeSoFar;

		protected int _closestNodeDistance;

		protected int _completedIterations;

		public void Reset()
		{
			_runRanOutOfOptionsAndFailed = false;
			_completedIterations = 0;
			_goalNode = default(TNode);
			_closestNodeSoFar = default(TNode);
			// A large sentinel so the first node offered always becomes the nearest.
			_closestNodeDistance = 1000000;
		}

		public int ClosestNodeDistance()
		{
			return _closestNodeDistance;
		}

		public bool Iterate()
		{
			_completedIterations++;
			// The counter rises before the check. With a cap of 5000, 4999 calls return true.
			return _completedIterations < _maximumIterations;
		}

		public int HowManyIterations()
		{
			return _completedIterations;
		}

		public bool EnoughForOneFrame()
		{
			// True whenever the count is a multiple of the per-frame budget. Each multiple yields
			// once.
			return _completedIterations % _iterationsPerFrame == 0;
		}

		public void NoSolutionFound()
		{
			_runRanOutOfOptionsAndFailed = true;
		}

		public void GoalAchieved(TNode goalNode)
		{
			_goalNode = goalNode;
		}

		public virtual void RootOutBestNode(TNode node, int distance)
		{
			if (distance < _closestNodeDistance)
			{
				_closestNodeDistance = distance;
				_closestNodeSoFar = node;
			}
		}

		public int GetNumberOfIterationsPerformed()
		{
			return _completedIterations;
		}

		public PathfindCompletionStatus GetStatus()
		{
			if (_goalNode != null)
			{
				return PathfindCompletionStatus.AchievedGoal;
			}
			if (_completedIterations >= _maximumIterations)
			{
				return PathfindCompletionStatus.MaxIterations;
			}
			if (_runRanOutOfOptionsAndFailed)
			{
				return PathfindCompletionStatus.NoSolution;
			}
			return PathfindCompletionStatus.Continue;
		}

		public virtual TNode NodeToUse()
		{
			TNode result = _closestNodeSoFar;
			if (GetStatus() == PathfindCompletionStatus.AchievedGoal)
			{
				result = _goalNode;
			}
			return result;
		}
	}

	public class PathfindCompletionAmbiguous<TNode, TCost> : PathfindCompletion<TNode, TCost> where TNode : IPathfindNodeCosts<TCost> where TCost : IComparable<TCost>
	{
		public PathfindCompletionAmbiguous(int max, int perframe, float stepsInChainToDistanceConversion) : base(max, perframe)
		{
			this.StepsInChainToDistance = stepsInChainToDistanceConversion;
		}

		public float StepsInChainToDistance = 5f;

		private float _favouritismForActualPaths = 0.6f;

		public override TNode NodeToUse()
		{
			TNode result = _closestNodeSoFar;
			// The goal's step penalty, scaled by a further 0.8, must beat the best penalised
			// distance. Example: 10 steps at conversion 5 costs 10*5*0.6*0.8 = 24, so the goal is
			// chosen only if the nearest score is above 24.
			if (GetStatus() == PathfindCompletionStatus.AchievedGoal && _goalNode.StepsInChain * StepsInChainToDistance * _favouritismForActualPaths * 0.8f < _closestNodeDistance)
			{
				result = _goalNode;
			}
			return result;
		}

		public override void RootOutBestNode(TNode node, int distance)
		{
			// Adds a penalty for longer chains. Example: distance 8 with 10 steps at conversion 5
			// scores 8 + 10*5*0.6 = 38.
			distance = (int)(distance + node.StepsInChain * StepsInChainToDistance * _favouritismForActualPaths);
			if (distance < _closestNodeDistance)
			{
				_closestNodeDistance = distance;
				_closestNodeSoFar = node;
			}
		}
	}
}
