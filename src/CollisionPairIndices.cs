/*
 * Pairs two objects and gives the support point of their Minkowski difference, b minus a, for a
 * direction.
 */
using SlimDX;

namespace LittleBigTable
{
    public class CollisionPairIndices
    {
        public int index1;
        public int index2;
        public Vector3 p1, p2;

        public ZD3DObject a;
        public ZD3DObject b;
        public CollisionPairIndices(int id1, int id2, ZD3DObject a1, ZD3DObject b1)
        {
            index1 = id1;
            index2 = id2;
            a = a1;
            b = b1;
        }

        public Vector3 SupportFunction(Vector3 Direction)
        {
            // Also leaves both objects' support points in the p1 and p2 fields.
            p1 = a.SupportPoint(-Direction);
            p2 = b.SupportPoint(Direction);
            return p2 - p1;
        }

        /// <summary>
        /// The ref parameters hide the fields, so only the caller's variables change.
        /// </summary>
        public void SupportPoints(Vector3 Direction, ref Vector3 p1, ref Vector3 p2)
        {
            p1 = a.SupportPoint(-Direction);
            p2 = b.SupportPoint(Direction);
        }
    }
}
