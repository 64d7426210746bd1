// Small stand-in for Selmevex.Core.Framework.Utility.Math.Vector3d, the maker's framework type
// that no package registry serves. It holds only what QuanoNia calls.
namespace Selmevex.Core.Framework.Utility.Math
{
    /// <summary>
    /// A point or direction in space.
    /// </summary>
    public class Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
