// Small stand-in for Selmevex.Core.Framework.Coord2d, the maker's framework type that no
// package registry serves. It holds only what QuanoNia calls.
using System;

namespace Selmevex.Core.Framework
{
    /// <summary>
    /// A point in the plane. Two coords are equal when their x and their y differ by less than
    /// 1e-12; the hash code is taken on a coarse grid, so that such coords share it unless they
    /// straddle one of its lines, which are shifted off round values.
    /// </summary>
    public class Coord2d
    {
        public double x;
        public double y;

        public Coord2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj)
        {
            Coord2d other = obj as Coord2d;
            return other != null && Math.Abs(x - other.x) < 1e-12 && Math.Abs(y - other.y) < 1e-12;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Math.Floor(x * 65536.0 + 0.1591549), Math.Floor(y * 65536.0 + 0.1591549));
        }
    }
}
