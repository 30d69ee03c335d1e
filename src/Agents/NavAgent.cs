/*
 * A pathfinding agent with an identifier, a random display colour and an iteration counter.
 * Solutions stamped with the counter go stale when it advances or when the agent is cleaned up.
 */
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns;
using SeltaVel.Core.Returns.Teams;
using UnityEngine;

namespace SeltaVel.Pathfinding.Agents
{
	public class NavAgent
	{
		public object Identifier;

		public Color Color { get; }

		/// <summary>
		/// Static, so every agent draws its colour from one shared sequence.
		/// </summary>
		public static System.Random Rng = new System.Random();

		public int CurrentIteration { get; private set; }

		public ITeamReturn TeamReturn { get; private set; }

		public NavAgent(object id, ITeamReturn teamReturn)
		{
			Identifier = id;
			TeamReturn = teamReturn;
			// Each channel is in [0,1) and alpha is fixed at 1.
			Color = new Color((float)Rng.NextDouble(), (float)Rng.NextDouble(), (float)Rng.NextDouble(), 1f);
		}

		public void IncreaseIteration()
		{
			CurrentIteration++;
		}

		public void CleanUp()
		{
			// NavSolution.OutOfDate checks for a null identifier, so this makes every solution for
			// this agent stale.
			Identifier = null;
			TeamReturn.CleanUp();
			TeamReturn = new TeamReturnConstant(ObjectId.NoLinkage);
		}
	}
}
