/*
 * Receives a CoordSet to set its coordinates from.
 */
namespace SeltaVel.Pathfinding.Requests
{
	public interface ICoordSettable
    {
        void SetCoord(CoordSet set);
    }
}
