/*
 * Tracks a search's progress and end state: iterations, per-frame budget, best node so far, and
 * goal or failure.
 */
namespace SeltaVel.Pathfinding.Internal
{
	public interface IPathfindCompletion<TNode>
	{
		void Reset();

		TNode NodeToUse();

		bool Iterate();

		bool EnoughForOneFrame();

		PathfindCompletionStatus GetStatus();

		void RootOutBestNode(TNode node, int distance);

		void GoalAchieved(TNode goalNode);

		void NoSolutionFound();

		int GetNumberOfIterationsPerformed();
	}
}
