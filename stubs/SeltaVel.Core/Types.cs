// Replacement for the maker's SeltaVel.Core.Types: integer and double vectors, written from their callers.
using System;
using UnityEngine;

namespace SeltaVel.Core.Types
{
    public struct Vector2i
    {
        public int x;
        public int y;

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2i operator *(int factor, Vector2i v) => new Vector2i(factor * v.x, factor * v.y);

        public static explicit operator Vector2(Vector2i v) => new Vector2(v.x, v.y);
    }

    public struct Vector3i
    {
        public int x;
        public int y;
        public int z;

        public Vector3i(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Rounds each axis to the nearest cell.
        /// </summary>
        public static explicit operator Vector3i(Vector3 v) => new Vector3i(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));

        public static explicit operator Vector3(Vector3i v) => new Vector3(v.x, v.y, v.z);

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => FormattableString.Invariant($"({x:0.#}, {y:0.#}, {z:0.#})");
    }
}
