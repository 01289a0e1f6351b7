/*
 * Plain vertex record: position, texture coordinates and normal, eight floats.
 */
namespace LittleBigTable
{
    public struct TempVertexType
    {
        public float x, y, z;
        public float tu, tv;
        public float nx, ny, nz;
    };
}
