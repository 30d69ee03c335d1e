/*
 * Holds the A* open list behind IOpenNodeList. The sorted variant keeps its list ordered by
 * descending estimated total cost, so the cheapest node sits at the end and is popped in constant
 * time. Inserting scans from the end to find the place for a new node.
 */
using System;
using System.Collections.Generic;
using SeltaVel.Pathfinding.Nodes;

namespace SeltaVel.Pathfinding.Internal
{
	public abstract class OpenNodeListAbstract<T> : IOpenNodeList<T>
	{
		protected OpenNodeListAbstract()
		{
		}

		protected List<T> _list = new List<T>(100);

		public abstract int Count { get; }

		public abstract void Reset();

		public abstract void RemoveNode(T node);

		public abstract void AddNewOpenNode(T node);

		public abstract void Begin(T node);

		public abstract bool PopBest(out T best);

	}

	public class SortedOpenNodeList<T, TCost> : OpenNodeListAbstract<T> where T : IPathfindNodeCosts<TCost> where TCost : IComparable<TCost>
	{
		public override int Count
		{
			get
			{
				return _list.Count;
			}
		}

		public override void Reset()
		{
			_list.Clear();
		}

		public override void RemoveNode(T node)
		{
			_list.Remove(node);
		}

		/// <summary>
		/// Inserts after the last element with a higher estimate, or an equal estimate and no more
		/// steps. Among equal estimates, a node with more StepsInChain ends nearer the end and is
		/// popped first. Example: [.., a(est 5, steps 3)] plus a new node (est 5, steps 4) puts the
		/// new node last.
		/// </summary>
		public override void AddNewOpenNode(T node)
		{
			bool inserted = false;
			for (int i = Count - 1; i >= 0; i--)
			{
				if (_list[i].TotalEstimateToComplete.CompareTo(node.TotalEstimateToComplete) > 0)
				{
					inserted = true;
					_list.Insert(i + 1, node);
					break;
				}
				if (_list[i].TotalEstimateToComplete.CompareTo(node.TotalEstimateToComplete) == 0 && _list[i].StepsInChain <= node.StepsInChain)
				{
					inserted = true;
					_list.Insert(i + 1, node);
					break;
				}
			}
			if (!inserted)
			{
				_list.Insert(0, node);
			}
		}

		/// <summary>
		/// Appends with no ordering. It is only meant for a list just emptied by Reset.
		/// </summary>
		public override void Begin(T node)
		{
			_list.Add(node);
		}

		public override bool PopBest(out T best)
		{
			int count = _list.Count;
			if (count > 0)
			{
				best = _list[count - 1];
				_list.RemoveAt(count - 1);
				return true;
			}
			best = default(T);
			return false;
		}
	}
}
