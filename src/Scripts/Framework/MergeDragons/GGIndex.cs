/*
 * An integer 2D grid coordinate with value equality, vector arithmetic and a JSON constructor, so
 * Newtonsoft can build it from x and y. Enumerate walks a rectangle row by row and calls back once
 * per cell.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    [Serializable]
    public struct GGIndex
    {
        public static readonly GGIndex zero = new GGIndex(0, 0);

        public int x;
        public int y;

        [JsonConstructor]
        public GGIndex(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        public static void Enumerate(GGIndex from, GGIndex to, Action<GGIndex> fn)
        {
            // Both bounds are half-open: from (0,0) to (2,1) visits (0,0) then (1,0). If to is not
            // above from on either axis, nothing is visited.
            for (int i = from.y; i < to.y; ++i)
            {
                for (int j = from.x; j < to.x; ++j)
                {
                    fn(new GGIndex(j, i));
                }
            }
        }

        public bool Equals(GGIndex other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            // Null, or a boxed value of any other type, compares unequal.
            return obj is GGIndex && Equals((GGIndex)obj);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is (x * 397) ^ y; equal indices always
            // share a hash, which keeps it consistent with Equals.
            return x * 397 ^ y;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }

        public static GGIndex operator +(GGIndex lhs, GGIndex rhs)
        {
            return new GGIndex(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        public static GGIndex operator -(GGIndex lhs, GGIndex rhs)
        {
            return new GGIndex(lhs.x - rhs.x, lhs.y - rhs.y);
        }

        public static bool operator ==(GGIndex lhs, GGIndex rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        public static bool operator !=(GGIndex lhs, GGIndex rhs)
        {
            return !(lhs == rhs);
        }
    }
}
