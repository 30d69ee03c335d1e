/*
 * Compares instances by their x and y fields, and only when both sides have exactly the same
 * runtime type.
 */
namespace SeltaVel.Pathfinding.Grids
{
	public class HashCodeExample
	{
		private int x = 0;
		private int y = 0;

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((HashCodeExample) obj);
		}

		protected bool Equals(HashCodeExample other)
		{
			return x == other.x && y == other.y;
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 before XOR keeps (1,2) and (2,1) from sharing a hash.
			return (x * 397) ^ y;
		}
	}
}
