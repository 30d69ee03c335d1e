/*
 * Links a grid cell to an agent's solution, holding the cell's offset from that solution and an
 * ETA. It turns the offset into direction and distance weights for interference scoring, and
 * caches the distance weight.
 */
using UnityEngine;
using Vector2i = SeltaVel.Core.Types.Vector2i;

namespace SeltaVel.Pathfinding.Agents
{
	public class NavSolutionReference
	{
		public NavSolution Solution { get; private set; }
		public int xRelativeToSolution { get; set; }
		public int yRelativeToSolution { get; set; }
		public float Eta { get; set; }

		public NavSolutionReference(NavSolution solution, int xRelativeToSolution, int yRelativeToSolution, float eta)
		{
			Solution = solution;
			this.xRelativeToSolution = xRelativeToSolution;
			this.yRelativeToSolution = yRelativeToSolution;
			Eta = eta;
		}

		public float GetModifierForDirection(Vector2i travelDirection)
		{
			// The dot product of unit vectors lies in [-1,1], so the result runs from 0.1 to 1.5:
			// travel along the offset gives max(0.1,-0.5)=0.1, and travel against it gives 1.5.
			return Mathf.Max(0.1f, 0.5f - Vector2.Dot(((Vector2)travelDirection).normalized, new Vector2(xRelativeToSolution, yRelativeToSolution).normalized));
		}

		/// <summary>
		/// -1 means not yet computed; the formula only yields values in [0,1].
		/// </summary>
		private float _distanceModifier = -1f;

		public float GetModifierForDistance()
		{
			if (_distanceModifier == -1f)
			{
				_distanceModifier = GetModifierForDistance(Solution, xRelativeToSolution, yRelativeToSolution);
			}

			return _distanceModifier;
		}

		private static float GetModifierForDistance(NavSolution sol, int dx, int dy)
		{
			// Example: dx=2 with radius 4 gives 0.5, and dy=4 with radius 4 gives 1, so the result
			// is 1-0.5=0.5. It reaches 0 only when both offsets reach their radii.
			float value = Mathf.Clamp(Mathf.Abs((float)dx) / sol.xRadiusFor0, 0f, 1f) * Mathf.Clamp(Mathf.Abs((float)dy) / sol.yRadiusFor0, 0f, 1f);

			return 1f - value;
		}

		public void UpdateIfBetter(NavSolution sol, int dx, int dy, float eta)
		{
			// Replaces the data only when the held solution is stale; a current solution is kept
			// whatever the new ETA.
			if (Solution.OutOfDate)
			{
				xRelativeToSolution = dx;
				yRelativeToSolution = dy;
				Solution = sol;
				// Recomputed here because the cached value belonged to the old solution and
				// offset.
				_distanceModifier = GetModifierForDistance(sol, dx, dy);
				Eta = eta;
			}
		}
	}
}
