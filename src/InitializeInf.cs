using SlimDX;

namespace LittleBigTable
{
    /// <summary>
    /// Where a table object starts, and whether it takes part in physics.
    /// </summary>
    public class InitializeInf
    {
        public Vector2 Position;
        public bool IsPhysics;
    }
}
