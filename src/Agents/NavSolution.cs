/*
 * Records an agent's iteration at creation, along with the x and y radii used for distance
 * falloff. It goes out of date once the agent advances or is cleaned up.
 */
namespace SeltaVel.Pathfinding.Agents
{
	public class NavSolution
	{
		public NavAgent NavAgent { get; private set; }
		public int Iteration { get; private set; }
		public int xRadiusFor0 { get; set; }
		public int yRadiusFor0 { get; set; }

		public NavSolution(NavAgent navAgent, int xRadiusFor0, int yRadiusFor0)
		{
			NavAgent = navAgent;
			// Captured once, so a later IncreaseIteration on the agent makes OutOfDate true.
			Iteration = NavAgent.CurrentIteration;
			this.xRadiusFor0 = xRadiusFor0;
			this.yRadiusFor0 = yRadiusFor0;
		}

		public bool OutOfDate
		{
			get
			{
				return NavAgent.Identifier == null || Iteration != NavAgent.CurrentIteration;
			}
		}
	}
}
