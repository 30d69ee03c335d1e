// Replacement for the maker's SeltaVel.Core.UniverseRepresentation: frames placed in the universe, written from their callers.
using System;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using UnityEngine;

namespace SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points
{
    public class UniversalTransform
    {
        public UniversalTransform(Vector3d position)
        {
            Position = position;
        }

        public Vector3d Position { get; }
    }
}

namespace SeltaVel.Core.UniverseRepresentation.Positioning.Frames
{
    public class UniversalFrame
    {
        private UniversalTransform _placement;

        public UniversalFrame(UniversalTransform placement)
        {
            _placement = placement;
        }

        /// <summary>
        /// Raised with the old and the new placement whenever the frame is moved.
        /// </summary>
        public event Action<UniversalTransform, UniversalTransform> Changed;

        public UniversalTransform Placement
        {
            get => _placement;
            set
            {
                UniversalTransform old = _placement;
                _placement = value;
                Changed?.Invoke(old, value);
            }
        }

        public Vector3d FramePositionToUniversalPosition(Vector3 position) =>
            new Vector3d(_placement.Position.x + position.x, _placement.Position.y + position.y, _placement.Position.z + position.z);
    }
}
