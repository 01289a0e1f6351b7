/// <summary>
/// Defines numbered shape kinds with shadow variants, and three integration styles.
/// </summary>
enum ShapeType { CIRCLE = 0, RECTANGLE = 1, IRREGULAR = 2, 
    CIRCLESHADOW = 3, RECTANGLESHADOW = 4, IRREGULARSHADOW = 5 };

namespace LittleBigTable
{
    public enum SimulationStyle
    {
        Euler,
        RK2,
        RK4
    }
}
