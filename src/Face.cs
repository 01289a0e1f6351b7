using SlimDX;

namespace LittleBigTable
{
    /// <summary>
    /// A triangle: its corners, centre, normal and a bounding radius around position.
    /// </summary>
    public class Face
    {
        public Vector3 v1, v2, v3;
        public Vector3 position;
        public Vector3 center;
        public Vector3 normal;
        public float radius;
    }
}
