/*
 * Holds one cell's references to agent solutions and scores how strongly other agents' planned
 * paths crowd that cell. SetSolution keeps at most one reference per agent. Stale references are
 * pruned lazily during scoring rather than when they expire.
 */
using System.Collections.Generic;
using SeltaVel.Core.Help;
using SeltaVel.Core.Id;
using SeltaVel.Core.Types;
using UnityEngine;

namespace SeltaVel.Pathfinding.Agents
{
	public class NavSolutionReferences
	{
		public int ReferenceCount
		{
			get
			{
				return AllReferences.Count;
			}
		}

		public void SetSolution(NavSolution s, int dx, int dy, float eta)
		{
			if (AllReferences.Count == 0)
			{
				AllReferences.Add(new NavSolutionReference(s, dx, dy, eta));
			}
			else
			{
				// A reference for the same agent is updated only if stale; otherwise a new one is
				// appended.
				NavSolutionReference navSolutionReference = FindForAgent(s.NavAgent);

				if (navSolutionReference != null)
				{
					navSolutionReference.UpdateIfBetter(s, dx, dy, eta);
				}
				else
				{
					AllReferences.Add(new NavSolutionReference(s, dx, dy, eta));
				}
			}
		}

		public NavSolutionReference FindForAgent(NavAgent agent)
		{
			for (int i = 0; i < AllReferences.Count; i++)
			{
				if (AllReferences[i].Solution.NavAgent == agent)
				{
					return AllReferences[i];
				}
			}

			return null;
		}

		public int DetermineNavInterference(float eta, object identifier, bool onlyAvoidFriendlies, ObjectId team, Vector2i direction)
		{
			if (ReferenceCount == 0)
			{
				return 0;
			}
			int count = ReferenceCount;
			float total = 0f;

			for (int i = 0; i < count; i++)
			{
				NavSolutionReference navSolutionReference = AllReferences[i];

				if (navSolutionReference.Solution.OutOfDate)
				{
					// Stepping i and count back keeps the loop on the element that shifted into
					// slot i.
					AllReferences.RemoveAt(i);
					i--;
					count--;
				}
				else if (navSolutionReference.Solution.NavAgent.Identifier != identifier)
				{
					// When only friendlies are avoided, agents of other teams add nothing.
					if (onlyAvoidFriendlies && navSolutionReference.Solution.NavAgent.TeamReturn.Team != team)
					{
						continue;
					}
					float etaGap = Mathf.Abs(navSolutionReference.Eta - eta);
					float weight = Interp.TwoPointsClamped(20f, 60f, 1000f, 0f, etaGap);
					// The ETA-gap weight is scaled by the direction factor (0.1–1.5) and the
					// distance factor (0–1).
					weight *= navSolutionReference.GetModifierForDirection(direction);
					weight *= navSolutionReference.GetModifierForDistance();
					total += weight;
				}
			}

			// The sum is truncated toward zero, so a total of 0.9 scores 0.
			return (int)total;
		}

		public List<NavSolutionReference> AllReferences = new List<NavSolutionReference>();
	}
}
