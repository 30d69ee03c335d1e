// Replacement for the maker's SeltaVel.Core.Help: clamping, interpolation and rounding, written from their callers.
using System;

namespace SeltaVel.Core.Help
{
    public static class Clamping
    {
        public static int Clamp(this int value, int min, int max) => value < min ? min : value > max ? max : value;
    }

    public static class Interp
    {
        /// <summary>
        /// Linear from (x1, y1) to (x2, y2), with x held between x1 and x2.
        /// </summary>
        public static float TwoPointsClamped(float x1, float x2, float y1, float y2, float x)
        {
            float t = Math.Clamp((x - x1) / (x2 - x1), 0f, 1f);
            return y1 + (y2 - y1) * t;
        }
    }

    public static class Rounding
    {
        public static int FloatToInt(float value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }
}
