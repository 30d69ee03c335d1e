using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Grids;
using UnityEngine;

namespace SeltaVel.Pathfinding.Example
{
    /// <summary>
    /// A flat sea bed with a round island at the frame's origin, and on it a round hill.
    /// </summary>
    public class IslandTerrain : IAltitudeFinder
    {
        public float SeaBed = -20f;
        public float IslandRadius = 150f;
        public float LandHeight = 5f;
        public float HillRadius = 0f;
        public float HillHeight = 60f;

        public float FindAltitudeOfTerrain(UniversalFrame frame, Vector3 position)
        {
            float fromCentre = Mathf.Sqrt(position.x * position.x + position.z * position.z);
            if (fromCentre > IslandRadius)
            {
                return SeaBed;
            }
            return fromCentre < HillRadius ? HillHeight : LandHeight;
        }
    }
}
