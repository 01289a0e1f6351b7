using SlimDX;

namespace LittleBigTable
{
    /// <summary>
    /// One mesh vertex. A class, so that fields can be set through a foreach variable.
    /// </summary>
    public class Vertex
    {
        public Vector3 pos;
        public Vector3 normal;
        public Vector3 tangent;
        public Vector3 binormal;
        public Vector2 tex;

        public Vertex()
        {
        }

        /// <summary>
        /// data holds position x, y, z, texture u, v, then normal x, y, z.
        /// </summary>
        public Vertex(float[] data)
        {
            pos = new Vector3(data[0], data[1], data[2]);
            tex = new Vector2(data[3], data[4]);
            normal = new Vector3(data[5], data[6], data[7]);
        }
    }
}
