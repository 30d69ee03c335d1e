/*
 * The open set of a search: nodes are added and removed, and PopBest yields them best-first.
 */
namespace SeltaVel.Pathfinding.Internal
{
	public interface IOpenNodeList<T>
	{
		int Count { get; }
		void Reset();
		void RemoveNode(T node);
		void AddNewOpenNode(T node);
		void Begin(T node);
		bool PopBest(out T best);
	}
}
